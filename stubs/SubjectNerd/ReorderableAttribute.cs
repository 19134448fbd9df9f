// Stand-in for Reorderable Inspector (SubjectNerd.Utilities): the [Reorderable] list attribute (an inspector hint).
using System;

namespace SubjectNerd.Utilities
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : Attribute
    {
    }
}
