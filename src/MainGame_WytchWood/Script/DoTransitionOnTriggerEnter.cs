/*
 * Sends the player to another scene and entrance when the player enters this trigger. Entries in
 * the first second after Awake are ignored. ChangingScenes stops a second transition once one has
 * started. A parent TransitionExit, if there is one, has its interaction disabled and its running
 * timer cancelled, so its interact-based exit cannot also fire. Input is blocked before the scene
 * change is requested.
 */
using UnityEngine;

namespace Wytchwood
{
	public class DoTransitionOnTriggerEnter : MonoBehaviour
	{
		public string SceneName;
		public string EntranceName;
		public InteractTimer interactTimerResource;
		InteractTimer timerInstance;
		float confirmTimerValue;
		float lastInputTime;
		float prevTimerValue;
		bool ChangingScenes;

		TransitionExit exitRef;
		float startTime;
		
		private void Awake()
		{
			exitRef = GetComponentInParent<TransitionExit>();
			startTime = Time.time;
		}
		
		void OnTriggerEnter(Collider other)
		{
			if (ChangingScenes)
			{
				return;
			}
			
			// to try to stop accidental re-entry when entering a scene
			if (startTime > Time.time-1f)
			{
				return;
			}
			
			if (other.gameObject == Player.Instance.gameObject)
			{
				if (exitRef != null) 
				{
					exitRef.DisableInteraction = true;
					if (exitRef.timerInstance != null)
					{
						exitRef.timerInstance.OnTimerCancel();
					}
					exitRef.usedTriggerEnter = true;
				}
				
				var transitionSound = GetComponent<TransitionSound>();
				if (transitionSound != null)
				{
					transitionSound.PlayTransitionSound();
				}
				
				Engine.Instance.Event_BlockInput.Run();
				Engine.Instance.Event_ChangeScenes.Run(SceneName, EntranceName, true);
				ChangingScenes = true;
			}
		}
	}
}
