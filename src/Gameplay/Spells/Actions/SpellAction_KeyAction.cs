/*
 * Uses a key item on something near the player. FindLockedTarget scans the Entity layer within
 * Range for locked ItemContainers and for Characters weak to this object's InventoryItem. Execute
 * prefers a character target: it only plays the target effect there and succeeds. Otherwise it
 * tries the container, which unlocks only if the container names this action as its key, and each
 * outcome can trigger a wytch bark.
 */
using UnityEngine;

namespace Wytchwood
{
    public class KeyAction : SpellAction
    {
        public BarkEntry successfulUnlockBark;
        public BarkEntry unsuccessfulUnlockBark;
        public float Range = 5f;

        public void FindLockedTarget(out Character character, out ItemContainer container)
        {
            character = null;
            container = null;

            LayerMask entityLayer = LayerMask.GetMask("Entity");
            Collider[] hitCollider = Physics.OverlapSphere(Player.Instance.transform.position, Range, entityLayer);
            if (hitCollider.Length < 1) { return; }

            foreach (Collider col in hitCollider)
            {
                Component component = col;
                ItemContainer iContainer = component.gameObject.GetComponent<ItemContainer>();
                Character iCharacter = component.gameObject.GetComponent<Character>();
                
                // Later colliders overwrite earlier matches, so each out value holds the last
                // qualifying object in the overlap order, not the nearest.
                if (iContainer && iContainer.IsLocked) { container = iContainer; }
                if (iCharacter && iCharacter.Entity.HasWeaknessToInventoryItem(GetComponent<InventoryItem>()))
                {
                    character = iCharacter;
                }
                
                
            }
        }
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);


            Character target = null;
            ItemContainer targetContainer = null;
            FindLockedTarget(out target, out targetContainer);
           

            // A character target succeeds without any unlock call, and it takes priority over any
            // container found.
            if (target)
            {
                
                if (ExecuteParticleEffectTarget != null)
                {
                    MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(target.gameObject, ExecuteParticleEffectTarget.gameObject.name);
                }

                return true;
            }

            if (targetContainer)
            {
                // The container's key must reference this exact KeyAction component.
                if(targetContainer.key == this)
                {
                    targetContainer.Unlock();
                    if (ExecuteParticleEffectTarget != null)
                    {
                        MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(targetContainer.gameObject, ExecuteParticleEffectTarget.gameObject.name);
                    }

                    if (successfulUnlockBark)
                    {
                        Engine.Instance.QuestSpecialEvents.BarkWytch(successfulUnlockBark);
                    }


                    return true;

                }
                else
                {
                    if (unsuccessfulUnlockBark)
                    {
                        Engine.Instance.QuestSpecialEvents.BarkWytch(unsuccessfulUnlockBark);
                        // The false result comes only when a failure bark is configured.
                        return false;
                    }
                }
            }
            // Reached when nothing was found, or when the key did not match and no failure bark is
            // set.
            return true;
           
        }
    }
}
