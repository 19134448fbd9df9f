/*
 * Makes an inventory item castable. Use first checks the base condition and every attached
 * SpellAction's CanExecute. It then stores in Player.HaltUntilComplete a callback that starts the
 * animation matching CanUseOnSelf or CastStyle. Cast runs every SpellAction on an effector; if any
 * succeeds, or none are attached, it fires Event_SpellCast and reports the item use to objectives.
 * The prompt label is picked the same way and cached in useDisplayText.
 */
using UnityEngine;

namespace Wytchwood
{
    [RequireComponent(typeof(InventoryItem))]
    public class Spell : Useable
    {
        public bool consumedOnCast = true;

        /// <summary>
        /// Called whenever a spell is cast.  Passes the spell that is cast.
        /// </summary>
        public static MBEvents.MBEvent<Spell> Event_SpellCast { get; } = new MBEvents.MBEvent<Spell>();
        public bool CanUseOnSelf;
        [Tooltip("If blank, uses 'spellcast_front' as default animation")]
        public string animationName;
        public CastStyle CastStyle;

        public InventoryItem InventoryItem
        {
            get
            {
                return gameObject.GetComponent<InventoryItem>();
            }
        }

        public override string GetActionPromptTextLocalized()
        {
            // The label is only picked while useDisplayText is empty, so a value set elsewhere is
            // kept and the choice is cached after the first call.
            if (string.IsNullOrEmpty(useDisplayText))
            {
                // Self-use overrides CastStyle for both the label and the animation in Use.
                if (CanUseOnSelf)
                {
                    useDisplayText = WytchLocalize.TranslateAndAddToTerms("Use", "Useable");
                }
                else
                {
                    switch (CastStyle)
                    {
                        case CastStyle.THROW:
                            useDisplayText = WytchLocalize.TranslateAndAddToTerms("Throw", "Useable");
                            break;
                        case CastStyle.CAST:
                            useDisplayText = WytchLocalize.TranslateAndAddToTerms("Cast", "Useable");
                            break;
                        case CastStyle.PLACE:
                            useDisplayText = WytchLocalize.TranslateAndAddToTerms("Place", "Useable");
                            break;
                        // CUSTOM shares the "Cast" label.
                        case CastStyle.CUSTOM:
                            useDisplayText = WytchLocalize.TranslateAndAddToTerms("Cast", "Useable");
                            break;
                    }
                }
            }
            // The cached or preset label is passed through translation again on each call.
            return WytchLocalize.TranslateAndAddToTerms(useDisplayText, "Useable");
        }

        public override bool CheckCondition()
        {
            if (!base.CheckCondition())
            {
                return false;
            }

            //check conditional ability, such as not being injured, not in combat, etc.
            var actions = GetComponents<SpellAction>();
            // A spell with no SpellAction passes, and a single action that cannot execute blocks
            // the whole spell.
            if(actions != null && actions.Length > 0)
            {
                foreach(var action in actions)
                {
                    if(action != null)
                    {
                        if (!action.CanExecute())
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
        public override void Use()
        {
            if (!CheckCondition())
            {
                return;
            }

            // Set before any cast is queued, including when a CAST or PLACE skips queuing below.
            UIGame.Instance.cancelBookOpen = true;

            if (CanUseOnSelf)
            {
                Player.Instance.HaltUntilComplete = () =>
                {
                    PlayerCharacter.Instance.StartCast(animationName);
                };
            }
            else
            {
                switch (CastStyle)
                {
                    case CastStyle.THROW:
                        Player.Instance.HaltUntilComplete = () =>
                        {
                            PlayerCharacter.Instance.StartThrow();
                        };
                        break;
                    case CastStyle.CAST:
                        // If animationName is already the current action, nothing is queued, so a
                        // repeated Use while it plays has no effect.
                        if (PlayerCharacter.Instance.AnimationController.CurrentAction != animationName)
                        {
                            Player.Instance.HaltUntilComplete = () =>
                            {
                                PlayerCharacter.Instance.StartCast(animationName, enablingObject);
                            };
                        }
                        break;
                    case CastStyle.PLACE:
                        if (PlayerCharacter.Instance.AnimationController.CurrentAction != animationName)
                        {
                            Player.Instance.HaltUntilComplete = () =>
                            {
                                PlayerCharacter.Instance.StartPlace();
                            };
                        }
                        break;
                    // CUSTOM starts no animation and casts with the spell's own object as the
                    // effector.
                    case CastStyle.CUSTOM:
                        Player.Instance.HaltUntilComplete = () =>
                        {
                            Cast(gameObject);
                        };
                        break;
                }
            }
        }

        public bool Cast(GameObject effector)
        {
            SpellAction[] actions = GetComponents<SpellAction>();
            // No actions counts as success; for example, two actions returning false and true give
            // true, while all false returns false and fires no event.
            bool anyExecuted = actions == null || actions.Length == 0;
            foreach (var action in actions)
            {
                if(action != null)
                {
                    if (action.Execute(effector))
                    {
                        anyExecuted = true;
                    }
                }
            }
            if (anyExecuted)
            {
                Event_SpellCast.Run(this);
                InventoryItem invItem = GetComponent<InventoryItem>();
                Engine.Instance.CheckObjectiveItemUse(invItem);
                return true;
            }

            return false;
        }

    }
}
