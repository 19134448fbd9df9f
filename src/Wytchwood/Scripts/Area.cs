/*
 * Marks trigger regions of a level and picks random walkable points inside them. An Area registers
 * itself with AreaManager in Start and unregisters when destroyed. Its trigger callbacks add and
 * remove objects through the manager and keep a list of the Characters among them. Both
 * GetRandomPoint overloads sample the NavMesh up to 30 times and return Vector3.zero when no
 * sample fits. InArea and AreaAwareItem only hold an Area reference.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    public enum RegenerationStyle
    {
        TIME,
        DAYS,
        LUNAR_CYCLE,
        ON_CALL
    }

    // A trigger volume registered by name with the AreaManager; objects inside it carry an InArea.
    public class Area : MonoBehaviour
    {
        public string AreaName;
        public List<string> Tags = new List<string>();
        public List<Character> charactersInArea = new List<Character>();
        /// <summary>
        /// Taken from this GameObject in Awake. When there is no collider, AreaBounds falls back to
        /// a one-unit box at the transform's position.
        /// </summary>
        protected Collider areaCollider;
        /// <summary>
        /// Every NavMesh area type is accepted unless a subclass changes this field.
        /// </summary>
        protected int areaMask = NavMesh.AllAreas;

        protected virtual void Awake()
        {
            areaCollider = GetComponent<Collider>();
        }

        protected virtual void Start()
        {
            // Unlike OnDestroy, this call does not check AreaManager.Instance for null first.
            AreaManager.Instance.RegisterArea(this);
        }

        /// <summary>
        /// True only while the manager exists and still lists this area. It keeps the trigger and
        /// destroy callbacks from doing anything before Start has registered the area, or once the
        /// manager no longer holds it.
        /// </summary>
        bool Registered => AreaManager.Instance != null && AreaManager.Instance.AreaList.Contains(this);

        protected virtual void OnDestroy()
        {
            if (Registered)
            {
                AreaManager.Instance.UnregisterArea(this);
            }
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            // The manager is queried by AreaName, so an object already recorded under that name is
            // skipped. This happens, for example, when a second collider on the same object
            // enters.
            if (!Registered || AreaManager.Instance.GetInArea(AreaName, other.gameObject) != null)
            {
                return;
            }
            // Only Character components go into the local list, but every entering object is still
            // reported to the manager.
            if (other.TryGetComponent(out Character character))
            {
                charactersInArea.Add(character);
            }
            AreaManager.Instance.AddToArea(AreaName, other.gameObject);
        }

        protected virtual void OnTriggerExit(Collider other)
        {
            // Objects the manager does not record as being in this area leave without any effect.
            if (!Registered || AreaManager.Instance.GetInArea(AreaName, other.gameObject) == null)
            {
                return;
            }
            if (other.TryGetComponent(out Character character))
            {
                charactersInArea.Remove(character);
            }
            AreaManager.Instance.RemoveFromArea(AreaName, other.gameObject);
        }

        Bounds AreaBounds => areaCollider != null ? areaCollider.bounds : new Bounds(transform.position, Vector3.one);

        // A random NavMesh point inside the area, within maxDist of sourcePoint when one is given; zero if none found.
        public virtual Vector3 GetRandomPoint(Vector3? sourcePoint = null, float maxDist = float.MaxValue)
        {
            Bounds bounds = AreaBounds;
            for (int i = 0; i < 30; i++)
            {
                // X and z are uniform within the bounds and height is the bounds' centre. The
                // NavMesh search radius is half the box height plus one, so ground anywhere in the
                // box's height range is reached. For example, bounds with y from 0 to 4 give a
                // centre of 2 and a radius of 3.
                Vector3 point = new Vector3(Random.Range(bounds.min.x, bounds.max.x), bounds.center.y, Random.Range(bounds.min.z, bounds.max.z));
                // With no sourcePoint the distance test is skipped, and with the default maxDist
                // every sample passes it.
                if (NavMesh.SamplePosition(point, out NavMeshHit hit, bounds.extents.y + 1f, areaMask)
                    && (!sourcePoint.HasValue || Vector3.Distance(hit.position, sourcePoint.Value) <= maxDist))
                {
                    return hit.position;
                }
            }
            // Callers can only detect failure as Vector3.zero, returned after 30 misses.
            return Vector3.zero;
        }

        // A random NavMesh point within range of origin that lies inside the area; zero if none found.
        public Vector3 GetRandomPoint(Transform origin, float range, float maxDist)
        {
            Bounds bounds = AreaBounds;
            for (int i = 0; i < 30; i++)
            {
                // Offsets lie within a circle of radius range in the XZ plane around origin. Here
                // maxDist is the NavMesh search radius, not a limit measured from a source point.
                Vector2 offset = Random.insideUnitCircle * range;
                Vector3 point = origin.position + new Vector3(offset.x, 0f, offset.y);
                // Only x and z are checked against the area bounds, so a hit at any height counts
                // as inside.
                if (NavMesh.SamplePosition(point, out NavMeshHit hit, maxDist, areaMask)
                    && hit.position.x >= bounds.min.x && hit.position.x <= bounds.max.x
                    && hit.position.z >= bounds.min.z && hit.position.z <= bounds.max.z)
                {
                    return hit.position;
                }
            }
            return Vector3.zero;
        }
    }

    public class InArea : MonoBehaviour
    {
        public Area Area;
    }

    public class AreaAwareItem : MonoBehaviour
    {
        protected Area area;

        public Area Area
        {
            get { return area; }
            set { area = value; }
        }
    }
}
