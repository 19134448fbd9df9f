/*
 * Goblin-type character whose root animation is picked each update from a fixed priority: death,
 * then incapacitated or feared, then sleeping, then idle or walk. SetIncapacitated is exposed as a
 * behaviour state and freezes the nav agent's position. Fear can drop loot through the loot
 * manager when dropLootOnIncapacitate is set.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Goblinoid : Character, IIncapacitatable
    {
        public bool dropLootOnIncapacitate;
        public bool IsIncapacitated { get; set; }
		protected override void SetupAnimations() {
			base.SetupAnimations();
			AnimationController.SetFootstepBone(0,0,"footstep_left");
			AnimationController.SetFootstepBone(1,0,"footstep_right");
		}

		public override System.Func<bool> GetStateParticlePlayConditions(StateParticleEffectEntry entry)
		{
			switch (entry.State)
			{
			case "IsFeared":
				// The returned closure reads IsFeared each time it is called, so the particle
				// condition follows the live state rather than the value when it was built.
				return () => entry.invert ? !IsFeared : IsFeared;
			default:
				return base.GetStateParticlePlayConditions(entry);
			}
		}

		protected override void UpdateRootAnimation()
        {
            if(AnimationController == null){
                return;
            }
            if(CustomAnimations)
                return;

            string currentDesiredAnimation = AnimationController.CurrentRoot;
            // Speed is zero without a nav agent, which makes such a goblinoid fall through to
            // idle.
            float speed = NavMeshAgent != null ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0;

            if(setToDie)
            {
                if(currentDesiredAnimation != "death")
                {
                    // If SetRoot does not leave "death" as the current root, the character dies at
                    // once instead of stopping to play the animation.
                    AnimationController.SetRoot("death", false);
                    if(AnimationController.CurrentRoot == "death")
                        StopMovement();
                    else
                        Die();
                }
            }
            else if(IsIncapacitated || IsFeared)
            {
                if(currentDesiredAnimation != "incapacitated")
                    AnimationController.SetRoot("incapacitated", false);
            }
            else if(IsSleeping)
            {
                if(currentDesiredAnimation != "hidden")
                {
                    SetAction("hide");
                    AnimationController.SetRoot("hidden", false);
                }
            }
            else if(speed <= 0.001f)
            {
                if(currentDesiredAnimation != "idle")
                    AnimationController.SetRoot("idle", false);
            }
            else
            {
                if(currentDesiredAnimation != "walk")
                    AnimationController.SetRoot("walk", false);
            }

            // The walk playback rate follows how fast the agent moves against its own top speed.
            // For example, velocity 1.5 with agent speed 3 gives 0.5, which is mapped through
            // WalkSpeedCurve and then multiplied by WalkAnimationSpeed. This ignores
            // movementMultiplier, which only affects the idle/walk choice above.
            if(AnimationController.CurrentRoot == "walk")
            {
                float speedMod = 1f;
                float normSpeed = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);
                var track = AnimationController.GetTrack(AnimationType.Root);
                speedMod = CharacterProperties.WalkSpeedCurve.Evaluate(normSpeed);
                track.TimeScale = speedMod * CharacterProperties.WalkAnimationSpeed;
            }
        }

        [BehaviorCharacterState]
        public void SetIncapacitated(bool isIncapacitated) {
            if(isIncapacitated) {
                AnimationController.StopAction();
                // OnIncapacitated runs only on the change from not incapacitated to incapacitated,
                // never on repeated calls while already down.
                if(!IsIncapacitated){
                    OnIncapacitated();
                }
                IsIncapacitated = true;
                // With updatePosition off, the agent no longer moves the transform, so the body
                // stays in place while incapacitated.
                NavMeshAgent.updatePosition = false;
            }
            else {
                IsIncapacitated = false;
                NavMeshAgent.updatePosition = true;
            }
        }

        public override void OnFeared()
		{
			if (!dropLootOnIncapacitate)
			{
				return;
			}
			Loot component = GetComponent<Loot>();
			LootManager.Instance.Drop(base.transform.position, component, base.gameObject);
        }

        public void OnIncapacitated() {
        }
    }
}
