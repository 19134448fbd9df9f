/*
 * Returns every value of enum T as a typed sequence; a non-enum T makes Enum.GetValues throw.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Wytchwood.Extensions
{
    public static class EnumE
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
