/*
 * Behaviour-tree action tasks that act on their Behavior: blackboard writes, the tree lock,
 * arbitrary actions, component adding, NavMesh searches and Rigidbody drag. Each Run stores its
 * result in the inherited state and returns it. Tasks with a Setup create their blackboard
 * variable there, so it exists (position variables as the zero vector) before the first Run. Only
 * the NavMesh lookups and the drag task can fail.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorFramework
{
    /// <summary>Stores the getter's value in a blackboard variable.</summary>
    public class SetVariableTask : ActionTask
    {
        private readonly string varName;
        private readonly Func<object> valueGetter;

        public SetVariableTask(Behavior behavior, string varName, Func<object> valueGetter) : base(behavior)
        {
            this.varName = varName;
            this.valueGetter = valueGetter;
        }

        public override void Setup()
        {
            // Registers the name with no value. CreateVariable keeps any existing value, so a
            // variable another task created first is not cleared.
            behavior.CreateVariable(varName);
        }

        public override TaskState Run()
        {
            // The getter runs on each Run, so the stored value is the one current at run time, not
            // at construction.
            behavior.SetVariable(varName, valueGetter());
            return state = TaskState.Success;
        }
    }

    /// <summary>Takes or frees the tree lock: while it is held the controller keeps this behaviour selected.</summary>
    public class SetTreeLockTask : ActionTask
    {
        private readonly bool locked;

        public SetTreeLockTask(Behavior behavior, bool locked) : base(behavior)
        {
            this.locked = locked;
        }

        public override TaskState Run()
        {
            // Only sets the flag; Behavior.OnDeselect clears it again.
            behavior.TreeLocked = locked;
            return state = TaskState.Success;
        }
    }

    public class GenericActionTask : ActionTask
    {
        private readonly Action action;

        public GenericActionTask(Behavior behavior, Action action) : base(behavior)
        {
            this.action = action;
        }

        public override TaskState Run()
        {
            // The task succeeds whenever the action returns.
            action();
            return state = TaskState.Success;
        }
    }

    public class AddComponentTask : ActionTask
    {
        private readonly Type componentType;

        public AddComponentTask(Behavior behavior, Type componentType) : base(behavior)
        {
            this.componentType = componentType;
        }

        public override TaskState Run()
        {
            // Calls AddComponent on every Run, with no check for an existing component of the
            // type.
            behavior.Owner.AddComponent(componentType);
            return state = TaskState.Success;
        }
    }

    internal static class NavAreas
    {
        /// <summary>An area index (NavMesh.GetAreaFromName) as an area mask; -1 means every area.</summary>
        public static int Mask(int area)
        {
            // Example: area 3 gives mask 8 (1 << 3). NavMesh.GetAreaFromName returns -1 for an
            // unknown name, which becomes all areas here.
            return area < 0 ? NavMesh.AllAreas : 1 << area;
        }
    }

    /// <summary>Finds the point `distance` along the direction variable from the owner on the NavMesh area; fails if there is none.</summary>
    public class FindPositionInDirectionTask : ActionTask
    {
        private readonly string dirVarName;
        private readonly string posVarName;
        private readonly int areaMask;
        private readonly float distance;

        public FindPositionInDirectionTask(Behavior behavior, string dirVarName, string posVarName, int navMeshArea, float distance) : base(behavior)
        {
            this.dirVarName = dirVarName;
            this.posVarName = posVarName;
            // The area index is turned into a mask once, at construction.
            areaMask = NavAreas.Mask(navMeshArea);
            this.distance = distance;
        }

        public override void Setup()
        {
            // Passing null makes the variable start as default(Vector3), the zero vector.
            behavior.CreateVariable<Vector3>(posVarName, null);
        }

        public override TaskState Run()
        {
            // The direction is normalized, so only distance sets the reach. A zero direction stays
            // zero, and the target is the owner's own position.
            Vector3 target = behavior.Owner.transform.position + behavior.GetVariable<Vector3>(dirVarName).normalized * distance;
            // Searches within 1 unit of the target. If the mesh is farther away, the task fails
            // and the position variable keeps its last value.
            if (!NavMesh.SamplePosition(target, out NavMeshHit hit, 1f, areaMask))
            {
                return state = TaskState.Failure;
            }
            behavior.SetVariable(posVarName, hit.position);
            return state = TaskState.Success;
        }
    }

    /// <summary>Finds a random point on the area of the NavMesh built by the NavMeshSurface on the GameObject named navMeshName.</summary>
    public class FindPositionInNavMeshTask : ActionTask
    {
        private readonly string navMeshName;
        private readonly string posVarName;
        private readonly int areaMask;

        public FindPositionInNavMeshTask(Behavior behavior, string navMeshName, string posVarName, int navMeshArea) : base(behavior)
        {
            this.navMeshName = navMeshName;
            this.posVarName = posVarName;
            areaMask = NavAreas.Mask(navMeshArea);
        }

        public override void Setup()
        {
            behavior.CreateVariable<Vector3>(posVarName, null);
        }

        public override TaskState Run()
        {
            // The surface object is looked up by name with GameObject.Find on every Run.
            GameObject surfaceObject = GameObject.Find(navMeshName);
            NavMeshSurface surface = surfaceObject != null ? surfaceObject.GetComponent<NavMeshSurface>() : null;
            if (surface == null || surface.navMeshData == null)
            {
                return state = TaskState.Failure;
            }
            // Points are drawn within the source bounds on x and z, at the surface object's
            // height.
            Bounds bounds = surface.navMeshData.sourceBounds;
            // Makes up to 30 random tries. Each is accepted only if a point of the masked area
            // lies within 0.5 units; after 30 misses the task fails.
            for (int i = 0; i < 30; i++)
            {
                Vector3 point = new Vector3(UnityEngine.Random.Range(bounds.min.x, bounds.max.x), surface.transform.position.y, UnityEngine.Random.Range(bounds.min.z, bounds.max.z));
                if (NavMesh.SamplePosition(point, out NavMeshHit hit, 0.5f, areaMask))
                {
                    behavior.SetVariable(posVarName, hit.position);
                    return state = TaskState.Success;
                }
            }
            return state = TaskState.Failure;
        }
    }

    /// <summary>Keeps the owner on the named NavMesh area: when it is farther than maxDistance from it, it is moved back to the nearest point of it.</summary>
    public class RestrictToNavMeshTask : ActionTask
    {
        /// <summary>
        /// A wide radius, used only for the second search that finds where to move the owner back
        /// to.
        /// </summary>
        private const float SearchRadius = 50f;
        private readonly string areaName;
        private readonly float maxDistance;

        public RestrictToNavMeshTask(Behavior behavior, string areaName, float maxDistance) : base(behavior)
        {
            this.areaName = areaName;
            this.maxDistance = maxDistance;
        }

        public override TaskState Run()
        {
            // The area is looked up by name on each Run; an unknown name gives -1, which means any
            // area.
            int areaMask = NavAreas.Mask(NavMesh.GetAreaFromName(areaName));
            Transform owner = behavior.Owner.transform;
            Vector3 position = owner.position;
            // The second, wider search runs only when no area point is within maxDistance. Example
            // with maxDistance 2: an owner 5 units off is moved back; one 60 units off fails both
            // searches and stays put.
            if (!NavMesh.SamplePosition(position, out NavMeshHit _, maxDistance, areaMask)
                && NavMesh.SamplePosition(position, out NavMeshHit nearest, SearchRadius, areaMask))
            {
                // Only x and z change, so the owner keeps its height. The task succeeds whether or
                // not it moved.
                owner.position = new Vector3(nearest.position.x, position.y, nearest.position.z);
            }
            return state = TaskState.Success;
        }
    }

    /// <summary>Sets the owner's Rigidbody drag from a float variable.</summary>
    public class SetBodyDragTask : ActionTask
    {
        private readonly string dragVarName;

        public SetBodyDragTask(Behavior behavior, string dragVarName) : base(behavior)
        {
            this.dragVarName = dragVarName;
        }

        public override TaskState Run()
        {
            Rigidbody body = behavior.Owner.GetComponent<Rigidbody>();
            if (body == null)
            {
                // Without a Rigidbody the task fails and nothing changes.
                return state = TaskState.Failure;
            }
            // A missing variable reads as 0 drag. Through GetVariable's conversion, an int stored
            // in the variable is also accepted.
            body.drag = behavior.GetVariable<float>(dragVarName);
            return state = TaskState.Success;
        }
    }
}
