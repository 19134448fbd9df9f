/*
 * Character that fades out through a shader "_Transparency" property whenever an entity carrying
 * the target keyword is within range, and fades back in when none is. A once-per-second sphere
 * overlap sets turnInvisibile, and Update compares it with IsInvisible to start or end the
 * one-second fade tweens. Once invisible, it stays so for at least minimumInvisibleTime. Being
 * revealed forces it visible and skips detection entirely.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Wytchwood
{
    public class InvisibleCharacter : Character
    {
        [Space]
        [Header("Invisibility Parameters")]
        public GameObject InvisStartEffect;
        public GameObject InvisEndEffect;
        public float range;
        public KeyWord target;
        public float minimumInvisibleTime;
        public LayerMask detectableLayers;
        public bool startInvisible;
        public bool IsRevealed { get; set; }

        /// <summary>
        /// The static buffer is shared by every instance, and a single overlap query can return at
        /// most 256 colliders.
        /// </summary>
        private static Collider[] colliders = new Collider[256];

        private bool turnInvisibile;
        private Renderer invisMat;
        private bool IsInvisible { get; set; }
        private float transparency;
        private float timeInvisible;
        private MaterialPropertyBlock propBlock;
        private double nextInvisCheck;
        protected override void Awake()
        {
            base.Awake();
            invisMat = GetComponentInChildren<Renderer>();
            propBlock = new MaterialPropertyBlock();
            // Reading the existing block first keeps any other per-renderer properties while
            // transparency is reset to fully visible.
            invisMat.GetPropertyBlock(propBlock);
            propBlock.SetFloat("_Transparency", 0);
            invisMat.SetPropertyBlock(propBlock);
        }

        /// <summary>
        /// Replaces the base Start without calling it, running the setup steps directly and
        /// finishing in one frame.
        /// </summary>
        protected override IEnumerator Start()
        {
            CurrentFacingDir = TargetFacingDir = initialAngle;
            SetupAnimations();
            SetupStateEffects();
            SetCharacterProperties();
            SetKnownAreas();
            SetAgentSpeed(CharacterProperties.WalkSpeed);

            if (startInvisible)
            {
                SetInvisible();
            }
            yield break;
        }

        [BehaviorCharacterState]
        public void SetRevealed(bool isRevealed) {
            IsRevealed = isRevealed;
        }

        public override System.Func<bool> GetStateParticlePlayConditions(StateParticleEffectEntry entry)
        {
            switch (entry.State)
            {
                case "IsInvisible":
                    return () => entry.invert ? !IsInvisible : IsInvisible;
                case "IsRevealed":
                    return () => entry.invert ? !IsRevealed : IsRevealed;
                default:
                    return base.GetStateParticlePlayConditions(entry);
            }
        }
        protected override void Update(){
            base.Update();
            if(IsRevealed){
                if(IsInvisible)
                    InvisEnd();
                return;
            }
            if(IsInvisible){
                timeInvisible += Time.deltaTime;
                // Detection is skipped until the minimum invisible time has passed, so a target
                // leaving range cannot end invisibility early.
                if(timeInvisible < minimumInvisibleTime){
                    return;
                }
            }
            // The scan runs at most once per real-time second. Between scans turnInvisibile keeps
            // its last result, so visibility changes lag detection by up to a second.
            if(nextInvisCheck < Time.realtimeSinceStartup){
                nextInvisCheck = Time.realtimeSinceStartup + 1;
                int collidersFound = Physics.OverlapSphereNonAlloc(transform.position, range, colliders, detectableLayers);
                turnInvisibile = false;
                for (int i = 0; i < collidersFound; i++)
                {
                    colliders[i].TryGetComponent<Entity>(out var entity);
                    if (entity)
                    {
                        foreach (var keyword in entity.Keywords)
                        {
                            if (keyword.Equals(target))
                            {
                                turnInvisibile = true;
                            }
                        }
                    }
                }
            }
            // Fades only start on a change of state, so a character that is already invisible does
            // not restart its tween each frame.
            if(turnInvisibile && !IsInvisible){
                InvisStart();
            }
            else if(!turnInvisibile && IsInvisible){
                InvisEnd();
            }
        }

        public void SetInvisible(){
            // Unlike InvisStart, this jumps straight to full transparency with no tween and no
            // effect.
            ChangeVisibility(1f);
            IsInvisible = true;
        }

        public void InvisStart(){
            // DOTween calls ChangeVisibility with values from 0 to 1 over one second.
            DOTween.To(ChangeVisibility, 0f, 1f, 1f);
            if(InvisStartEffect){
                ParticleEffectManager.Instance.CreateEffect(gameObject, InvisStartEffect.name);
            }
            IsInvisible = true;
        }

        public void InvisEnd(){
            timeInvisible = 0f;
            // Resetting the timer here makes the minimum invisible time count afresh on the next
            // fade-out.
            DOTween.To(ChangeVisibility, 1f, 0f, 1f);
            if(InvisEndEffect){
                ParticleEffectManager.Instance.CreateEffect(gameObject, InvisEndEffect.name);
            }
            IsInvisible = false;
        }

        public void ChangeVisibility(float amount){
            // Unity's overloaded null check catches a destroyed object, because a running tween
            // can still call back after the character is gone.
            if(this == null){
                return;
            }
            transparency = amount;
            propBlock.SetFloat("_Transparency", transparency);
            invisMat.SetPropertyBlock(propBlock);
        }


        private void OnDrawGizmos() {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, range);
        }
    }
}
