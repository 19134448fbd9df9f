/*
 * Each arity's RunProtected gives RunReturn a lambda that calls a listener only when its delegate
 * is a Func taking this event's parameters, answering (true, result). For any other delegate it
 * answers (false, default), so RunReturn falls back to Func<TResult> or Action listeners.
 * DefaultReturnValue and StopOnFirstNonDefaultValue come from the class's listener half.
 */
namespace MBEvents
{
    using System;

    // The run halves of the MBEventReturn classes (MBEventReturn.cs holds the listener halves).
    public abstract partial class MBEventReturnBaseNoParameters<TResult>
    {
        protected TResult RunProtected()
        {
            // With no parameters every listener takes the fallback path, so a Func<TResult>
            // listener is called there.
            return RunReturn(DefaultReturnValue, StopOnFirstNonDefaultValue, t => (false, default));
        }
    }

    public abstract partial class MBEventReturnBase<T1, TResult>
    {
        protected TResult RunProtected(T1 Param1)
        {
            return RunReturn(DefaultReturnValue, StopOnFirstNonDefaultValue, t => t.ActionOrFunc is Func<T1, TResult> f ? (true, f(Param1)) : (false, default));
        }
    }

    public abstract partial class MBEventReturnBase<T1, T2, TResult>
    {
        protected TResult RunProtected(T1 Param1, T2 Param2)
        {
            return RunReturn(DefaultReturnValue, StopOnFirstNonDefaultValue, t => t.ActionOrFunc is Func<T1, T2, TResult> f ? (true, f(Param1, Param2)) : (false, default));
        }
    }

    public abstract partial class MBEventReturnBase<T1, T2, T3, TResult>
    {
        protected TResult RunProtected(T1 Param1, T2 Param2, T3 Param3)
        {
            return RunReturn(DefaultReturnValue, StopOnFirstNonDefaultValue, t => t.ActionOrFunc is Func<T1, T2, T3, TResult> f ? (true, f(Param1, Param2, Param3)) : (false, default));
        }
    }

    public abstract partial class MBEventReturnBase<T1, T2, T3, T4, TResult>
    {
        protected TResult RunProtected(T1 Param1, T2 Param2, T3 Param3, T4 Param4)
        {
            return RunReturn(DefaultReturnValue, StopOnFirstNonDefaultValue, t => t.ActionOrFunc is Func<T1, T2, T3, T4, TResult> f ? (true, f(Param1, Param2, Param3, Param4)) : (false, default));
        }
    }

    public abstract partial class MBEventReturnBase<T1, T2, T3, T4, T5, TResult>
    {
        protected TResult RunProtected(T1 Param1, T2 Param2, T3 Param3, T4 Param4, T5 Param5)
        {
            return RunReturn(DefaultReturnValue, StopOnFirstNonDefaultValue, t => t.ActionOrFunc is Func<T1, T2, T3, T4, T5, TResult> f ? (true, f(Param1, Param2, Param3, Param4, Param5)) : (false, default));
        }
    }
}
