using UnityEngine;

namespace Wytchwood
{
    public class MonoBehaviourEventsE: MonoBehaviour
    {
        protected virtual void OnEnable()
        {
            //for most things these are required, a lot of stuff is destroyed when switching levels
        }
    }
}
