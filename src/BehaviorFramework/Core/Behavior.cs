using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Wytchwood;

namespace BehaviorFramework
{
    /// <summary>
    /// One thing a creature can do: a tree of tasks built in SetupTasks, the triggers that make it eligible, the factors
    /// that score it, and a blackboard of named variables its tasks share. Configured by JSON ([JsonProperty] members).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Behavior
    {
        protected GameObject owner;
        protected Character rn;
        protected RootTask root;
        [JsonProperty]
        protected List<BehaviorTrigger> behaviorTriggers = new List<BehaviorTrigger>();
        /// <summary>The behaviour is not eligible before this Time.time.</summary>
        public float NextUseTime;

        internal bool TreeLocked;
        internal bool IsTriggered;
        internal readonly List<Factor> factors = new List<Factor>();
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public GameObject Owner => owner;
        internal List<BehaviorTrigger> Triggers => behaviorTriggers;

        public virtual void Init(UtilityTreeController controller, int index)
        {
            owner = controller.gameObject;
            rn = owner.GetComponent<Character>();
            behaviorTriggers ??= new List<BehaviorTrigger>();
        }

        public virtual void OnEnable(UtilityTreeController controller, int index)
        {
        }

        /// <summary>Overrides build root, then call this: it sets up every task of the tree, then the factors.</summary>
        protected virtual void SetupTasks()
        {
            root?.SetupTree();
            foreach (Factor factor in factors)
            {
                factor.Setup();
            }
        }

        public virtual void OnSelect()
        {
        }

        public virtual void OnDeselect()
        {
            ResetAllTasks();
            TreeLocked = false;
        }

        /// <summary>Called by a trigger when it fires (true) or is undone (false); returns whether any trigger holds.</summary>
        public virtual bool Trigger(bool triggerOn)
        {
            IsTriggered = triggerOn || behaviorTriggers.Exists(t => t.IsTriggered);
            return IsTriggered;
        }

        public void ResetAllTasks()
        {
            root?.Reset();
        }

        /// <summary>Creates the variable with the value; an existing variable keeps its value.</summary>
        public void CreateVariable(string name, object value = null)
        {
            variables.TryAdd(name, value);
        }

        public void CreateVariable<T>(string name, object value)
        {
            CreateVariable(name, value ?? default(T));
        }

        public T GetVariable<T>(string name)
        {
            if (!variables.TryGetValue(name, out object value) || value == null)
            {
                return default;
            }
            if (value is T typed)
            {
                return typed;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            return default;
        }

        public void SetVariable(string name, object value)
        {
            variables[name] = value;
        }

        /// <summary>The build order the controller follows: Init, OnEnable, SetupTasks, then each trigger's OnEnable and Initialize.</summary>
        internal void Build(UtilityTreeController controller, int index)
        {
            Init(controller, index);
            OnEnable(controller, index);
            SetupTasks();
            foreach (BehaviorTrigger trigger in behaviorTriggers)
            {
                trigger.OnEnable(this);
                trigger.Initialize(this);
            }
        }

        /// <summary>The product of the factors' scores (1 without factors); 0 makes the behaviour ineligible.</summary>
        internal float Score()
        {
            float score = 1f;
            foreach (Factor factor in factors)
            {
                score *= factor.Score();
            }
            return score;
        }

        internal void TickTree()
        {
            root?.Tick();
        }
    }
}
