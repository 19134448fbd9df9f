/*
 * Fish character driven through FishingManager: only the fish currently assigned there updates.
 * That fish shows a facing indicator while it is hooked but not caught, and the indicator turns
 * toward the fish's facing direction.
 */
using UnityEngine;

namespace Wytchwood
{
    public class FishCharacter : Character
    {
        public Transform FacingIndicator;
        public bool ShowFacingIndicator;
        public bool IsHooked;
        public bool IsCaught;

        protected override void SetOrientationBones()
        {
            AnimationController.AddOrientationBone("body");
        }

        protected override void Update()
        {
            // Update is overridden without calling the base, so any fish other than the managed
            // one does no per-frame work here.
            if (FishingManager.Instance.FishCharacter != this)
                return;

            if(IsHooked)
            {
                Debug.Log("Fish is caught:" + IsCaught.ToString());
                ShowFacingIndicator = !IsCaught;
            }
            else
            {
                ShowFacingIndicator = false;
            }

            if (FacingIndicator != null)
            {
                // Activation is toggled only when the wanted state differs from the current one,
                // which avoids calling SetActive every frame.
                if(ShowFacingIndicator && !FacingIndicator.gameObject.activeInHierarchy)
                {
                    FacingIndicator.gameObject.SetActive(true);
                }
                else if(!ShowFacingIndicator && FacingIndicator.gameObject.activeInHierarchy)
                {
                    FacingIndicator.gameObject.SetActive(false);
                }

                if (ShowFacingIndicator)
                {
                    if (CurrentFacingDir.magnitude > 0f)
                    {
                        // Each frame the rotation moves 25% of the remaining way to the target. A
                        // zero facing vector is skipped because LookRotation needs a non-zero
                        // direction.
                        FacingIndicator.transform.rotation = Quaternion.Lerp(FacingIndicator.transform.rotation, Quaternion.LookRotation(CurrentFacingDir, Vector3.up), 0.25f);
                    }
                }
            }
        }
    }
}
