namespace Wytchwood
{
    // How the player casts a Spell (Spell.Use picks the animation and hook by it).
    public enum CastStyle
    {
        THROW,
        CAST,
        PLACE,
        CUSTOM
    }
}
