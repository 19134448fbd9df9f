/*
 * Pig character that reacts to "eat" and "poop" Spine events with sounds and behaviour. Pooping
 * spawns the item named by PoopItem and throws it from the tail bone. Orientation uses only the
 * "body" bone.
 */
using UnityEngine;
using Spine;
using Newtonsoft.Json;
using System;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public class Pig : Character
    {
        public AudioClip sfx_harvest_plant;
        public string PoopItem;
        protected override void SetupAnimations()
        {
            base.SetupAnimations();
            AnimationController.AddNoMixingAnimation("attack");
            AnimationController.AddNoMixingAnimation("flinch");
            AnimationController.SetFootstepBone(0,0,"footstep_left");
			AnimationController.SetFootstepBone(1,0,"footstep_right");
        }

        protected override void SetOrientationBones()
        {
            AnimationController.AddOrientationBone("body");
        }

        protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            if(e.Data.Name == "eat") {
                WytchAudio.PostEvent("Play_Pig_Eat", gameObject);
                OnEat();
                spineEventHandled = true;
            }
            else if(e.Data.Name == "poop") {
                OnPoop();
                WytchAudio.PostEvent("Play_sfx_poop", gameObject);
                spineEventHandled = true;
            }
            base.HandleSpineEvent(entry, e);
        }

        public override void OnPoop()
        {
            // PoopItem must be a key in Engine.Items, and that prefab must carry a Throwable
            // component.
            var poop = Instantiate(Engine.Items[PoopItem]).GetComponent<Throwable>();

            Vector3 dropPos = AnimationController.GetBonePosition("tail");
            Vector3 dir = AnimationController.GetBoneDirection("tail");
            // Throw power is a random loot explode speed, doubled. For example, with a minimum of
            // 2 and a maximum of 4 it falls between 4 and 8.
            float explodePower = Random.Range(Engine.Instance.LootSettings.MinItemExplodeSpeed, Engine.Instance.LootSettings.MaxItemExplodeSpeed) * 2;
            // The drop point sits half a unit left of the tail. The direction gets up to ±0.3 of
            // random tilt on x and y and is then normalized, so throws spread a little.
            dropPos.x += -0.5f;
            dir.x += Random.Range(-0.3f, 0.3f);
            dir.y += Random.Range(-0.3f, 0.3f);
            dir = dir.normalized;
            poop.Throw(dir, dropPos, explodePower);
        }
    }
}
