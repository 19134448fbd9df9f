/*
 * Shared character enums, plus interfaces for states a character can be put into: incapacitated,
 * on fire or frozen.
 */
namespace Wytchwood
{
    // Spine track index of each kind of animation.
    public enum AnimationType
    {
        Root,
        Secondary,
        Action,
        Reaction
    }

    public enum AnimationSideCount
    {
        OneSided,
        TwoSided,
        FourSided,
        SixSided
    }

    public enum FootstepType
    {
        Dirt,
        Grass,
        Stone,
        Wood,
        Water,
        Snow
    }

    public interface IIncapacitatable
    {
        /// <summary>
        /// Has a setter as well as SetIncapacitated, so implementers get two ways to change the
        /// state.
        /// </summary>
        bool IsIncapacitated { get; set; }
        void SetIncapacitated(bool isIncapacitated);
        void OnIncapacitated();
    }

    public interface IFlammable
    {
        bool IsOnFire { get; set; }
    }

    public interface IFreezable
    {
        bool IsFrozen { get; set; }
    }
}
