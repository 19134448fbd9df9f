/*
 * Drives a hooked fish through three modes in a utility-tree behavior. Each pass of the root
 * sequence runs the burst branch or the slow branch when its flag is set. It then keeps the fish
 * on the water navmesh and scales speeds and body drag by the fishing manager's fish stamina. Once
 * NextModeChangeAt has passed, it draws the next mode from three stamina-weighted chance curves.
 * Burst mode steers along a slowly curving direction that is re-aimed every 0.5 to 1.5 seconds or
 * sooner, and slow mode walks to random points on the fishing navmesh. All of this state lives in
 * named behavior variables created in SetupTasks.
 */
using UnityEngine;
using BehaviorFramework;
using UnityEngine.AI;
using System;
using UnityDebugHelper;
using Wytchwood.Extensions;
using Newtonsoft.Json;

namespace Wytchwood.Behaviors
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FishHookedBehavior : Behavior
	{
		/// <summary>
		/// Burst-mode move speed, rescaled each pass by fish stamina, and the top speed handed to
		/// the burst walk when the tree is built.
		/// </summary>
		[JsonProperty] public float MoveSpeed = 100f;
		[JsonProperty] public float MaxSpeed = 8f;
		/// <summary>
		/// Slow-mode counterparts of MoveSpeed and MaxSpeed, rescaled and used the same way.
		/// </summary>
		[JsonProperty] public float SlowMoveSpeed = 30f;
		[JsonProperty] public float SlowMaxSpeed = 3f;
		/// <summary>
		/// Upper bound in degrees for the per-pass turn of the burst path; the drawn value is
		/// halved, so the default 15 gives turns within ±7.5 degrees.
		/// </summary>
		[JsonProperty] public float BurstMaxCurve = 15f;
		/// <summary>
		/// Body drag at full fish stamina (MaxDrag) and at zero stamina (MinDrag).
		/// </summary>
		[JsonProperty] public float MaxDrag = 5f;
		[JsonProperty] public float MinDrag = 1f;
		/// <summary>
		/// Base mode length in seconds; a random offset in [MinModeRandDuration,
		/// MaxModeRandDuration] is added, and the sum is scaled by the chosen mode's weight,
		/// floored at 0.5.
		/// </summary>
		[JsonProperty] public float ModeDuration = 2f;
		[JsonProperty] public float MinModeRandDuration = -1f;
		[JsonProperty] public float MaxModeRandDuration = 1f;
		/// <summary>
		/// Chance curves sampled at the owner's Stamina percent; only their sizes relative to each
		/// other matter, because they are divided by their sum.
		/// </summary>
		[JsonProperty] public AnimationCurve BurstChanceCurve;
		[JsonProperty] public AnimationCurve SlowChanceCurve;
        [JsonProperty] public AnimationCurve RestChanceCurve;

		/// <summary>
		/// Owner's Stamina component, cached in Init and read only by the mode choice; speeds and
		/// drag read FishingManager's FishStamina instead.
		/// </summary>
		Stamina stamina;

		#region Setup
		public override void Init(UtilityTreeController controller, int index)
		{
			base.Init(controller, index);

			stamina = owner.GetComponent<Stamina>();
		}

		protected override void SetupTasks()
		{
			// Captured once; the speed and drag lambdas read its FishStamina on every pass.
			FishingManager fm = FishingManager.Instance;

			CreateVariable("MoveSpeed", MoveSpeed);
			CreateVariable("SlowMoveSpeed", SlowMoveSpeed);
			CreateVariable("FishDrag", MaxDrag);
			// FishGoal is the target for both walk tasks; BurstDirection starts at zero, so the
			// first Atan2 gives angle 0 and the first arc is centered on +X.
			CreateVariable("FishGoal", Vector3.zero);
			CreateVariable("BurstDirection", Vector3.zero);
			CreateVariable("BurstCurveAngle", 0f);
			// Full width in degrees of the arc a new burst direction is drawn from, centered on
			// the previous direction.
			CreateVariable("BurstNewDirAngle", 120f);
			// Zero change times and false flags make the first pass choose a mode at once and the
			// first burst pass pick a direction.
			CreateVariable("NextBurstChangeAt", 0f);
			CreateVariable("RunBurstMode", false);
			CreateVariable("RunSlowMode", false);
            CreateVariable("RunRestMode", false);
			CreateVariable("NextModeChangeAt", 0f);

			root = new RootTask(this);
			root.AddChild(
				new SequenceTask(this, true, true, false, true).AddChildren(
					new ConditionalTask(this, () =>
					{
						return GetVariable<bool>("RunBurstMode");
					},
					new SequenceTask(this, true, true, false, true).AddChildren(
						new ConditionalTask(this, () =>
						{
							// Time gate for re-aiming the burst. Other steps zero
							// NextBurstChangeAt to force an early re-aim: when no water position
							// lies along the direction (which is also swapped for a random XZ
							// direction), and after the walk step.
							return GetVariable<float>("NextBurstChangeAt") < Time.time;
						},
						new SequenceTask(this, true).AddChildren(
							//Pick new burst direction
							new SetVariableTask(this, "BurstDirection", () => {
								Vector3 lastDir = GetVariable<Vector3>("BurstDirection");
								float curveAngle = GetVariable<float>("BurstNewDirAngle");

								// Example: a last direction of (0,0,1) gives 90° (π/2 rad); with
								// the default 120° width, the new direction is drawn between 30°
								// and 150°.
								float lastAngle = Mathf.Atan2(lastDir.z, lastDir.x);
								float angleRange = curveAngle * Mathf.Deg2Rad / 2f;
								Vector2 dir = RandomE.RandomPointOnArc(lastAngle - angleRange, lastAngle + angleRange,
									3, 3);

								// The 2D arc point maps x to world X and y to world Z, matching
								// the Atan2(z, x) above.
								return new Vector3(dir.x, 0, dir.y);
							}),
							//Choose new burst curve
							new SetVariableTask(this, "BurstCurveAngle", () => {
								// Drawn once per re-aim, then applied on every burst pass until
								// the next re-aim; for example, 10 gives a 5-degree turn per pass.
								return UnityEngine.Random.Range(-BurstMaxCurve, BurstMaxCurve) / 2f;
							}),
							//Redirect velocity along the burst direction
							new GenericActionTask(this, () => {
								var rb = owner.GetComponent<Rigidbody>();
								// Keeps 60% of the current speed but points it along the new
								// direction, so a speed of 10 becomes 6 along BurstDirection and
								// the fish turns at once.
								rb.velocity = GetVariable<Vector3>("BurstDirection") * rb.velocity.magnitude * 0.6f;
							}),
							//Reset time for next burst
							new SetVariableTask(this, "NextBurstChangeAt", () => {
								// Next re-aim in 0.5 to 1.5 seconds.
								return Time.time + 1f + UnityEngine.Random.Range(-0.5f, 0.5f);
							})
							),
							null
						),
						//Setup burst position
						new SequenceTask(this, true, true, true).AddChildren(
							//Apply the burst curve to the direction
							new SetVariableTask(this, "BurstDirection", () => {
								float angle = GetVariable<float>("BurstCurveAngle");
								// Rotates about the vertical axis by the stored curve angle;
								// normalizing keeps BurstDirection at unit length as the turns
								// accumulate.
								Quaternion qat = Quaternion.AngleAxis(angle, Vector3.up);

								var dir = GetVariable<Vector3>("BurstDirection");
								return (qat * dir).normalized;
							}),
							new ConditionalTask(this,
								new FindPositionInDirectionTask(this, "BurstDirection", "FishGoal", NavMesh.GetAreaFromName("Water"), 3f),
								null,
								//If no position was found, pick a new direction
								new SequenceTask(this, true).AddChildren(
									new SetVariableTask(this, "NextBurstChangeAt", () => { return 0f; }),
									new SetVariableTask(this, "BurstDirection", () => { return RandomE.DirectionXZ(); })
								)
							)
						),
						new SequenceTask(this, true).AddChildren(
								new PhysicsWalkToPositionTask(this, "MoveSpeed", MaxSpeed, 0.5f, "FishGoal"),
								new SetVariableTask(this, "NextBurstChangeAt", () => { return 0f; })
							),
						new SetOrientationTask(this, "FishGoal")
					)
					),
					new ConditionalTask(this, () =>
					{
						// Slow mode walks to a fresh random water point on the fishing navmesh at
						// the stamina-scaled slow speed and faces it; the yellow sphere marks the
						// goal for debugging.
						return GetVariable<bool>("RunSlowMode");
					},
					new SequenceTask(this, true, true, false, true).AddChildren(
						new SequenceTask(this, true).AddChildren(
							new FindPositionInNavMeshTask(this, "FishingNavMesh", "FishGoal", NavMesh.GetAreaFromName("Water")),
							new PhysicsWalkToPositionTask(this, "SlowMoveSpeed", SlowMaxSpeed, 0.5f, "FishGoal")
						),
						new GenericActionTask(this, () =>
						{
							DebugHelper.Instance.ShowSphere(owner, 0.3f, Color.yellow, GetVariable<Vector3>("FishGoal"));
						}),
						new SetOrientationTask(this, "FishGoal")
					)
					),
                    new ConditionalTask(this, () =>
                    {
                        // Rest mode has no child task, so while it is set the fish only gets the
                        // shared steps below.
                        return GetVariable<bool>("RunRestMode");
                    }),
					new RestrictToNavMeshTask(this, "Water", 1f),
					new SetVariableTask(this, "MoveSpeed", () => {
						// Speeds fall linearly to a quarter as fish stamina drains: with MoveSpeed
						// 100 and stamina 0.5, Lerp(25, 100, 0.5) gives 62.5.
						return Mathf.Lerp(MoveSpeed * 0.25f, MoveSpeed, fm.FishStamina.Percent);
					}),
					new SetVariableTask(this, "SlowMoveSpeed", () => {
						return Mathf.Lerp(SlowMoveSpeed * 0.25f, SlowMoveSpeed, fm.FishStamina.Percent);
					}),
					new SetVariableTask(this, "FishDrag", () => {
						// Drag likewise runs from MinDrag at zero stamina to MaxDrag at full; with
						// the defaults it is 3 at half stamina.
						return Mathf.Lerp(MinDrag, MaxDrag, fm.FishStamina.Percent);
					}),
					new SetBodyDragTask(this, "FishDrag"),
					new ConditionalTask(this, () =>
					{
						// Mode choice reruns only once the scheduled change time has passed.
						return GetVariable<float>("NextModeChangeAt") < Time.time;
					},
					new GenericActionTask(this, () =>
					{
						float burstChance = BurstChanceCurve.Evaluate(stamina.Percent);
						float slowChance = SlowChanceCurve.Evaluate(stamina.Percent);
						float restChance = RestChanceCurve.Evaluate(stamina.Percent);
						
						// Weights are normalized so they sum to one; for example, burst 0.5, slow
						// 0.3 and rest 0.2 give the bands rest [0, 0.2), slow [0.2, 0.5) and burst
						// [0.5, 1].
						float total = burstChance + slowChance + restChance;
						float burstNorm = burstChance / total;
						float slowNorm = slowChance / total;
						float restNorm = restChance / total;

						float randVal = UnityEngine.Random.Range(0f, 1f);

						// With the defaults this is 1 to 3 seconds before scaling.
						float nextModeDuration = ModeDuration + UnityEngine.Random.Range(MinModeRandDuration, MaxModeRandDuration);

						if (randVal < restNorm)
						{
							// Each branch sets exactly one flag, so only one of the mode branches
							// above runs on later passes.
							SetVariable("RunBurstMode", false);
							SetVariable("RunSlowMode", false);
							SetVariable("RunRestMode", true);
							// The duration is scaled by the chosen weight but never below half;
							// for example, 2.4 s with restNorm 0.2 becomes 1.2 s.
							nextModeDuration *= Mathf.Max(restNorm, 0.5f);
						}
						else if (randVal < restNorm + slowNorm)
						{
							SetVariable("RunBurstMode", false);
							SetVariable("RunSlowMode", true);
							SetVariable("RunRestMode", false);
							nextModeDuration *= Mathf.Max(slowNorm, 0.5f);
						}
						else
						{
							SetVariable("RunBurstMode", true);
							SetVariable("RunSlowMode", false);
							SetVariable("RunRestMode", false);
							nextModeDuration *= Mathf.Max(burstNorm, 0.5f);
						}

						SetVariable("NextModeChangeAt", Time.time + nextModeDuration);
					}))
				)
			);

			base.SetupTasks();
		}
		#endregion

		#region Cleanup
		public override void OnDeselect()
		{
			// Re-enables the owner's NavMeshAgent before base deselection, so the next behavior
			// finds it switched on.
			Owner.GetComponent<NavMeshAgent>().enabled = true;
			base.OnDeselect();
		}
		#endregion
	}
}
