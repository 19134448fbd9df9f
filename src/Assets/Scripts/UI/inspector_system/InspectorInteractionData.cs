using UnityEngine;

namespace Wytchwood
{
    // What the player chose in the inspector: use the selected item on the target (Player walks there, then acts).
    public struct InspectorInteractionData
    {
        public GameObject target;
        public string item;
        public InspectorInteractionType type;
    }

    public enum InspectorInteractionType
    {
        CAST,
        THROW
    }
}
