namespace Wytchwood
{
    // Camera shake strengths (AttackType/SpellAction store them as ints, in this order).
    public enum CameraShakeSize
    {
        TEENY,
        SMALL,
        MEDIUM,
        LARGE,
        VLAMBEER
    }
}
