using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    public class NavMeshAgentRotationFix : MonoBehaviour
    {
        /// <summary>
        /// This exists due to a repeated issue where navmesh agents would rotate on the Z axis 
        /// probably due to some incorrectly set parameter in the animator that I didn't want to deal with
        /// </summary>
        void Update()
        {
            transform.rotation = Quaternion.Euler(0, 0f, 0);
        }
    }
}
