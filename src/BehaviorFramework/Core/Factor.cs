namespace BehaviorFramework
{
    /// <summary>A score in [0, 1] for its behaviour; a factor joins the behaviour it is constructed for.</summary>
    public abstract class Factor
    {
        protected Behavior behavior;
        public readonly string Name;

        protected Factor(Behavior behavior, string name)
        {
            this.behavior = behavior;
            Name = name;
            behavior?.factors.Add(this);
        }

        /// <summary>Called once, when the behaviour's tasks are set up.</summary>
        public virtual void Setup()
        {
        }

        protected abstract float Calculate();

        internal float Score()
        {
            return Calculate();
        }
    }
}
