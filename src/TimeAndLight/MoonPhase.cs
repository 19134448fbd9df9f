using System;

namespace Wytchwood
{
    // The moon of a day: the week's phases are 2^(day of week) (TimeManager.GetMoonPhase, week of 6 days), then the special moons.
    [Flags]
    public enum MoonPhase
    {
        NewMoon = 1,
        WaxingCrescent = 2,
        WaxingGibbous = 4,
        FullMoon = 8,
        WaningGibbous = 16,
        WaningCrescent = 32,
        BLOOD_MOON = 64,
        BLUE_MOON = 128,
        HARVEST_MOON = 256,
        SUPER_MOON = 512
    }
}
