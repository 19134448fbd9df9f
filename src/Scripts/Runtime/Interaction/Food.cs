/*
 * Holds a particle name for eating and gives the required Entity, fetched on each access.
 */
using UnityEngine;
using Wytchwood.Extensions;

namespace Wytchwood
{
    [RequireComponent(typeof(Entity))]
    public class Food : MonoBehaviour
    {
        private Entity entity;
        public string onEatenParticles;

        public Entity Entity => GetComponent<Entity>();
    }
}
