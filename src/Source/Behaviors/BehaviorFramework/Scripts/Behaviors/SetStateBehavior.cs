/*
 * Calls a named method on one of the owner's components through reflection to set a boolean state.
 * OnEnable resolves the component from the serialized type and looks up MethodName, so it must run
 * before Trigger. The tree stops movement and runs SetStateTask when Value is true. Switching the
 * trigger off with Value true invokes the method with false, and deselection calls
 * ManualSetState(!Value) on the task.
 */
using UnityEngine;
using BehaviorFramework;
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SetStateBehavior : Behavior
    {
        /// <summary>
        /// Not serialized; OnEnable rebuilds it from componentType whenever that type is set.
        /// </summary>
        [JsonIgnore] public MonoBehaviour component;
        
        /// <summary>
        /// Private, but serialized because the class opts in member by member.
        /// </summary>
        [JsonProperty] Type componentType;
        [JsonProperty] int selectedMethodIndex;
        [JsonProperty] public string MethodName;
        [JsonProperty] public bool Value;
        /// <summary>
        /// When true, every Trigger call, on or off, stops the current action on rn's
        /// AnimationController if both exist.
        /// </summary>
        [JsonProperty] public bool interruptAnim;

        SetStateTask setStateTask;
        MethodInfo method;

        public override void Init(UtilityTreeController controller, int index)
        {
            base.Init(controller, index);
        }

        public override void OnEnable(UtilityTreeController controller, int index)
        {
            base.OnEnable(controller, index);

            if (componentType != null)
            {
                component = Owner.GetComponent(componentType) as MonoBehaviour;
            }
            // GetMethod by name alone finds only public methods and throws if the name is
            // overloaded, so MethodName must name a single public method taking one bool.
            method = component.GetType().GetMethod(MethodName);
        }

        protected override void SetupTasks()
        {
            CreateVariable("Value", Value);

            setStateTask = new SetStateTask(this, MethodName, component);

            root = new RootTask(this);
            root.AddChildren
                (
                new SequenceTask(this, true, false).AddChildren(
                    new StopMovementTask(this),
                    new ConditionalTask(this, () =>
                    {
                        return GetVariable<bool>("Value");
                    },
                        setStateTask
                    )
                    )
                );

            base.SetupTasks();
        }

        public override bool Trigger(bool triggerOn)
        {
            // A single false argument, matching the one-bool signature the invoked method needs.
            object[] d = new object[]
            {
                false
            };

            bool result = base.Trigger(triggerOn);
            if (!triggerOn && Value)
            {
                method.Invoke(component, d);
            }

            if (interruptAnim)
            {
                if (rn != null && rn.AnimationController != null)
                {
                    rn.AnimationController.StopAction();
                }
            }

            return result;
        }

        public override void OnDeselect()
        {
            base.OnDeselect();
            setStateTask.ManualSetState(!Value);
        }
    }
}
