/*
 * Drives a cast fishing bait through its two phases, deciding each frame from the fishing
 * manager's state. While fishing, stick input pushes the eye's rigidbody across the water, and
 * both the eye and the hook are held on the "Water" navmesh area. Before fishing starts, once the
 * thrown bait lands, it either starts fishing or removes itself when it has not landed on water. A
 * line renderer is redrawn from the eye to the hook every frame in both phases.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    public class FishBait : MonoBehaviour
    {
        /// <summary>
        /// Scales the input force added to EyeBody each frame while fishing.
        /// </summary>
        public float MoveSpeed = 1f;
        /// <summary>
        /// Upper bound on EyeBody's speed, applied after the input force is added.
        /// </summary>
        public float MaxSpeed = 1f;

        public Rigidbody EyeBody;

        public GameObject GraphicsObj;
        public GameObject UnderwaterEyeObj;
        public GameObject UnderwaterHookObj;

        public LineRenderer LineRenderer;

        private Throwable throwable;

        private void Awake()
        {
            // Read later to tell whether the bait is still flying after being thrown.
            throwable = GetComponent<Throwable>();
        }

        private void Update()
        {
            Rewired.Player input = Player.Instance.PlayerInput.rwPlayer;

            LineRenderer.SetPosition(0, UnderwaterEyeObj.transform.position);
            LineRenderer.SetPosition(1, UnderwaterHookObj.transform.position);

            if (FishingManager.Instance.IsFishing)
            {
                // Axis 0 drives x and axis 1 drives z; y stays 0, so the eye only moves across the
                // water plane.
                Vector3 eyeBodyMovement = new Vector3(input.GetAxis(0), 0f, input.GetAxis(1));

                if (eyeBodyMovement.magnitude > 0)
                {
                    // Inputs longer than 1 are normalized so diagonals push no harder; for
                    // example, (1, 0, 1) has length about 1.414 and becomes length 1, while a half
                    // tilt of (0.5, 0, 0) keeps its length.
                    if (eyeBodyMovement.magnitude > 1.0f)
                    {
                        eyeBodyMovement.Normalize();
                    }

                    EyeBody.AddForce(eyeBodyMovement * MoveSpeed);
                }

                if (EyeBody.velocity.magnitude > MaxSpeed)
                {
                    // Keeps the direction but rescales the speed; with MaxSpeed 1, a velocity of
                    // length 3 becomes length 1.
                    EyeBody.velocity = EyeBody.velocity.normalized * MaxSpeed;
                }
                
                // SamplePosition takes a bitmask of areas, so the area index n is turned into a
                // mask with only bit n set.
                int waterArea = 1 << NavMesh.GetAreaFromName("Water");

                // The 0.01 radius counts the eye as on water only when a water navmesh point lies
                // almost exactly under it.
                if (!NavMesh.SamplePosition(UnderwaterEyeObj.transform.position, out NavMeshHit hit, 0.01f, waterArea))
                {
                    // Off the water, the eye is stopped first, and then pulled back if a water
                    // point lies within 1 unit.
                    EyeBody.velocity = Vector3.zero;

                    if (NavMesh.SamplePosition(UnderwaterEyeObj.transform.position, out NavMeshHit closeHit, 1f, waterArea))
                    {
                        // This should only occur when our velocity actually put our eye onto a slightly untagged nav mesh
                        UnderwaterEyeObj.transform.position = new Vector3(closeHit.position.x, UnderwaterEyeObj.transform.position.y, closeHit.position.z);
                    }
                }
                
                // The hook is snapped every frame to the nearest water point within 1 unit; only x
                // and z change, so its depth is kept.
                if (NavMesh.SamplePosition(UnderwaterHookObj.transform.position, out NavMeshHit newHit, 1f, waterArea))
                {
                    UnderwaterHookObj.transform.position = new Vector3(newHit.position.x, UnderwaterHookObj.transform.position.y, newHit.position.z);
                }
            }
            else if (!throwable.IsInAir)
            {
                // Same water mask as above, used here to check where the landed bait came to rest.
                int waterArea = 1 << NavMesh.GetAreaFromName("Water");

                if (!NavMesh.SamplePosition(UnderwaterEyeObj.transform.position, out NavMeshHit hit, 0.01f, waterArea))
                {
                    // A bait that landed off the water clears the cast flag and destroys itself;
                    // the return stops the rest of Update from using the destroyed object.
                    FishingManager.Instance.LineIsCast = false;

                    Destroy(gameObject);

                    return;
                }

                // This runs on every frame the bait is on the ground over water and the manager is
                // not yet fishing.
                FishingManager.Instance.StartFishing(this);
            }
        }
    }
}
