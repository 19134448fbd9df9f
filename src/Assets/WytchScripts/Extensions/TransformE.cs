/*
 * Physics and NavMesh helpers for transforms: nearest-component searches within a sphere, copying
 * public fields into a new component, and snapping a transform onto the navigation mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    public static class TransformE
    {
        /// <summary>
        /// Measures distance to each collider's transform position, not to the overlap point.
        /// Returns default(T) when no collider in range carries T.
        /// </summary>
        public static T FindClosest<T>(this Transform t, float maxDistance)
        {
            Collider[] inRange = Physics.OverlapSphere(t.position, maxDistance);
            float closestDistance = float.MaxValue;
            T closestComponent = default(T);

            foreach (Collider col in inRange)
            {
                T component = col.GetComponent<T>();
                if (component != null)
                {
                    float distance = Vector3.Distance(t.position, col.transform.position);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestComponent = component;
                    }
                }
            }

            return closestComponent;
        }

        public static List<T> FindClosestList<T>(this Transform t, float maxDistance)
        {
            Collider[] inRange = Physics.OverlapSphere(t.position, maxDistance);
            List<Collider> foundColliders = new List<Collider>();
            List<T> foundTypes = new List<T>();
            foreach (Collider col in inRange)
            {
                foundColliders.Add(col);
            }

            // Sorting before filtering returns the components nearest first. An object with
            // several colliders can appear once per collider.
            foundColliders.Sort((a, b) => Vector3.Distance(t.position, a.transform.position).CompareTo(Vector3.Distance(t.position, b.transform.position)));

            foreach (Collider col in foundColliders)
            {
                if (col.GetComponent<T>() != null)
                {
                    foundTypes.Add(col.GetComponent<T>());
                }
            }

            return foundTypes;
        }


        /// <summary>
        /// Copies only public fields, found by reflection, into a newly added component of the same
        /// runtime type. Properties are not copied.
        /// </summary>
        public static T CopyComponent<T>(T original, GameObject destination) where T : Component //used for changing post stacks
        {
            Type type = original.GetType();
            Component copy = destination.AddComponent(type);
            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }

        //move an object from their current location to the nearest point on the nav mesh
        public static NavMeshHit RestrictToNavMesh(this Transform t, int navMeshAreas = -1 )
        {
            NavMeshHit hit = new NavMeshHit();
            bool found = false;
            hit.hit = false;

            Vector3 pos = t.position;
            pos.y = 0;
            Vector3 newPos = pos;

            if(navMeshAreas != -1)
            {
                // Here navMeshAreas is an area index, not a mask, so area 3 becomes mask 8. -1
                // keeps all areas.
                navMeshAreas = 1 << navMeshAreas;
            }

            for (int x = 1; x < 6; x++)
            {
                if (NavMesh.SamplePosition(pos, out hit, 10 * (x + 1), navMeshAreas))
                {
                    newPos = hit.position;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Debug.LogError("Could not restrict item to nav mesh: " + t.name, t);
            }
            // This runs even when nothing was found, in which case the transform keeps its x and z
            // and gets y = 0.
            t.position = newPos;

            return hit;
        }

        /// <summary>
        /// Unlike RestrictToNavMesh, it samples once within 5 units of the unflattened position and
        /// passes navMeshAreas straight through as a mask. Check hit.hit for a result.
        /// </summary>
        public static NavMeshHit GetHitInfo(this Transform t, int navMeshAreas = - 1)
        {
            NavMeshHit hit = new NavMeshHit();
            hit.hit = false;
            NavMesh.SamplePosition(t.position, out hit, 5, navMeshAreas);
            return hit;
        }
    }

}
