global using InspectorInteractionType = Wytchwood.InspectorInteractionData.InteractionType;
using UnityEngine;

namespace Wytchwood
{
    // What the player chose in the inspector: use the selected item on the target (Player walks there, then acts).
    public struct InspectorInteractionData
    {
        public enum InteractionType
        {
            CAST,
            THROW
        }

        public GameObject target;
        public string item;
        public InteractionType type;
    }
}
