/*
 * Drives a Spine skeleton on four tracks (root, secondary, action, reaction) and chooses which
 * per-direction bone subtree is visible for a facing direction. Orientation bones are registered
 * by name, then SetOrientation maps an x/z facing vector to a side index, flips the skeleton
 * horizontally for some sides, and hides every other orientation bone. It also records the index
 * that footstep and status-effect lookups read. Action and reaction play once: a new one is
 * refused while one is set, and Update clears each track when its entry completes. Size the
 * footstep and status-effect tables after adding orientation bones, because their lengths copy
 * orientationBones.Count.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;


namespace Wytchwood
{
	public class SpineAnimationController : MonoBehaviour
	{
		#region Vars

		/// <summary>
		/// Chooses the angle table in SetupOrientationAngles and the side-to-flip mapping in
		/// SetOrientation; any value other than six, four or two sides gets a single 90-degree
		/// side.
		/// </summary>
		public AnimationSideCount SideCount;
		/// <summary>
		/// With FourSided, true places sides at 270, 0, 90 and 180 degrees instead of 225, 315, 45
		/// and 135, and flips sides 2 and 3.
		/// </summary>
		public bool fourSidedDiagonal = false;
		public bool FlipSides = true;
		/// <summary>
		/// Read in Awake to size the outer footstep array and in SetupFootstepBones to fill it, so
		/// it must not grow between those calls.
		/// </summary>
		public int NumFeet = 2;

		public bool ReverseFlip;

		public string StartRootAnimation;

		/// <summary>
		/// Start applies a random root track time between these two only when they differ.
		/// </summary>
		public float MinRandTimeOffset;
		public float MaxRandTimeOffset;

		public SkeletonAnimation SkeletonAnimation; //The animated model associated with this

		string rootAnim; //root animation being played
		string secondaryAnim; //secondary animation being played
		string actionAnim; //current action being played
		string reactionAnim; //current reaction being played

		/// <summary>
		/// Extra values passed to SetAction, kept until StopAction clears them.
		/// </summary>
		object[] actionProperties;
		object[] reactionProperties;

		Bone visibleOrientationBone;
		public List<Bone> orientationBones; //The bones that represent various directions

		/// <summary>
		/// Unit vectors in the x/z plane; index i is orientation i and selects orientationBones[i].
		/// </summary>
		Vector2[] animSideNorms;

		List<string> noMixingAnimations; // All animations that shouldn't use mixing

		/// <summary>
		/// The outer array is sized in Awake and the inner ones in SetupFootstepBones; slots never
		/// set hold null.
		/// </summary>
		string[][] footstepBones; // String representation of footstep bones going from 0-360 degrees. ie. - [0][0] is left foot facing north, [0][1] is same foot facing east etc
		string[] statusEffectBones;

		/// <summary>
		/// Stays 0 until SetOrientation first succeeds; a failed call leaves the previous value.
		/// </summary>
		int currentOrientationIndex;

		/// <summary>
		/// Time.realtimeSinceStartup of the last call that actually changed the flip.
		/// </summary>
		public double LastFlipX;
		#endregion

		#region Accessors

		public string CurrentRoot
		{
			get
			{
				return rootAnim;
			}
		}

		public string CurrentSecondary
		{
			get
			{
				return secondaryAnim;
			}
		}

		public string CurrentAction
		{
			get
			{
				return actionAnim;
			}
		}

		public string CurrentReaction
		{
			get
			{
				return reactionAnim;
			}
		}

		public object[] ActionProperties
		{
			get
			{
				return actionProperties;
			}
		}

		public object[] ReactionProperties
		{
			get
			{
				return reactionProperties;
			}
		}

		#endregion

		#region Methods: UNITY CORE + ADD SP BONES TO ANIM CONTROLLER

		private void Awake()
		{
			// Keeps a reference assigned in the inspector and searches children only when none was
			// set.
			SkeletonAnimation = SkeletonAnimation != null ? SkeletonAnimation : GetComponentInChildren<SkeletonAnimation>();
			this.orientationBones = new List<Bone>();
			this.noMixingAnimations = new List<string>();

			// Only the outer array exists here; SetFootstepBone fails until SetupFootstepBones
			// creates the inner arrays.
			this.footstepBones = new string[this.NumFeet][];
		}

		public void SetupFootstepBones()
		{
			for (int i = 0; i < this.NumFeet; i++)
			{
				// Replaces any existing inner array, discarding names set before this call.
				this.footstepBones[i] = new string[orientationBones.Count];
			}
		}

		public void SetupStateEffectBones()
		{
			this.statusEffectBones = new string[orientationBones.Count];
		}

		#endregion

		// Use this for initialization
		void Start()
		{
			SetupOrientationAngles();

			if (!string.IsNullOrEmpty(this.StartRootAnimation))
			{
				this.SetRoot(this.StartRootAnimation);

				if (this.MinRandTimeOffset != this.MaxRandTimeOffset)
				{
					// Randomizes the track time so several characters started together don't loop
					// in step.
					this.GetTrack(AnimationType.Root).TrackTime = Random.Range(this.MinRandTimeOffset, this.MaxRandTimeOffset);
				}
			}
		}

		// Update is called once per frame
		void Update()
		{
			if (SkeletonAnimation == null)
			{
				return;
			}

			// Action and reaction entries are set non-looping, so they complete when they reach
			// their end; stopping them clears the stored name so the next SetAction or SetReaction
			// is accepted.
			TrackEntry action = SkeletonAnimation.state.GetCurrent((int)AnimationType.Action);
			if (action != null && action.IsComplete)
			{
				StopAction();
			}

			TrackEntry reaction = SkeletonAnimation.state.GetCurrent((int)AnimationType.Reaction);
			if (reaction != null && reaction.IsComplete)
			{
				StopReaction();
			}
		}

		#region Methods: ADD CORE ORIENTATION + NO MIXING ANIMS

		public void AddNoMixingAnimation(string animation)
		{
			if (!this.noMixingAnimations.Contains(animation))
			{
				this.noMixingAnimations.Add(animation);
			}
		}

		public Bone AddOrientationBone(string boneName)
		{
			var bone = GetBone(boneName);

			this.orientationBones.Add(bone);

			return bone;
		}

		#endregion

		#region Methods: SETUP ORIENTATIONS

		public void SetupOrientationAngles()
		{
			float[] angles;

			if (SideCount == AnimationSideCount.SixSided)
			{
				// Six sides with uneven arcs: the gaps between consecutive angles are 60, 75, 45,
				// 60, 45 and 75 degrees, totalling 360.
				angles = new float[6]
				{
			240 * Mathf.Deg2Rad,
			300 * Mathf.Deg2Rad,
			15 * Mathf.Deg2Rad,
			60 * Mathf.Deg2Rad,
			120 * Mathf.Deg2Rad,
			165 * Mathf.Deg2Rad
				};

			}
			else if (SideCount == AnimationSideCount.FourSided)
			{
				if (fourSidedDiagonal)
				{
					angles = new float[4]
					{
				270 * Mathf.Deg2Rad,
				0 * Mathf.Deg2Rad,
				90 * Mathf.Deg2Rad,
				180 * Mathf.Deg2Rad
					};
				}
				else
				{
					angles = new float[4]
					{
				225 * Mathf.Deg2Rad,
				315 * Mathf.Deg2Rad,
				45 * Mathf.Deg2Rad,
				135 * Mathf.Deg2Rad
					};
				}
			}
			else if (SideCount == AnimationSideCount.TwoSided)
			{
				angles = new float[2]
				{
			270 * Mathf.Deg2Rad,
			90 * Mathf.Deg2Rad
				};
			}
			else
			{
				angles = new float[1]
				{
			90 * Mathf.Deg2Rad
				};
			}

			// Each angle becomes (cos, sin); 90 degrees gives (0, 1), which SetOrientation
			// compares against (x, z).
			this.animSideNorms = new Vector2[angles.Length];
			for (int i = 0; i < this.animSideNorms.Length; i++)
			{
				this.animSideNorms[i] = new Vector2(Mathf.Cos(angles[i]), Mathf.Sin(angles[i]));
			}
		}

		public void SetOrientation(Vector3 facingDirection)
		{
			var orientation = -1;

			if (this.SideCount == AnimationSideCount.SixSided || this.SideCount == AnimationSideCount.FourSided)
			{
				// Height (y) is ignored, so only the ground-plane direction chooses the side.
				Vector2 forwardNorm = new Vector2(facingDirection.x, facingDirection.z);

				for (int i = 0; i < this.animSideNorms.Length; i++)
				{
					// The last side pairs with the first so the arcs wrap all the way around the
					// circle.
					int nextI = i == (this.animSideNorms.Length - 1) ? 0 : i + 1;
					Vector2 norm1 = this.animSideNorms[i];
					Vector2 norm2 = this.animSideNorms[nextI];

					// Side i covers the arc from its own vector to the next one, not an arc
					// centred on its own vector. For example, four-sided non-diagonal facing (1,
					// 0): at i=0 the midpoint is 270 degrees, 90 away and over the 45 limit; at
					// i=1 the 315/45 midpoint is 0 degrees, so orientation is 1.
					float midAngle = Vector2.Angle(norm1, norm2) * 0.5f;
					Vector2 midNorm = ((norm1 + norm2) * 0.5f).normalized;
					if (Vector2.Angle(midNorm, forwardNorm) <= midAngle)
					{
						orientation = i;
						break;
					}
				}
			}
			else if (this.SideCount == AnimationSideCount.TwoSided)
			{
				// Any x at or below zero, including straight up or down, selects side 1.
				orientation = facingDirection.x > 0 ? 0 : 1;
			}
			else if (this.SideCount == AnimationSideCount.OneSided)
			{
				orientation = 0;
			}

			// Reached when no arc matched or SideCount is none of the handled values; flip,
			// visible bone and index are left unchanged.
			if (orientation == -1)
			{
				Debug.LogError("Couldn't set orientation.");
				return;
			}

			if (this.FlipSides)
			{
				if (this.SideCount == AnimationSideCount.SixSided)
				{
					// Sides 4 and 5 sit at 120 and 165 degrees.
					this.SetFlipX(orientation == 4 || orientation == 5);
				}
				else if (this.SideCount == AnimationSideCount.FourSided)
				{
					if (this.ReverseFlip)
					{
						// ReverseFlip takes precedence over fourSidedDiagonal and flips every side
						// except 3.
						this.SetFlipX(!(orientation == 3));
					}
					else if (fourSidedDiagonal)
					{
						if (orientation == 2 || orientation == 3)
						{
							this.SetFlipX(true);
						}
						else
						{
							this.SetFlipX(false);
						}
					}
					else
					{
						// Only side 3 (135 degrees) is flipped here.
						this.SetFlipX(orientation == 3);
					}
				}
				else if (this.SideCount == AnimationSideCount.TwoSided)
				{
					if (this.ReverseFlip)
					{
						this.SetFlipX(!(orientation == 1));
					}
					else
					{
						this.SetFlipX(orientation == 1);
					}
				}
			}

			// A two-sided character with one orientation bone shows it for both sides and relies
			// on the flip; in every other case orientationBones must hold an entry at the chosen
			// index.
			if (SideCount == AnimationSideCount.TwoSided && orientationBones.Count == 1)
			{
				EnableRootBone(0);
			}
			else
			{
				EnableRootBone(orientation);
			}

			currentOrientationIndex = orientation;
		}

		#endregion

		#region Methods: FOOTSTEPS
		public void SetFootstepBone(int footIndex, int orientationIndex, string boneName)
		{
			this.footstepBones[footIndex][orientationIndex] = boneName;
		}

		public string GetFootstepBone(int footIndex)
		{
			var orientationIndex = currentOrientationIndex;

			// With flipping on, the two-sided right side reuses the side-0 table because the same
			// bones are drawn mirrored.
			if (this.SideCount == AnimationSideCount.TwoSided && this.FlipSides && orientationIndex == 1)
			{
				orientationIndex = 0;
			}

			// An out-of-range foot or orientation returns an empty string, while an in-range slot
			// that was never set returns null.
			if (footIndex >= this.footstepBones.Length)
			{
				return string.Empty;
			}

			if (orientationIndex >= this.footstepBones[footIndex].Length)
			{
				return string.Empty;
			}

			return this.footstepBones[footIndex][orientationIndex];
		}
		#endregion

		#region Methods: STATE EFFECTS BONES

		public void SetStateEffectBone(int orientationIndex, string boneName)
		{
			this.statusEffectBones[orientationIndex] = boneName;
		}

		public string GetStateEffectBone()
		{
			var orientationIndex = currentOrientationIndex;

			if (this.SideCount == AnimationSideCount.TwoSided && this.FlipSides && orientationIndex == 1)
			{
				orientationIndex = 0;
			}

			// Requires SetupStateEffectBones to have run, since statusEffectBones is null before
			// then.
			if (statusEffectBones.Length < 1)
			{
				return string.Empty;
			}

			if (orientationIndex >= this.statusEffectBones.Length)
			{
				return string.Empty;
			}

			return this.statusEffectBones[orientationIndex];
		}
		#endregion

		#region Methods: PLAY ANIMATIONS, SET BONES

		public TrackEntry GetTrack(AnimationType animType)
		{
			return SkeletonAnimation.state.GetCurrent((int)animType);
		}


		public Bone GetBone(string boneName)
		{
			return SkeletonAnimation.skeleton.FindBone(boneName);
		}

		public Vector3 GetWorldBonePosition(string boneName)
		{
			var bone = SkeletonAnimation.skeleton.FindBone(boneName);
			if (bone == null)
			{
				Debug.LogError("Bone not found: " + boneName, this);
				return Vector3.zero;
			}

			return GetWorldBonePosition(bone);
		}

		public Vector3 GetWorldBonePosition(Bone bone)
		{
			// Recomputes the world transform first, so the result reflects the bone's current
			// local values.
			bone.UpdateWorldTransform();
			return bone.GetWorldPosition(this.transform);
		}

		public Vector3 GetBonePosition(string boneName)
		{
			var bone = SkeletonAnimation.skeleton.FindBone(boneName);
			if (bone == null)
			{
				Debug.LogError("Bone not found: " + boneName, this);
				return Vector3.zero;
			}

			return GetBonePosition(bone);
		}

		/// <summary>
		/// Unlike the overload above, converts through the skeleton object's transform, which
		/// differs when the skeleton sits on a child object.
		/// </summary>
		public Vector3 GetBonePosition(Bone bone)
		{
			bone.UpdateWorldTransform();
			return bone.GetWorldPosition(SkeletonAnimation.transform);
		}

		public Vector3 GetBoneDirection(string boneName)
		{
			var bone = SkeletonAnimation.skeleton.FindBone(boneName);
			if (bone == null)
			{
				Debug.LogError("Bone not found: " + boneName, this);
				return Vector3.zero;
			}

			return GetBoneDirection(bone);
		}

		public Vector3 GetBoneDirection(Bone bone)
		{
			// Adds the object's z rotation to the bone's world rotation: z 90 with bone rotation 0
			// gives about (0, 1, 0).
			var angle = (this.transform.rotation.eulerAngles.z + bone.WorldRotationX) * Mathf.Deg2Rad;
			return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f);
		}

		public void SetEventHandler(Spine.AnimationState.TrackEntryEventDelegate EventHandler)
		{
			SkeletonAnimation.state.Event += EventHandler;
		}

		public bool SetRoot(string animationName, bool randomizeStartingPoint = false)
		{
			// An unknown animation name returns false and leaves the current root playing.
			if (SkeletonAnimation.state.Data.skeletonData.FindAnimation(animationName) != null)
			{
				SkeletonAnimation.state.SetAnimation((int)AnimationType.Root, animationName, true);

				// SPECIAL CASE FOR IDLE ROOT ANIMATIONS ON SPAWN, RANDOMIZE IDLE START TIME
				if (animationName == "idle" | randomizeStartingPoint)
				{
					var randPoint = Random.Range(0.0f, 1.0f);
					SkeletonAnimation.state.GetCurrent((int)AnimationType.Root).TrackTime = SkeletonAnimation.state.GetCurrent((int)AnimationType.Root).AnimationEnd * randPoint;
				}

				rootAnim = animationName;
				return true;
			}
			return false;
		}

		public bool SetSecondary(string animationName)
		{
			if (this.SkeletonAnimation.state.Data.skeletonData.FindAnimation(animationName) != null)
			{
				this.SkeletonAnimation.state.SetAnimation((int)AnimationType.Secondary, animationName, true);
				this.secondaryAnim = animationName;
				return true;
			}

			return false;
		}

		public bool SetAction(string animationName, params object[] properties)
		{
			// Refused while an action is stored; it is freed only when Update sees completion or
			// StopAction is called.
			if (!string.IsNullOrEmpty(this.CurrentAction))
			{
				return false;
			}

			if (SkeletonAnimation.state.Data.skeletonData.FindAnimation(animationName) != null)
			{
				TrackEntry track = SkeletonAnimation.state.SetAnimation((int)AnimationType.Action, animationName, false);
				if (this.noMixingAnimations.Contains(animationName))
				{
					// Animations registered through AddNoMixingAnimation have this entry's mixTime
					// set to 0.
					track.mixTime = 0;
				}
				this.actionAnim = animationName;
				this.actionProperties = properties;
				return true;
			}

			return false;
		}

		public bool SetReaction(string animationName, params object[] properties)
		{
			if (!string.IsNullOrEmpty(this.CurrentReaction))
			{
				return false;
			}

			if (SkeletonAnimation.state.Data.skeletonData.FindAnimation(animationName) != null)
			{
				TrackEntry track = SkeletonAnimation.state.SetAnimation((int)AnimationType.Reaction, animationName, false);
				if (this.noMixingAnimations.Contains(animationName))
				{
					track.mixTime = 0;
				}
				this.reactionAnim = animationName;
				this.reactionProperties = properties;
				return true;
			}

			return false;
		}

		public void StopAction()
		{
			this.SkeletonAnimation.state.ClearTrack((int)AnimationType.Action);
			// Clearing the name after the track empties CurrentAction, which reopens SetAction.
			this.actionAnim = null;
			this.actionProperties = null;
		}

		public void StopReaction()
		{
			this.SkeletonAnimation.state.ClearTrack((int)AnimationType.Reaction);
			this.reactionAnim = null;
			this.reactionProperties = null;
		}

		#endregion

		#region Methods: ENABLE ROOT BONES
		public void EnableRootBone(int boneIndex)
		{
			this.EnableRootBone(this.orientationBones[boneIndex]);
		}

		public void EnableRootBone(Bone bone)
		{
			// Does nothing when this bone is already visible; visibleOrientationBone starts null,
			// so the first call always applies.
			if (visibleOrientationBone != bone)
			{
				visibleOrientationBone = bone;

				// CAN PROBABLY MOVE TO OWN CALL.. BUT OK HERE
				foreach (Bone iBone in this.orientationBones)
				{
					if (iBone != this.visibleOrientationBone)
						ShowBone(iBone, false);
				}

				ShowBone(visibleOrientationBone);
			}
		}

		void ShowBone(Bone bone, bool show = true)
		{
			var scale = show ? 1.0f : 0.0f;
			// Writes both the bone's setup data scale and its current scale, so a reset to the
			// setup pose keeps the same 1 or 0 scale.
			bone.Data.ScaleX = bone.scaleX = scale;
			bone.Data.ScaleY = bone.scaleY = scale;

			RecursiveSetIsVisible(bone, show);
		}

		/// <summary>
		/// Marks the bone and its whole subtree, so children of a hidden orientation bone are
		/// hidden too.
		/// </summary>
		void RecursiveSetIsVisible(Bone bone, bool show)
		{
			bone.IsVisible = show;

			foreach (Bone child in bone.Children)
			{
				RecursiveSetIsVisible(child, show);
			}
		}

		public void SetFlipX(bool flip)
		{
			// LastFlipX updates only on an actual change, so repeating the same flip keeps the
			// earlier time.
			if (SkeletonAnimation.skeleton.FlipX != flip)
			{
				LastFlipX = Time.realtimeSinceStartup;
			}

			SkeletonAnimation.skeleton.FlipX = flip;
		}

		public string GetDebugText()
		{
			return null;
		}

		#endregion
	}
}
