/*
 * Each frame passes the NavMeshAgent's velocity to the Spine animation controller to set facing.
 * Start fetches either reference from this object only if it was left unassigned.
 */
using UnityEngine;
using UnityEngine.AI;
using Wytchwood;

namespace Wytchwood
{
	public class SimpleAgentOrientation : MonoBehaviour
	{
		public NavMeshAgent Agent;
		public SpineAnimationController AnimationController;

		void Start()
		{
			Agent = Agent != null ? Agent : GetComponent<NavMeshAgent>();
			AnimationController = AnimationController != null ? AnimationController : GetComponent<SpineAnimationController>();

		}

		void Update()
		{
			AnimationController.SetOrientation(Agent.velocity);
		}
	}
}
