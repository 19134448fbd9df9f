/*
 * A character whose attack animation plays without mixing, with left and right footstep bones
 * registered, and whose warning posts a 3D human warn sound.
 */
namespace Wytchwood;

using UnityEngine;
using System.Runtime.CompilerServices;

public class Bandit : Character
{
    protected override void SetupAnimations()
    {
        base.SetupAnimations();

        AnimationController.AddNoMixingAnimation("attack");

        AnimationController.SetFootstepBone(0, 0, "footstep_left");
        AnimationController.SetFootstepBone(1, 0, "footstep_right");
    }


    protected override void OnWarn()
    {
        WytchAudio.PostEvent("Play_sfx_3d_human_warn", gameObject);
    }
}
