/*
 * Moves an item along a scripted throw arc and settles it on the ground. A throw places the
 * object, makes sure it has a Rigidbody, turns gravity off and applies an impulse. Each frame,
 * Update then pushes it down with a configured downforce, clamps it at GroundYDist, and marks it
 * landed once it is slow and on the ground. On landing it can snap to the NavMesh, removes a
 * Rigidbody it added itself, raises the item-dropped event, and starts fishing when bait lands on
 * Water.
 */
using UnityEngine;
using UnityEngine.AI;
using MBEvents;

namespace Wytchwood
{
    public class Throwable : Useable
    {
        private bool thrown;
        private bool landed;
        private Rigidbody body;
        /// <summary>
        /// Records whether a Rigidbody existed before any throw, so landing destroys only a body
        /// that Throw added.
        /// </summary>
        private bool hadBodyAtStart;
        /// <summary>
        /// Set by Explode or Pop before calling Throw so that Update scales the downforce; both
        /// flags are cleared on landing.
        /// </summary>
        private bool isExploder;
        private bool isPopping;
        private NavMeshHit hitInfo;
        public bool RestrictToNavMesh = true;
        public float GroundYDist = 0.01f;
        public float VelocityCutoff = 0.05f;
        [Tooltip("Any value other than zero will override the default throw speed.")]
        public float OverrideThrowSpeed;
        /// <summary>
        /// When set, landing restricts the object to this named NavMesh area instead of the
        /// default.
        /// </summary>
        public string NavMeshArea;

        public bool IsInAir => thrown && !landed;
        public NavMeshHit HitInfo => hitInfo;

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
            hadBodyAtStart = (body != null);

            // Supplies a default label for the use prompt when none was set.
            if (string.IsNullOrEmpty(useDisplayText))
            {
                useDisplayText = "Throw";
            }
        }

        public override void Use()
        {
            // Using the item only asks the player character to start a throw and does not call
            // Throw directly.
            PlayerCharacter.Instance.StartThrow(null);
        }

        public void Explode(Vector2 direction, Vector3 startPosition, float throwSpeed = 100, GameObject prefab = null)
        {
            isExploder = true;

            // The horizontal direction is scaled by ExplodeForce and the vertical component is a
            // fixed ExplodeHeight. The start point is raised 0.5 units and the speed is multiplied
            // by 1.5, so 100 becomes 150.
            Throw(
                new Vector3(direction.x * MonoBehaviourSingleton<Engine>.Instance.LootSettings.ExplodeForce, MonoBehaviourSingleton<Engine>.Instance.LootSettings.ExplodeHeight, direction.y * MonoBehaviourSingleton<Engine>.Instance.LootSettings.ExplodeForce),
                startPosition + new Vector3(0, 0.5f, 0),
                throwSpeed * 1.5f,
                prefab
            );
        }

        public void Pop(Vector2 direction, Vector3 startPosition, float throwSpeed = 100, GameObject prefab = null)
        {
            isPopping = true;

            // Works like Explode but uses pop force, pop height and the unchanged speed.
            Throw(
                new Vector3(direction.x * MonoBehaviourSingleton<Engine>.Instance.LootSettings.PopForce, MonoBehaviourSingleton<Engine>.Instance.LootSettings.PopHeight, direction.y * MonoBehaviourSingleton<Engine>.Instance.LootSettings.PopForce),
                startPosition + new Vector3(0, 0.5f, 0),
                throwSpeed,
                prefab
            );
        }

        public void Throw(Vector2 direction, Vector3 startPosition, float throwSpeed = 100, GameObject prefab = null)
        {
            // Maps the 2D direction onto the XZ plane with no vertical component.
            Throw(new Vector3(direction.x, 0, direction.y), startPosition, throwSpeed, prefab);
        }

        public void Throw(Vector3 direction, Vector3 startPosition, float throwSpeed = 100, GameObject prefab = null)
        {
            // Zero means no override: with OverrideThrowSpeed 0 and throwSpeed 100 the speed is
            // 100, while an override of 40 gives 40 whatever the argument.
            float throwValue = OverrideThrowSpeed == 0 ? throwSpeed : OverrideThrowSpeed;

            // Fetched again because landing may have destroyed and nulled a body that an earlier
            // throw added.
            body = GetComponent<Rigidbody>();

            if (body == null)
            {
                body = gameObject.AddComponent<Rigidbody>();
            }

            SpellAction spellAction = GetComponent<SpellAction>();
            if(spellAction != null)
            {
                // Clears the spell action's Dropped flag whenever the object is thrown.
                spellAction.Dropped = false;
            }    

            // Gravity is off because Update applies its own downward impulse each frame.
            body.useGravity = false;
            body.drag = MonoBehaviourSingleton<Engine>.Instance.CharacterAISettings.StandardThrowDrag;
            gameObject.transform.position = startPosition;
            body.AddForce(direction * throwValue, ForceMode.Impulse);
            thrown = true;
            landed = false;

            // IsInAir is passed as a callback so the recurring trail effect can check the throw
            // state.
            MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateReoccurringEffect(gameObject, "trail_throw", () => { return IsInAir; }, null);
        }

        private void Update()
        {
            if (thrown && !landed)
            {
                // While above ground, an impulse is applied each frame, and explode and pop throws
                // scale it by their gravity multipliers.
                if (transform.position.y > GroundYDist)
                {
                    float downForce;
                    if (isExploder)
                    {
                        downForce = (MonoBehaviourSingleton<Engine>.Instance.CharacterAISettings.DownforceOnThrow * MonoBehaviourSingleton<Engine>.Instance.LootSettings.ExplodeGravityMultiplier);
                    }
                    else if (isPopping)
                    {
                        downForce = (MonoBehaviourSingleton<Engine>.Instance.CharacterAISettings.DownforceOnThrow * MonoBehaviourSingleton<Engine>.Instance.LootSettings.PopGravityMultiplier);
                    }
                    else
                    {
                        downForce = MonoBehaviourSingleton<Engine>.Instance.CharacterAISettings.DownforceOnThrow;
                    }

                    body.AddForce(new Vector3(0, downForce, 0), ForceMode.Impulse);
                }
                // At or below ground level the object is clamped to GroundYDist and its vertical
                // velocity is zeroed, so it slides instead of sinking.
                if (transform.position.y <= GroundYDist)
                {
                    transform.position = new Vector3(transform.position.x, GroundYDist, transform.position.z);
                    body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
                }
                // Landing needs both low speed and ground contact; with the default cutoff 0.05, a
                // speed of 0.04 on the ground counts as landed.
                if (body.velocity.magnitude <= VelocityCutoff && transform.position.y <= GroundYDist)
                {
                    landed = true;
                }
            }
            if (thrown && landed)
            {
                // Ground hit info is fetched only if no hit has been stored yet.
                if (!hitInfo.hit)
                {
                    hitInfo = transform.GetHitInfo();
                }

                body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);

                // Snapping onto the NavMesh replaces hitInfo with the result for the restricted
                // position.
                if (RestrictToNavMesh)
                {
                    if (!string.IsNullOrEmpty(NavMeshArea))
                    {
                        hitInfo = transform.RestrictToNavMesh(NavMesh.GetAreaFromName(NavMeshArea));
                    }
                    else
                    {
                        hitInfo = transform.RestrictToNavMesh();
                    }
                }

                // Only a body added by Throw is removed, which returns the object to its state
                // before the throw.
                if (!hadBodyAtStart)
                {
                    Destroy(body);
                    body = null;
                }

                // Clearing thrown makes this landing block run just once per throw.
                thrown = false;

                InventoryItem item = GetComponent<InventoryItem>();

                if (item != null)
                {
                    MonoBehaviourSingleton<Engine>.Instance.Event_ItemDropped.Run(item);
                }

                FishBait bait = GetComponent<FishBait>();
                // Fishing starts only when bait lands on a NavMesh hit whose area mask has the
                // Water area's bit set; for example, Water area 3 tests bit value 8.
                if (hitInfo.hit && bait != null && (hitInfo.mask & (1 << NavMesh.GetAreaFromName("Water"))) != 0)
                {
                    FishingManager.Instance.StartFishing(bait);
                }

                // These are reset so that a later plain Throw uses the normal downforce.
                isExploder = false;
                isPopping = false;
            }
        }
    }
}
