/*
 * Each frame, copies the rigidbody's normalized velocity into the character's facing direction.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
	public class SetFacingFromPhysics : MonoBehaviour
	{
		public Character Character;
		public Rigidbody Body;

		void Start()
		{
			this.Character = this.Character != null ? this.Character : this.GetComponent<Character>();
			this.Body = this.Body != null ? this.Body : this.GetComponent<Rigidbody>();
		}

		void Update()
		{
			// A stationary body normalizes to a zero facing vector.
			this.Character.CurrentFacingDir = this.Body.velocity.normalized;
		}
	}
}
