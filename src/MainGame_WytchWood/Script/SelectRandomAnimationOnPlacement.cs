/*
 * At start, picks a random animation from the child Spine skeleton's data and sets it as the
 * animation name. ExecuteInEditMode makes this also run in the editor.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Wytchwood
{
	[ExecuteInEditMode()]
	public class SelectRandomAnimationOnPlacement : MonoBehaviour
	{
	    void Start()
	    {
	        var skelAni = GetComponentInChildren<SkeletonAnimation>();
	        var animList = skelAni.skeletonDataAsset.GetSkeletonData(false).Animations;
	        var randAnim = animList.Items[UnityEngine.Random.Range(0, animList.Items.Length)];
	        skelAni.AnimationName = randAnim.Name;
	    }
	}
}
