using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BehaviorFramework
{
    /// <summary>
    /// The creature's AI. Its behaviours come from SerializedBehaviors (a JSON array, each element naming its concrete
    /// type in "$type", triggers likewise in "behaviorTriggers"; read in Awake) or are put in Behaviors in code before
    /// Start, which builds them. Each frame: every trigger updates; the behaviour to run is the selected one while it
    /// holds the tree lock, else the eligible one with the best rank (one of its triggers fired, then trigger-less
    /// ones), then the highest score (product of its factors), then the earliest in the list; a change deselects the
    /// old one and selects the new one; then the selected behaviour's tree ticks. Eligible: triggered or without
    /// triggers, NextUseTime reached, score above 0. Turning the component off deselects.
    /// </summary>
    public class UtilityTreeController : MonoBehaviour
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new FrameworkTypeBinder()
        };

        public string SerializedBehaviors;
        public List<Behavior> Behaviors = new List<Behavior>();

        public Behavior CurrentBehavior { get; private set; }

        public Behavior GetBehavior(string typeName)
        {
            return Behaviors.Find(b => b.GetType().Name == typeName);
        }

        private void Awake()
        {
            if (!string.IsNullOrEmpty(SerializedBehaviors))
            {
                Behaviors = JsonConvert.DeserializeObject<List<Behavior>>(SerializedBehaviors, JsonSettings);
            }
        }

        private void Start()
        {
            for (int i = 0; i < Behaviors.Count; i++)
            {
                Behaviors[i].Build(this, i);
            }
        }

        private void Update()
        {
            foreach (Behavior behavior in Behaviors)
            {
                foreach (BehaviorTrigger trigger in behavior.Triggers)
                {
                    trigger.Update();
                }
            }
            Behavior next = CurrentBehavior != null && CurrentBehavior.TreeLocked ? CurrentBehavior : Pick();
            if (next != CurrentBehavior)
            {
                Select(next);
            }
            CurrentBehavior?.TickTree();
        }

        private Behavior Pick()
        {
            Behavior best = null;
            int bestRank = 0;
            float bestScore = 0f;
            foreach (Behavior behavior in Behaviors)
            {
                int rank = behavior.Triggers.Count == 0 ? 1 : behavior.IsTriggered ? 2 : 0;
                if (rank == 0 || Time.time < behavior.NextUseTime || rank < bestRank)
                {
                    continue;
                }
                float score = behavior.Score();
                if (score > 0f && (rank > bestRank || score > bestScore))
                {
                    best = behavior;
                    bestRank = rank;
                    bestScore = score;
                }
            }
            return best;
        }

        private void Select(Behavior next)
        {
            Behavior previous = CurrentBehavior;
            CurrentBehavior = next;
            previous?.OnDeselect();
            next?.OnSelect();
        }

        private void OnDisable()
        {
            Select(null);
        }

        private void OnDestroy()
        {
            foreach (Behavior behavior in Behaviors)
            {
                foreach (BehaviorTrigger trigger in behavior.Triggers)
                {
                    trigger.Cleanup();
                }
            }
        }

        /// <summary>Lets "$type" name only behaviours, triggers and factors (by full name, the assembly optional).</summary>
        private class FrameworkTypeBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName)
            {
                Type type = assemblyName == null ? typeof(Behavior).Assembly.GetType(typeName) : Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !(typeof(Behavior).IsAssignableFrom(type) || typeof(BehaviorTrigger).IsAssignableFrom(type) || typeof(Factor).IsAssignableFrom(type)))
                {
                    throw new JsonSerializationException("Not a behaviour, trigger or factor type: " + typeName);
                }
                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }
        }
    }
}
