/*
 * Adds or removes one keyword on a given entity in a single tick and always reports Success.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SetKeywordTask : ActionTask
    {
        public Entity Entity;
        public KeyWord Keyword;
        public bool Value;
        
        public SetKeywordTask(Behavior behavior, Entity ent, KeyWord keyword, bool value) : base(behavior)
        {
            this.Entity = ent;
            this.Keyword = keyword;
            this.Value = value;
        }
        
        public override TaskState Run()
        {
            base.Run();
            
            // True sets the keyword and false removes it; Keywords is passed by ref so the helpers
            // update the field held by Entity.
            if (Value)
                KeywordFunctions.SetKeyword(ref Entity.Keywords, Keyword);
            else
                KeywordFunctions.RemoveKeyword(ref Entity.Keywords, Keyword);
            
            state = TaskState.Success;
            
            return state;
        }
        
        public override string ToString()
        {
            return "SetKeyword"; 
        }
    }
}
