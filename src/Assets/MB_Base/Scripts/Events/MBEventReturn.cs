/*
 * Provides event objects whose listeners are Func delegates returning TResult, for zero to five
 * parameters. Each arity's abstract base passes its default return value and stop flag to
 * MBEventReturnBase<TResult>. That class stores both values and also offers the parameterless Func
 * registration. Listeners are registered through MBEventBase, keyed on their target object and
 * method. Two concrete families sit on top of each arity: MBEventReturnInternal, whose Run is
 * internal to the assembly, and MBEventReturn, whose Run is public. Both only forward their
 * arguments to RunProtected and return what it gives back.
 */
namespace MBEvents
{
    using System;

    #region MBEvent classes

    public abstract partial class MBEventReturnBase<T1, T2, T3, T4, T5, TResult> : MBEventReturnBase<TResult>
    {
        /// <summary>
        /// Takes five arguments plus TResult, one fewer than the void events allow. When
        /// StopAtFirstNonDefault is omitted it is true.
        /// </summary>
        public MBEventReturnBase(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        /// <summary>
        /// A Func with the same Target and Method as one already registered is ignored, so a double
        /// subscription yields one target. A null delegate throws NullReferenceException in
        /// HasListener.
        /// </summary>
        public void AddListener(Func<T1, T2, T3, T4, T5, TResult> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        /// <summary>
        /// Matching uses Target and Method only, so the method group used to subscribe can be
        /// passed again to unsubscribe.
        /// </summary>
        public void RemoveListener(Func<T1, T2, T3, T4, T5, TResult> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Func<T1, T2, T3, T4, T5, TResult> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }
    }

    public abstract partial class MBEventReturnBase<T1, T2, T3, T4, TResult> : MBEventReturnBase<TResult>
    {
        /// <summary>
        /// Four-parameter form; same constructor chain and registration rules as the five-parameter
        /// class.
        /// </summary>
        public MBEventReturnBase(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        public void AddListener(Func<T1, T2, T3, T4, TResult> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Func<T1, T2, T3, T4, TResult> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Func<T1, T2, T3, T4, TResult> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }
    }

    public abstract partial class MBEventReturnBase<T1, T2, T3, TResult> : MBEventReturnBase<TResult>
    {
        public MBEventReturnBase(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        /// <summary>
        /// Three-parameter registration; same duplicate check against Target and Method.
        /// </summary>
        public void AddListener(Func<T1, T2, T3, TResult> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Func<T1, T2, T3, TResult> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Func<T1, T2, T3, TResult> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }
    }

    public abstract partial class MBEventReturnBase<T1, T2, TResult> : MBEventReturnBase<TResult>
    {
        public MBEventReturnBase(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        /// <summary>
        /// Two-parameter registration; same duplicate check against Target and Method.
        /// </summary>
        public void AddListener(Func<T1, T2, TResult> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Func<T1, T2, TResult> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Func<T1, T2, TResult> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }
    }

    public abstract partial class MBEventReturnBase<T1, TResult> : MBEventReturnBase<TResult>
    {
        public MBEventReturnBase(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        /// <summary>
        /// One-parameter registration; same duplicate check against Target and Method.
        /// </summary>
        public void AddListener(Func<T1, TResult> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Func<T1, TResult> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Func<T1, TResult> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }
    }

    public abstract partial class MBEventReturnBaseNoParameters<TResult> : MBEventReturnBase<TResult>
    {
        /// <summary>
        /// Adds nothing but the constructor. It gives the zero-parameter concrete events a base at
        /// the same level as the typed arities.
        /// </summary>
        public MBEventReturnBaseNoParameters(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }
    }

    /// <summary>
    /// Shared by every arity. Because each typed base derives from it, every return event also
    /// accepts AddListener(Func&lt;TResult&gt;) as an extra overload alongside its typed one.
    /// </summary>
    public abstract class MBEventReturnBase<TResult> : MBEventReturnBase
    {
        /// <summary>
        /// Set only in the constructor; the private setter keeps it fixed for the event's lifetime.
        /// </summary>
        public TResult DefaultReturnValue { get; private set; }
        /// <summary>
        /// Also fixed at construction, together with the default value.
        /// </summary>
        public bool StopOnFirstNonDefaultValue { get; private set; }

        /// <summary>
        /// Listeners added here take no arguments, even on events that declare parameters. They are
        /// stored the same way, keyed on Target and Method.
        /// </summary>
        public void AddListener(Func<TResult> newAction)
        {
            if (HasListener(newAction))
                return;

            AddTarget(new MBEventTarget(this, newAction, newAction.Target, newAction.Method, false));
        }

        public void RemoveListener(Func<TResult> Action)
        {
            baseRemoveListener(Action.Target, Action.Method);
        }

        public bool HasListener(Func<TResult> Action)
        {
            return baseHasListener(Action.Target, Action.Method);
        }

        /// <summary>
        /// Every subclass constructor funnels both values here. If StopAtFirstNonDefault is omitted
        /// anywhere in the chain, it arrives as true.
        /// </summary>
        public MBEventReturnBase(TResult DefaultReturn, bool StopAtFirstNonDefault = true)
        {
            DefaultReturnValue = DefaultReturn;
            StopOnFirstNonDefaultValue = StopAtFirstNonDefault;
        }
    }

    /// <summary>
    /// Adds no members. It places every return event, whatever its TResult, under one non-generic
    /// type beneath MBEventBase.
    /// </summary>
    public abstract class MBEventReturnBase : MBEventBase { }

    #endregion

    #region MBEvent instances for outside classes

    /// <summary>
    /// Run is internal, so only the declaring assembly can fire the event and collect a result,
    /// while the subscription methods stay public.
    /// </summary>
    public class MBEventReturnInternal<T1, T2, T3, T4, T5, TResult> : MBEventReturnBase<T1, T2, T3, T4, T5, TResult>
    {
        public MBEventReturnInternal(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        internal TResult Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4, T5 Param5)
        {
            return RunProtected(Param1, Param2, Param3, Param4, Param5);
        }
    }

    public class MBEventReturnInternal<T1, T2, T3, T4, TResult> : MBEventReturnBase<T1, T2, T3, T4, TResult>
    {
        public MBEventReturnInternal(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        internal TResult Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4)
        {
            return RunProtected(Param1, Param2, Param3, Param4);
        }
    }

    public class MBEventReturnInternal<T1, T2, T3, TResult> : MBEventReturnBase<T1, T2, T3, TResult>
    {
        public MBEventReturnInternal(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        internal TResult Run(T1 Param1, T2 Param2, T3 Param3)
        {
            return RunProtected(Param1, Param2, Param3);
        }
    }

    public class MBEventReturnInternal<T1, T2, TResult> : MBEventReturnBase<T1, T2, TResult>
    {
        public MBEventReturnInternal(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        internal TResult Run(T1 Param1, T2 Param2)
        {
            return RunProtected(Param1, Param2);
        }
    }

    public class MBEventReturnInternal<T1, TResult> : MBEventReturnBase<T1, TResult>
    {
        public MBEventReturnInternal(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        internal TResult Run(T1 Param1)
        {
            return RunProtected(Param1);
        }
    }

    /// <summary>
    /// Built on MBEventReturnBaseNoParameters, so among these classes the only registration it
    /// offers is AddListener(Func&lt;TResult&gt;).
    /// </summary>
    public class MBEventReturnInternal<TResult> : MBEventReturnBaseNoParameters<TResult>
    {
        public MBEventReturnInternal(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        internal TResult Run()
        {
            return RunProtected();
        }
    }

    #endregion

    #region MBEventReturn instances for outside classes

    /// <summary>
    /// Same as MBEventReturnInternal but with a public Run, so any caller can fire the event and
    /// read the returned result.
    /// </summary>
    public class MBEventReturn<T1, T2, T3, T4, T5, TResult> : MBEventReturnBase<T1, T2, T3, T4, T5, TResult>
    {
        public MBEventReturn(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        public TResult Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4, T5 Param5)
        {
            return RunProtected(Param1, Param2, Param3, Param4, Param5);
        }
    }

    /// <summary>
    /// Public four-parameter form; Run returns exactly what RunProtected returns.
    /// </summary>
    public class MBEventReturn<T1, T2, T3, T4, TResult> : MBEventReturnBase<T1, T2, T3, T4, TResult>
    {
        public MBEventReturn(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        public TResult Run(T1 Param1, T2 Param2, T3 Param3, T4 Param4)
        {
            return RunProtected(Param1, Param2, Param3, Param4);
        }
    }

    /// <summary>
    /// Public three-parameter form; Run returns exactly what RunProtected returns.
    /// </summary>
    public class MBEventReturn<T1, T2, T3, TResult> : MBEventReturnBase<T1, T2, T3, TResult>
    {
        public MBEventReturn(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        public TResult Run(T1 Param1, T2 Param2, T3 Param3)
        {
            return RunProtected(Param1, Param2, Param3);
        }
    }

    /// <summary>
    /// Public two-parameter form; Run returns exactly what RunProtected returns.
    /// </summary>
    public class MBEventReturn<T1, T2, TResult> : MBEventReturnBase<T1, T2, TResult>
    {
        public MBEventReturn(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        public TResult Run(T1 Param1, T2 Param2)
        {
            return RunProtected(Param1, Param2);
        }
    }

    /// <summary>
    /// Public one-parameter form; Run returns exactly what RunProtected returns.
    /// </summary>
    public class MBEventReturn<T1, TResult> : MBEventReturnBase<T1, TResult>
    {
        public MBEventReturn(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        public TResult Run(T1 Param1)
        {
            return RunProtected(Param1);
        }
    }

    /// <summary>
    /// Public zero-parameter form. Run takes no arguments and returns the result of RunProtected.
    /// </summary>
    public class MBEventReturn<TResult> : MBEventReturnBaseNoParameters<TResult>
    {
        public MBEventReturn(TResult DefaultReturn, bool StopAtFirstNonDefault = true) : base(DefaultReturn, StopAtFirstNonDefault) { }

        public TResult Run()
        {
            return RunProtected();
        }
    }

    #endregion
}
