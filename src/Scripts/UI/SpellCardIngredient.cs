/*
 * Attaches an Entity reference to a spell card ingredient's GameObject.
 */
using UnityEngine;

namespace Wytchwood
{
    public class SpellCardIngredient : MonoBehaviour
    {
        public Entity Entity;
    }
}
