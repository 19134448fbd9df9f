/*
 * Provides typed event objects for void listeners that take zero to six parameters. Each arity has
 * an abstract base and a thin MBEventInternal subclass. The base registers Action delegates with
 * the shared MBEventBase, keyed by the delegate's target object and method. Its RunProtected walks
 * the registered targets and invokes each one with the given arguments. A run calls BeginRun, then
 * BeforeRun and the invocation for each target, then EndRun; an exception from one target is
 * logged and the loop continues. The seven arities repeat the same code and differ only in
 * delegate type and argument count.
 */
namespace MBEvents
{
    using System;
    using UnityEngine;

    #region MBEvent classes

    /// <summary>
    /// Six-parameter form. Its members repeat unchanged in the five- to one-parameter classes
    /// below, so a change made here usually has to be copied to each of them.
    /// </summary>
    public abstract class MBEventBase<T1, T2, T3, T4, T5, T6> : MBEventBase
    {
        /// <summary>
        /// Registration is idempotent. If a delegate with the same Target and Method is already
        /// present, the call returns without adding, so subscribing the same handler twice still
        /// gives one call per run. A null delegate throws NullReferenceException inside HasListener
        /// before anything is added.
        /// </summary>
        public void AddListener(Action<T1, T2, T3, T4, T5, T6> newAction)
        {
            if (HasListener(newAction))
                return;

            // The delegate is kept whole as the callable, while its Target and Method are also
            // passed separately; they are the same pair that RemoveListener and HasListener hand
            // to the base.
            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        /// <summary>
        /// Only Target and Method reach the base. A fresh delegate built from the same method
        /// group, e.g. RemoveListener(OnHit) after AddListener(OnHit), therefore passes exactly the
        /// same values as the one registered.
        /// </summary>
        public void RemoveListener(Action<T1, T2, T3, T4, T5, T6> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Action<T1, T2, T3, T4, T5, T6> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        /// <summary>
        /// Only subclasses can call this. If BeginRun returns false, the whole run stops before any
        /// target is touched, and EndRun is never reached on that path.
        /// </summary>
        protected void RunProtected(T1 Param1, T2 Param2, T3 Param3, T4 Param4, T5 Param5, T6 Param6)
        {
            if (!BeginRun())
                return;

            // Count is read on every pass rather than cached, so the loop bound follows the list
            // as it stands at each step.
            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    // BeforeRun returning false skips only this target; the loop moves on to the
                    // next one.
                    if (!target.BeforeRun())
                        continue;

                    // Typed targets receive the arguments. A target holding a parameterless Action
                    // is handed to RunActionOrNextFrame and receives none of them. A target of any
                    // other delegate type matches neither test and is silently passed over.
                    if (target.ActionOrFunc is Action<T1, T2, T3, T4, T5, T6>)
                        (target.ActionOrFunc as Action<T1, T2, T3, T4, T5, T6>).Invoke(Param1, Param2, Param3, Param4, Param5, Param6);

                    else if (target.ActionOrFunc is Action)
                        target.RunActionOrNextFrame();
                }
                catch (Exception e)
                {
                    // The catch is per target, so one throwing listener is logged to Unity's
                    // console while the remaining listeners still run and EndRun is still reached.
                    Debug.LogException(e);
                }
            }

            // Reached after every target has been visited, whether it ran, was skipped or threw.
            EndRun();
        }
    }

    /// <summary>
    /// Five-argument version of the pattern above; the dispatch test checks Action&lt;T1, T2, T3,
    /// T4, T5&gt;.
    /// </summary>
    public abstract class MBEventBase<T1, T2, T3, T4, T5> : MBEventBase
    {
        public void AddListener(Action<T1, T2, T3, T4, T5> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Action<T1, T2, T3, T4, T5> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Action<T1, T2, T3, T4, T5> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        protected void RunProtected(T1 Param1, T2 Param2, T3 Param3, T4 Param4, T5 Param5)
        {
            if (!BeginRun())
                return;

            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    if (!target.BeforeRun())
                        continue;

                    if (target.ActionOrFunc is Action<T1, T2, T3, T4, T5>)
                        (target.ActionOrFunc as Action<T1, T2, T3, T4, T5>).Invoke(Param1, Param2, Param3, Param4, Param5);

                    else if (target.ActionOrFunc is Action)
                        target.RunActionOrNextFrame();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            EndRun();
        }
    }

    /// <summary>
    /// Four-argument version; identical flow with four parameters.
    /// </summary>
    public abstract class MBEventBase<T1, T2, T3, T4> : MBEventBase
    {
        public void AddListener(Action<T1, T2, T3, T4> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Action<T1, T2, T3, T4> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Action<T1, T2, T3, T4> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        protected void RunProtected(T1 Param1, T2 Param2, T3 Param3, T4 Param4)
        {
            if (!BeginRun())
                return;

            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    if (!target.BeforeRun())
                        continue;

                    if (target.ActionOrFunc is Action<T1, T2, T3, T4>)
                        (target.ActionOrFunc as Action<T1, T2, T3, T4>).Invoke(Param1, Param2, Param3, Param4);

                    else if (target.ActionOrFunc is Action)
                        target.RunActionOrNextFrame();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            EndRun();
        }
    }

    /// <summary>
    /// Three-argument version; identical flow with three parameters.
    /// </summary>
    public abstract class MBEventBase<T1, T2, T3> : MBEventBase
    {
        public void AddListener(Action<T1, T2, T3> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Action<T1, T2, T3> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Action<T1, T2, T3> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        protected void RunProtected(T1 Param1, T2 Param2, T3 Param3)
        {
            if (!BeginRun())
                return;

            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    if (!target.BeforeRun())
                        continue;

                    if (target.ActionOrFunc is Action<T1, T2, T3>)
                        (target.ActionOrFunc as Action<T1, T2, T3>).Invoke(Param1, Param2, Param3);

                    else if (target.ActionOrFunc is Action)
                        target.RunActionOrNextFrame();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            EndRun();
        }
    }

    /// <summary>
    /// Two-argument version; identical flow with two parameters.
    /// </summary>
    public abstract class MBEventBase<T1, T2> : MBEventBase
    {
        public void AddListener(Action<T1, T2> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Action<T1, T2> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Action<T1, T2> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        protected void RunProtected(T1 Param1, T2 Param2)
        {
            if (!BeginRun())
                return;

            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    if (!target.BeforeRun())
                        continue;

                    if (target.ActionOrFunc is Action<T1, T2>)
                        (target.ActionOrFunc as Action<T1, T2>).Invoke(Param1, Param2);

                    else if (target.ActionOrFunc is Action)
                        target.RunActionOrNextFrame();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            EndRun();
        }
    }

    /// <summary>
    /// Single-argument version; a target that is not Action&lt;T&gt; is still fired through the
    /// parameterless branch when it holds a plain Action.
    /// </summary>
    public abstract class MBEventBase<T> : MBEventBase
    {
        public void AddListener(Action<T> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Action<T> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Action<T> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        protected void RunProtected(T Param1)
        {
            if (!BeginRun())
                return;

            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    if (!target.BeforeRun())
                        continue;

                    if (target.ActionOrFunc is Action<T>)
                        (target.ActionOrFunc as Action<T>).Invoke(Param1);

                    else if (target.ActionOrFunc is Action)
                        target.RunActionOrNextFrame();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            EndRun();
        }
    }

    /// <summary>
    /// Declares no AddListener of its own, and only the parameterless Action branch exists. Any
    /// target that is not a plain Action is skipped.
    /// </summary>
    public abstract class MBEventBaseNoParameters : MBEventBase
    {
        protected void RunProtected()
        {
            if (!BeginRun())
                return;

            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                try
                {
                    if (!target.BeforeRun())
                        continue;

                    if (target.ActionOrFunc is Action)
                        target.RunActionOrNextFrame();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            EndRun();
        }
    }

    #endregion

    #region MBEvent instances for outside classes

    /// <summary>
    /// Run is internal, so only code in the same assembly can fire this event. AddListener,
    /// RemoveListener and HasListener stay public for any subscriber.
    /// </summary>
    public class MBEventInternal<T1, T2, T3, T4, T5, T6> : MBEventBase<T1, T2, T3, T4, T5, T6>
    {
        internal void Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4, T5 Param5, T6 Param6)
        {
            RunProtected(Param1, Param2, Param3, Param4, Param5, Param6);
        }
    }

    public class MBEventInternal<T1, T2, T3, T4, T5> : MBEventBase<T1, T2, T3, T4, T5>
    {
        internal void Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4, T5 Param5)
        {
            RunProtected(Param1, Param2, Param3, Param4, Param5);
        }
    }

    public class MBEventInternal<T1, T2, T3, T4> : MBEventBase<T1, T2, T3, T4>
    {
        internal void Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4)
        {
            RunProtected(Param1, Param2, Param3, Param4);
        }
    }

    public class MBEventInternal<T1, T2, T3> : MBEventBase<T1, T2, T3>
    {
        internal void Run(T1 Param1, T2 Param2, T3 Param3)
        {
            RunProtected(Param1, Param2, Param3);
        }
    }

    public class MBEventInternal<T1, T2> : MBEventBase<T1, T2>
    {
        internal void Run(T1 Param1, T2 Param2)
        {
            RunProtected(Param1, Param2);
        }
    }

    public class MBEventInternal<T> : MBEventBase<T>
    {
        internal void Run(T Param1)
        {
            RunProtected(Param1);
        }
    }

    /// <summary>
    /// Zero-parameter internal form; Run fires only the targets that hold a plain Action.
    /// </summary>
    public class MBEventInternal : MBEventBaseNoParameters
    {
        internal void Run()
        {
            RunProtected();
        }
    }

    #endregion
}
