/*
 * Hooks a fish to the bait when enabled. It registers this object's FishCharacter, Rigidbody and
 * Stamina with FishingManager, reads the bait from the current behavior's BaitTransform variable,
 * and joins this body to the bait's Rigidbody with a FixedJoint and a ConfigurableJoint whose
 * limit is the current distance plus 0.5. It then marks the fish hooked and clears the keywords of
 * the underwater hook entity. DestroyJoints removes both joints at once and clears the hooked
 * flag.
 */
using UnityEngine;
using Wytchwood;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public class IsHooked : MonoBehaviour
    {
        public FixedJoint FixedJoint;
        public ConfigurableJoint DistanceJoint;
        
        void OnEnable()
        {
            FishingManager.Instance.FishCharacter = GetComponent<FishCharacter>();
            FishingManager.Instance.FishBody = GetComponent<Rigidbody>();
            FishingManager.Instance.FishStamina = GetComponent<Stamina>();

            Transform bait = GetComponent<BehaviorFramework.UtilityTreeController>().CurrentBehavior.GetVariable<Transform>("BaitTransform");
            Rigidbody hookBody = bait.GetComponent<Rigidbody>();
            FixedJoint = gameObject.AddComponent<FixedJoint>();
            FixedJoint.connectedBody = hookBody;

            DistanceJoint = gameObject.AddComponent<ConfigurableJoint>();
            DistanceJoint.connectedBody = hookBody;

            SoftJointLimit dist = DistanceJoint.linearLimit;
            dist.limit = Vector3.Distance(transform.position, bait.position) + 0.5f;
            DistanceJoint.linearLimit = dist;

            FishingManager.Instance.FishCharacter.IsHooked = true;
            FishingManager.Instance.FishBait.UnderwaterHookObj.GetComponent<Entity>().Keywords.Clear();
        }

        public void DestroyJoints()
        {
            if(FixedJoint != null)
            {
                DestroyImmediate(FixedJoint);
            }
            if(DistanceJoint != null)
            {
                DestroyImmediate(DistanceJoint);
            }
            // Acts on the FishCharacter that FishingManager currently holds, which OnEnable set to
            // this fish's.
            FishingManager.Instance.FishCharacter.IsHooked = false;
        }
    }
}
