/*
 * Spawns a named particle effect on the owner through the particle effect manager singleton each
 * time it runs.
 */
using BehaviorFramework;
using MBEvents;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class ParticleEffectTask : ActionTask
    {
        private string particleEffectName;
        public ParticleEffectTask(Behavior behavior, string particleEffectName) : base(behavior)
        {
            this.particleEffectName = particleEffectName;
        }
        
        public override TaskState Run()
        {
            base.Run();

            // A null or empty name spawns nothing and reports Failure; any other name reports
            // Success whatever the manager does with it.
            if (!string.IsNullOrEmpty(particleEffectName))
            {
                MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(behavior.Owner, particleEffectName);
                state = TaskState.Success;
            }
            else
            {
                state = TaskState.Failure;
            }

            return state;
        }
        
        public override string ToString()
        {
            return "ParticleEffect"; 
        }
    }
}
