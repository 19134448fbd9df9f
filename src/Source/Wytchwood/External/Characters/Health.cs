/*
 * Integer health for a Character, starting at max, clamped between zero and max, with a hurt
 * cooldown that counts down each frame.
 */
using UnityEngine;

namespace Wytchwood
{
	[RequireComponent(typeof(Character))]
	public class Health : MonoBehaviour
	{
		public int max = 5;

		private Character character;

		private int current;
		public int Current { get { return current; } }

		private float hurtCooldown;
		public float HurtCooldown{get{return hurtCooldown;}}

		void Start()
		{
			character = GetComponent<Character>();
			current = max;
		}

		void Update()
		{
			// The countdown can step below zero for one frame, and the next frame snaps it back to
			// exactly zero.
			if(hurtCooldown > 0)
				hurtCooldown -= Time.deltaTime;
			else if(hurtCooldown < 0)
				hurtCooldown = 0;
		}

		public void RestoreToMax()
		{
			current = max;
		}

		public void Raise(int amount)
		{
			current = Mathf.Min(current + amount, max);
		}

		public void Lower(int amount)
		{
			ProtectionEffect protect = base.gameObject.GetComponent<ProtectionEffect>();
			// A ProtectionEffect absorbs the whole hit, whatever its amount, and is ended by it.
			// Otherwise health drops but never below zero. For example, 2 minus 5 gives 0.
			if (protect != null)
			{
				protect.OnEffectEnd();
				Debug.Log("blocked damage");
			}
			else
			{
				current = Mathf.Max(current - amount, 0);
			}
		}

		public void StartCooldown()
		{
			hurtCooldown = character.CharacterProperties.HurtCooldownTime;
		}

		public bool IsAtMax()
		{
			return current == max;
		}
	}
}
