/*
 * Named arrival point in a scene; it draws an editor icon half a unit above its position.
 */
using UnityEngine;

namespace Wytchwood
{
    public class TransitionEntrance : MonoBehaviour
    {
        public string EntranceName;

        private void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position + (Vector3.up * 0.5f), "transition_entrance");
        }
    }
}
