/*
 * Gives its object, for a time, the skeleton, skin, facing rules and keywords of another character
 * entity. SpellAwake takes the target from SetCustom or from the spell properties. It saves the
 * effector's current animation setup into separate holder objects and then copies the target's
 * setup onto the effector. OnEffectEnd copies the saved setup back before the base effect ends.
 * CopySettings does the work in both directions, writing the second controller, skeleton and
 * keyword list into the first.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class ShapeShiftEffect : SpellEffect
    {
        private Entity EffectorEntity;
        private SpineAnimationController TargetController;
        private Spine.Unity.SkeletonAnimation TargetSkeleton;
        private SpineAnimationController EffectorController;
        private Spine.Unity.SkeletonAnimation EffectorSkeleton;
        private SpineAnimationController EffectorControllerOriginal;
        private Spine.Unity.SkeletonAnimation EffectorSkeletonOriginal;
        private System.Collections.Generic.List<KeyWord> EffectorKeywords;
        private System.Collections.Generic.List<KeyWord> TargetKeywords;
        private System.Collections.Generic.List<KeyWord> EffectorKeywordsOriginal;
        private GameObject targetEntity;

        /// <summary>
        /// Keeps the passed entity as the target, which SpellAwake uses in place of the spell
        /// properties when customSettings is set.
        /// </summary>
        public override void SetCustom(float customDuration, GameObject customEntity)
        {
            base.SetCustom(customDuration, customEntity);
            targetEntity = customEntity;
        }

        protected override void SpellAwake()
        {
            base.SpellAwake();

            if (!customSettings)
            {
                targetEntity = currentSpellEffectProperties.targetEntity;
            }

            // The target needs a SpineAnimationController somewhere in its hierarchy; without one,
            // the effect ends before any effector field is assigned.
            if (!targetEntity.GetComponentInChildren<SpineAnimationController>())
            {
                Debug.LogError(gameObject.name + " tried to Shapeshift into non-character entity. Ending SpellEffect.");
                OnEffectEnd();
                return;
            }

            EffectorEntity = GetComponentInChildren<Entity>();
            EffectorKeywords = EffectorEntity.Keywords;
            EffectorKeywordsOriginal = EffectorEntity.Keywords;
            // A custom target supplies its own Entity keywords, while a configured one uses the
            // list given in the spell properties.
            if (customSettings)
            {
                TargetKeywords = targetEntity.GetComponent<Entity>().Keywords;
            }
            else
            {
                TargetKeywords = currentSpellEffectProperties.keywordsToAssume;
            }
            EffectorController = GetComponentInChildren<SpineAnimationController>();
            EffectorSkeleton = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            TargetController = targetEntity.GetComponentInChildren<SpineAnimationController>();
            TargetSkeleton = targetEntity.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

            EffectorControllerOriginal = new SpineAnimationController();
            EffectorSkeletonOriginal = new Spine.Unity.SkeletonAnimation();

            // The snapshot comes first, with initialize false so that only fields are copied and
            // nothing is rebuilt; taken after the next call, it would save the target's setup
            // instead.
            CopySettings(EffectorControllerOriginal,
                EffectorSkeletonOriginal,
                EffectorController,
                EffectorSkeleton, 
                EffectorKeywordsOriginal,
                EffectorKeywords,
                false);

            // Applies the target's setup, and because initialize is true, it also sets the
            // keywords and rebuilds the skeleton.
            CopySettings(EffectorController,
                EffectorSkeleton,
                TargetController,
                TargetSkeleton,
                EffectorEntity.Keywords,
                TargetKeywords,
                true);
        }

        private void CopySettings(SpineAnimationController fromController, Spine.Unity.SkeletonAnimation fromSkeleton, SpineAnimationController toController, Spine.Unity.SkeletonAnimation toSkeleton, System.Collections.Generic.List<KeyWord> fromKeywords, System.Collections.Generic.List<KeyWord> toKeywords, bool initialize)
        {
            print("Start");
            fromController.SideCount = toController.SideCount;
            fromController.fourSidedDiagonal = toController.fourSidedDiagonal;
            fromController.FlipSides = toController.FlipSides;
            fromController.ReverseFlip = toController.ReverseFlip;
            fromSkeleton.skeletonDataAsset = toSkeleton.SkeletonDataAsset;
            fromSkeleton.initialSkinName = toSkeleton.initialSkinName;
            fromKeywords = toKeywords;
            // Copying the data asset and skin alone does not change what is shown;
            // Initialize(true) rebuilds the skeleton from them, and then the root is set to idle.
            if (initialize) {
                GetComponent<Entity>().Keywords = toKeywords;
                fromSkeleton.Initialize(true);
                fromController.SetRoot("idle", false);
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEffectEnd()
        {
            // EffectorController is assigned only after the target check passes, so an effect that
            // ended early in SpellAwake skips the restore.
            if (EffectorController != null)
            {
                CopySettings(EffectorController, EffectorSkeleton, EffectorControllerOriginal, EffectorSkeletonOriginal, EffectorKeywords, EffectorKeywordsOriginal, true);
            }
            base.OnEffectEnd();
        }
    }
}
