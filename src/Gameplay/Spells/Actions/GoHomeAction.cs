/*
 * Sends the player home through a configured event, unless the active scene is in the blocked
 * list. In that case it shows that scene's bark over the player and refuses the cast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class GoHomeAction : SpellAction
    {
        [Serializable]
        public class BlockedScene
        {
            public string sceneName;
            public BarkEntry bark;
        }

        public WytchEvent goHomeEvent;
        public List<BlockedScene> blockedScenes;
        public float delay;

        
        public override bool Execute(GameObject effector = null)
        {
            if (!base.Execute(effector)) return false;

           // The first entry whose sceneName equals the active scene's name decides the bark. An
           // empty list blocks nothing.
           foreach(BlockedScene scene in blockedScenes)
            {
                if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene.sceneName)
                {
                    UIGame.Instance.Event_AddBark.Run(scene.bark, Player.Instance.gameObject, true);
                    return false;
                }
            }

            goHomeEvent.DoEvent(false, false, delay);

           
            return true;
        }
    }
}
