/*
 * Casts a fishing line by throwing bait forward from the player. CanExecute can demand that fish
 * be detected ahead and that no line is already out. Execute briefly freezes the player's movement
 * and facing, spawns the bait, throws it and marks the line as cast on the FishingManager. That
 * flag makes later casts refuse until other code clears it.
 */
using UnityEngine;

namespace Wytchwood
{
    public class FishingAction : SpellAction
    {
        private const float PlayerStallTime = 0.5f;

        public GameObject FishBait;
        [Header("Can Fish Options"), Tooltip("Whether to only allow casting if there are fish ahead of the player")]
        public bool CheckForFish = true;
        [Tooltip("Radius of the area to check for fish")]
        public float Radius = 5f;
        [Tooltip("Distance to check for fish")]
        public float Range = 10f;

        public override bool CanExecute()
        {
            if (!base.CanExecute()) return false;

            // With fish checking turned off, the cast is allowed without looking at LineIsCast.
            // Execute still checks it.
            if (!CheckForFish) return true;

            if (FishingManager.Instance.LineIsCast) return false;

            var fishLayerMask = (LayerMask)LayerMask.GetMask("UnderwaterMiddle", "UnderwaterBottom");
            // Sweeps a sphere of Radius along the facing direction for Range units, limited to the
            // two underwater layers.
            var hits = Physics.SphereCastAll(Player.Instance.transform.position, Radius, PlayerCharacter.Instance.CurrentFacingDir, Range, fishLayerMask);
            return hits.Length != 0;
        }

        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (FishingManager.Instance.LineIsCast) return false;

            // Both locks end PlayerStallTime after now. A cast at 12.0 s frees the player at 12.5
            // s.
            PlayerCharacter.Instance.StallMovementUntil = Time.time + PlayerStallTime;
            PlayerCharacter.Instance.LockTargetFacingUntil = Time.time + PlayerStallTime;
            PlayerCharacter.Instance.TargetFacingDir = PlayerCharacter.Instance.CurrentFacingDir;

            var baitObject = Instantiate(FishBait, Player.Instance.transform.position, new Quaternion(0, 0, 0, 0));
            var baitThrowable = baitObject.GetComponent<Throwable>();
            // With an agent height of 2, the throw starts 1.5 units above the player's position.
            var baitThrowPos = Player.Instance.transform.position + Vector3.up * PlayerCharacter.Instance.NavMeshAgent.height * 0.75f; // throw towards the hip roughly
            baitThrowable.Throw(PlayerCharacter.Instance.CurrentFacingDir, baitThrowPos, PlayerCharacter.Instance.CharacterProperties.ThrowStrength);

            FishingManager.Instance.LineIsCast = true;

            return true;
        }
    }
}
