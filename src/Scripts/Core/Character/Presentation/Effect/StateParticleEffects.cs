/*
 * Registers one recurring particle effect per configured entry on this character. Each effect
 * plays while the character's condition for that entry's State holds.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
	public class StateParticleEffects : MonoBehaviour
	{
		#region Vars

		[SubjectNerd.Utilities.Reorderable]
		public StateParticleEffectEntry[] Entries;

		Character character;
		#endregion

		#region Init
		private void Awake()
		{
			character = GetComponent<Character>();
		}

		private void Start()
		{
			foreach (StateParticleEffectEntry entry in Entries)
			{
				if (string.IsNullOrWhiteSpace(entry.ParticleEffect))
				{
					Debug.LogWarning("No particle effect set: " + this, this);
					continue;
				}

				// An empty bone name falls back to the "state_effects" bone.
				if (entry.boneName == string.Empty) entry.boneName = "state_effects";

				// The condition delegate comes from Character.GetStateParticlePlayConditions,
				// which subclasses override per state name, as Snowbaby does for "IsFeared".
				MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateReoccurringEffect(
				gameObject,
				entry.ParticleEffect,
				character.GetStateParticlePlayConditions(entry),
				entry.boneName);
			}
		}
		#endregion
	}

	[System.Serializable]
	public class StateParticleEffectEntry
	{
		public string State;
		public string ParticleEffect;
		public string boneName;
		public bool invert;
	}
}
