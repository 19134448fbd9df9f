/*
 * Returns the member name in a lambda such as x => x.Name; any other kind of body throws
 * InvalidCastException.
 */
using System;

namespace MBEvents
{
    public static class ATMiscFunc
    {
        public static string GetMemberName<T, TValue>(System.Linq.Expressions.Expression<Func<T, TValue>> memberAccess)
        {
            return ((System.Linq.Expressions.MemberExpression)memberAccess.Body).Member.Name;
        }
    }
}
