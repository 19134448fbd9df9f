using System;
using System.Collections.Generic;

namespace BehaviorFramework
{
    public enum TaskState
    {
        Success,
        Failure,
        Running
    }

    /// <summary>
    /// A node of a behaviour's tree. Each entry (the first tick after the task was reset or had finished) resets the
    /// task and its subtree, sets the state to Running and calls OnStart; then Run is called on that tick and every
    /// following one until it returns Success or Failure.
    /// </summary>
    public abstract class Task
    {
        protected Behavior behavior;
        protected TaskState state;
        internal readonly List<Task> children = new List<Task>();
        private bool started;

        protected Task(Behavior behavior)
        {
            this.behavior = behavior;
        }

        /// <summary>Called once, after the behaviour's tree is built.</summary>
        public virtual void Setup()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskState Run()
        {
            return state;
        }

        public virtual void OnReset()
        {
            state = TaskState.Running;
        }

        internal void SetupTree()
        {
            Setup();
            foreach (Task child in children)
            {
                child.SetupTree();
            }
        }

        internal void Reset()
        {
            started = false;
            foreach (Task child in children)
            {
                child.Reset();
            }
            OnReset();
        }

        internal TaskState Tick()
        {
            if (!started)
            {
                Reset();
                started = true;
                state = TaskState.Running;
                OnStart();
            }
            TaskState result = Run();
            if (result != TaskState.Running)
            {
                started = false;
            }
            return result;
        }
    }

    /// <summary>A leaf task.</summary>
    public class ActionTask : Task
    {
        public ActionTask(Behavior behavior) : base(behavior)
        {
        }
    }

    /// <summary>
    /// Runs its children in order, moving on to the next child in the same tick when one succeeds; fails on the first
    /// failure (which also frees the behaviour's tree lock), succeeds when all succeeded.
    /// repeatWhilePassing: a pass that succeeds starts over on the next tick instead of succeeding.
    /// randomized: the children's order is shuffled on each pass.
    /// parallel: every child is ticked on every tick (a Running child continues, the others start again when
    /// repeating); the pass succeeds once every child has succeeded.
    /// </summary>
    public class SequenceTask : Task
    {
        private readonly bool repeatWhilePassing;
        private readonly bool randomized;
        private readonly bool parallel;
        private readonly List<Task> order = new List<Task>();
        private readonly HashSet<Task> passed = new HashSet<Task>();
        private int index;

        public SequenceTask(Behavior behavior, bool isTree, bool repeatWhilePassing = false, bool randomized = false, bool parallel = false) : base(behavior)
        {
            this.repeatWhilePassing = repeatWhilePassing;
            this.randomized = randomized;
            this.parallel = parallel;
        }

        public SequenceTask AddChild(Task task)
        {
            children.Add(task);
            return this;
        }

        public SequenceTask AddChildren(params Task[] tasks)
        {
            children.AddRange(tasks);
            return this;
        }

        public override void OnStart()
        {
            index = 0;
            passed.Clear();
            order.Clear();
            order.AddRange(children);
            if (randomized)
            {
                for (int i = order.Count - 1; i > 0; i--)
                {
                    int j = UnityEngine.Random.Range(0, i + 1);
                    (order[i], order[j]) = (order[j], order[i]);
                }
            }
        }

        public override TaskState Run()
        {
            state = parallel ? RunParallel() : RunInOrder();
            if (state == TaskState.Failure)
            {
                behavior.TreeLocked = false;
            }
            else if (state == TaskState.Success && repeatWhilePassing)
            {
                OnStart();
                state = TaskState.Running;
            }
            return state;
        }

        private TaskState RunInOrder()
        {
            for (; index < order.Count; index++)
            {
                TaskState result = order[index].Tick();
                if (result != TaskState.Success)
                {
                    return result;
                }
            }
            return TaskState.Success;
        }

        private TaskState RunParallel()
        {
            bool running = false;
            foreach (Task child in order)
            {
                if (passed.Contains(child) && !repeatWhilePassing)
                {
                    continue;
                }
                TaskState result = child.Tick();
                if (result == TaskState.Failure)
                {
                    return result;
                }
                if (result == TaskState.Running)
                {
                    running = true;
                }
                else
                {
                    passed.Add(child);
                }
            }
            return running ? TaskState.Running : TaskState.Success;
        }
    }

    /// <summary>The top of a behaviour's tree: a sequence that the controller starts again once it has finished.</summary>
    public class RootTask : SequenceTask
    {
        public RootTask(Behavior behavior) : base(behavior, true)
        {
        }
    }

    /// <summary>
    /// Runs trueTask or falseTask by a condition: a Func checked on entry (and again each tick: when it changes, the
    /// running branch is reset and the other one runs), or a condition task run to its end first (Success = true).
    /// A missing branch succeeds.
    /// </summary>
    public class ConditionalTask : Task
    {
        protected bool conditionResult;
        private readonly Func<bool> condition;
        private readonly Task conditionTask;
        private readonly Task trueTask;
        private readonly Task falseTask;
        private bool conditionTaskDone;

        public ConditionalTask(Behavior behavior, Func<bool> condition, Task trueTask = null, Task falseTask = null) : base(behavior)
        {
            this.condition = condition;
            this.trueTask = trueTask;
            this.falseTask = falseTask;
            AddBranches();
        }

        // The trailing optional parameter keeps `base(behavior, null, trueTask, falseTask)` bound to the Func overload.
        public ConditionalTask(Behavior behavior, Task conditionTask, Task trueTask, Task falseTask, bool _ = true) : base(behavior)
        {
            this.conditionTask = conditionTask;
            this.trueTask = trueTask;
            this.falseTask = falseTask;
            AddBranches();
        }

        private void AddBranches()
        {
            foreach (Task task in new[] { conditionTask, trueTask, falseTask })
            {
                if (task != null)
                {
                    children.Add(task);
                }
            }
        }

        public override void OnStart()
        {
            if (condition != null)
            {
                conditionResult = condition();
            }
        }

        public override TaskState Run()
        {
            if (conditionTask != null && !conditionTaskDone)
            {
                TaskState result = conditionTask.Tick();
                if (result == TaskState.Running)
                {
                    return state = TaskState.Running;
                }
                conditionTaskDone = true;
                conditionResult = result == TaskState.Success;
            }
            else if (condition != null && condition() != conditionResult)
            {
                (conditionResult ? trueTask : falseTask)?.Reset();
                conditionResult = !conditionResult;
            }
            Task branch = conditionResult ? trueTask : falseTask;
            state = branch == null ? TaskState.Success : branch.Tick();
            return state;
        }

        public override void OnReset()
        {
            base.OnReset();
            conditionResult = false;
            conditionTaskDone = false;
        }
    }

    /// <summary>Runs its task Count times in a row (Count read from the getter on entry, if one is given); fails when the task fails.</summary>
    public class RepeaterTask : Task
    {
        public int Count;
        private readonly Func<int> countGetter;
        private readonly Task task;
        private int done;

        public RepeaterTask(Behavior behavior, int count, Task task) : base(behavior)
        {
            Count = count;
            this.task = task;
            children.Add(task);
        }

        public RepeaterTask(Behavior behavior, Func<int> countGetter, Task task) : base(behavior)
        {
            this.countGetter = countGetter;
            this.task = task;
            children.Add(task);
        }

        public override void OnStart()
        {
            if (countGetter != null)
            {
                Count = countGetter();
            }
            done = 0;
        }

        public override TaskState Run()
        {
            for (; done < Count; done++)
            {
                TaskState result = task.Tick();
                if (result != TaskState.Success)
                {
                    return state = result;
                }
            }
            return state = TaskState.Success;
        }
    }
}
