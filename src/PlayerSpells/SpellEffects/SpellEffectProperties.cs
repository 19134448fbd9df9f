using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // The SpellEffect subclass a spell puts on its target: each name is a class in namespace Wytchwood (Type.GetType("Wytchwood." + value)).
    public enum SpellEffects
    {
        None,
        DropMultipleRandomEffect,
        DropRandomEffect,
        FatalEdibleEffect,
        FearsomeEffect,
        FleeEffect,
        IncapacitateEffect,
        MarkedAsThiefEffect,
        MoltAndFleeEffect,
        MoltEffect,
        MuskEffect,
        ProtectionEffect,
        PuppetEffect,
        ShapeShiftEffect,
        SimulateLootEffect,
        SleepAndSimulateLootEffect,
        SleepEffect,
        SlowEffect,
        StopEffect,
        TalkToAnimalsEffect,
        TalkToGhostsEffect,
        TeleportAndMoltEffect,
        TeleportEffect
    }

    // A spell's effect asset: which SpellEffect it adds and how that effect behaves.
    public class SpellEffectProperties : ScriptableObject
    {
        public SpellEffectPropertiesHolder spellProperties = new SpellEffectPropertiesHolder();
    }

    [Serializable]
    public class SpellEffectPropertiesHolder
    {
        public SpellEffects effectToApply;
        public float duration = 5f;
        public float frequency = 1f;
        public float severity = 1f;
        public float radius = 1f;
        public BarkEntry effectBarkEntry;
        public GameObject spellStartParticles;
        public GameObject spellStayParticles;
        public GameObject spellEndParticles;
        public GameObject targetEntity;
        public List<KeyWord> keywordsToAssume = new List<KeyWord>();
        public AnimationCurve effectOverDuration = AnimationCurve.Linear(0, 0, 1, 1);
    }

    // One item an entity is weak to, as the inspector shows it: hidden or conditional until the listed states/effects/objectives.
    [Serializable]
    public class TieredWeakness
    {
        public InventoryItem item;
        public List<string> conditionalUntilState = new List<string>();
        public string conditionalText;
        public List<SpellEffects> conditionalUnlessAffectedBy = new List<SpellEffects>();
        public List<WytchQuestObjective> hiddenUntilCompleted = new List<WytchQuestObjective>();
        public string hiddenText;
    }
}
