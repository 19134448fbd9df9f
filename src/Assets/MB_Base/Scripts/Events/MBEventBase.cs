/*
 * Holds an event's listeners as MBEventTarget entries and runs them while the list may change.
 * BeginRun pushes the current list on a stack, and Targets then reads the top. Any add or remove
 * during a run first copies the list, so the running loop keeps its snapshot. Removed entries are
 * flagged, and BeforeRun skips them. RunReturn drives the return-value events, and each
 * MBEventTarget carries its listener's attribute flags and decides whether and when that listener
 * runs.
 */
namespace MBEvents
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;

    // The listener list shared by every MBEvent arity. A run iterates the list as it was when the run began:
    // listeners added or removed meanwhile go to a new copy, and a removed one is no longer called.
    public abstract class MBEventBase
    {
        /// <summary>
        /// The live list that edits go to; while a run is active it may be the very object that is
        /// on runs.
        /// </summary>
        private List<MBEventTarget> targets = new List<MBEventTarget>();
        /// <summary>
        /// A stack because runs nest: a listener that raises the same event pushes again, and
        /// Targets reads the innermost run.
        /// </summary>
        private readonly Stack<List<MBEventTarget>> runs = new Stack<List<MBEventTarget>>();

        protected List<MBEventTarget> Targets
        {
            get { return runs.Count > 0 ? runs.Peek() : targets; }
        }

        // A parameterless Action listens to an event of any arity.
        public void AddListener(Action newAction)
        {
            // A second add of the same target and method is ignored.
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Action Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Action Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        public void RemoveAllListeners()
        {
            // Flagging lets any running snapshot skip these entries; replacing the list instead of
            // clearing it leaves those snapshots intact.
            foreach (var t in targets)
                t.Removed = true;
            targets = new List<MBEventTarget>();
        }

        protected void AddTarget(MBEventTarget target)
        {
            Edit();
            // Drops an existing listener with the same method on any target, so a second
            // instance's registration replaces the first instance's.
            if (target.RunOnlyOneForType)
                baseRemoveListener(null, target.Method, true);

            var index = targets.Count;
            if (target.RunFirst)
                index = targets.FindAll(t => t.RunFirst).Count;
            targets.Insert(index, target);
        }

        protected void baseRemoveListener(object target, MethodInfo method)
        {
            baseRemoveListener(target, method, false);
        }

        private void baseRemoveListener(object target, MethodInfo method, bool anyTarget)
        {
            // Targets are matched by reference, not by Equals.
            var i = targets.FindIndex(t => t.Method == method && (anyTarget || ReferenceEquals(t.Target, target)));
            if (i < 0)
                return;

            Edit();
            // Flagged before removal so a snapshot still iterating this entry skips it.
            targets[i].Removed = true;
            targets.RemoveAt(i);
        }

        protected bool baseHasListener(object target, MethodInfo method)
        {
            return targets.Exists(t => t.Method == method && ReferenceEquals(t.Target, target));
        }

        // Copy on write while a run is iterating the current list.
        private void Edit()
        {
            // Stack.Contains compares lists by reference, so the list is copied only while some
            // run holds this exact list.
            if (runs.Contains(targets))
                targets = new List<MBEventTarget>(targets);
        }

        protected bool BeginRun()
        {
            // When there are no listeners nothing is pushed; EndRun may only follow a BeginRun
            // that returned true.
            if (targets.Count == 0)
                return false;

            runs.Push(targets);
            return true;
        }

        protected void EndRun()
        {
            runs.Pop();
        }

        // The run of the MBEventReturn classes: invoke gives (true, value) for a listener of the event's own arity;
        // a Func<TResult> or Action listener is run here. Stops at the first non-default value when asked.
        private protected TResult RunReturn<TResult>(TResult defaultValue, bool stopAtFirstNonDefault, Func<MBEventTarget, (bool, TResult)> invoke)
        {
            var result = defaultValue;
            if (!BeginRun())
                return result;

            // Nested runs push and pop around each call, so Targets is again this run's snapshot
            // on every pass.
            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    if (!target.BeforeRun())
                        continue;

                    var (ran, value) = invoke(target);
                    // If the listener's delegate does not fit the event's arity, a Func<TResult>
                    // is still called for a value. An Action is run for its effect, and any other
                    // delegate is skipped.
                    if (!ran && target.ActionOrFunc is Func<TResult> func)
                        value = func();
                    else if (!ran)
                    {
                        if (target.ActionOrFunc is Action)
                            target.RunActionOrNextFrame();
                        continue;
                    }

                    // A default result never overwrites an earlier one. With default false and
                    // listeners returning true then false, the run returns true.
                    if (!EqualityComparer<TResult>.Default.Equals(value, defaultValue))
                    {
                        result = value;
                        if (stopAtFirstNonDefault)
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A throwing listener is logged and the run goes on with the next one.
                    Debug.LogException(e);
                }
            }

            EndRun();
            return result;
        }
    }

    public class MBEventTarget
    {
        public readonly Delegate ActionOrFunc;
        public readonly object Target;
        public readonly MethodInfo Method;
        public readonly bool RunNextFrame;
        public readonly bool RunFirst;
        public readonly bool RunOnlyOneForType;
        public readonly bool RunWhenDisabled;
        public bool Removed;

        public MBEventTarget(MBEventBase owner, Delegate actionOrFunc, object target, MethodInfo method, bool runNextFrame)
        {
            ActionOrFunc = actionOrFunc;
            Target = target;
            Method = method;
            RunNextFrame = runNextFrame;
            // Attributes are read from the method, including ones inherited from an overridden
            // base method.
            RunFirst = method.IsDefined(typeof(EventAttributeRunFirst), true);
            RunOnlyOneForType = method.IsDefined(typeof(EventAttributeRunOnlyOneForType), true);
            RunWhenDisabled = method.IsDefined(typeof(EventAttributeRunWhenDisabled), true);
        }

        // False when the listener was removed, or sits on a disabled or destroyed object (unless RunWhenDisabled).
        public bool BeforeRun()
        {
            if (Removed)
                return false;
            if (RunWhenDisabled)
                return true;
            // Unity's null check catches a destroyed behaviour before isActiveAndEnabled is read.
            if (Target is Behaviour behaviour)
                return behaviour != null && behaviour.isActiveAndEnabled;
            if (Target is UnityEngine.Object obj)
                return obj != null;
            return true;
        }

        public void RunActionOrNextFrame()
        {
            var action = (Action)ActionOrFunc;
            // A delay needs a live, active MonoBehaviour to host the coroutine; without one, the
            // action runs at once.
            if (RunNextFrame && Target is MonoBehaviour mb && mb != null && mb.isActiveAndEnabled)
                mb.StartCoroutine(NextFrame(action));
            else
                action();
        }

        private static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
