/*
 * Replays one named Spine animation on a repeating timer, sending it to the root, action or
 * reaction channel according to AnimationType each time it fires.
 */
using UnityEngine;

namespace Wytchwood
{
	public class RepeatAnimation : MonoBehaviour
	{
		#region Vars
		public AnimationType AnimationType = AnimationType.Action;
		public string AnimationName;
		public float Delay = 1.0f;
		public float MinRandMod;
		public float MaxRandMod;

		SpineAnimationController animController;
		float nextPlayAt;
		#endregion

		#region Init
		private void Start()
		{
			animController = GetComponent<SpineAnimationController>();
		}
		#endregion

		#region Methods
		private void Update()
		{
			if (nextPlayAt < Time.time)
			{
				if (AnimationType == AnimationType.Root)
				{
					animController.SetRoot(AnimationName);
				}
				else if (AnimationType == AnimationType.Action)
				{
					animController.SetAction(AnimationName);
				}
				else if (AnimationType == AnimationType.Reaction)
				{
					animController.SetReaction(AnimationName);
				}


				// The next play is Delay plus a random offset, so Delay 1, MinRandMod -0.2 and
				// MaxRandMod 0.5 give a gap of 0.8 to 1.5 seconds. nextPlayAt starts at zero, so
				// the first play comes as soon as Time.time passes zero.
				nextPlayAt = Time.time + Delay + Random.Range(MinRandMod, MaxRandMod);
			}
		}
		#endregion
	}
}
