using System;

namespace Wytchwood
{
    // A plant grows when watered with waterType (or always, with noCondition), and planted under targetMoonPhase if useMoonPhase.
    [Serializable]
    public class GrowthConditions
    {
        public string waterType;
        public bool noCondition;
        public bool useMoonPhase;
        public MoonPhase targetMoonPhase;
    }

    // A plant dies when watered with waterType (planted under targetMoonPhase if useMoonPhase).
    [Serializable]
    public class DeathConditions
    {
        public string waterType;
        public bool useMoonPhase;
        public MoonPhase targetMoonPhase;
    }

    // A plant turns into newPlant when watered with waterType (planted under targetMoonPhase if useMoonPhase).
    [Serializable]
    public class ChangeConditions
    {
        public string waterType;
        public bool useMoonPhase;
        public MoonPhase targetMoonPhase;
        public Plant newPlant;
    }
}
