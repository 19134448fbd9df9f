using System;

namespace Wytchwood
{
    /// <summary>Marks a character method taking one bool as a state a SetStateBehavior may set.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class BehaviorCharacterStateAttribute : Attribute
    {
    }
}
