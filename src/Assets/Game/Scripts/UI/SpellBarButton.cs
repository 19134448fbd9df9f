/*
 * One button in a spell bar. It holds the recipe or category index it stands for, a Parent link to
 * the button selected in the enclosing bar, and a new-spell state. StartNewSpellGradientEffect
 * sets that state and loops a grey-white pulse on the icon. RemoveNewSpellStatus stops the pulse
 * and re-tints recipe icons by whether they can be crafted.
 */
namespace Wytchwood
{
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class SpellBarButton : MonoBehaviour
    {
        /// <summary>
        /// Null for category buttons. SpellBar assigns it in CreateButton and uses null as its
        /// category test.
        /// </summary>
        [HideInInspector] public Recipe Recipe;
        public Image IconImage;

        private bool newSpell = false;
        private Sequence iconImageColorTweener;

        public bool NewSpell
        {
            get
            {
                return this.newSpell;
            }
        }

        public int CategoryIndex { get; set; }

        /// <summary>
        /// Set by SpellBar when this button's bar has a parent bar. It is null for top-level
        /// buttons, which ends the walk in SelectByIndex.
        /// </summary>
        public SpellBarButton Parent { get; set; }

        public void StartNewSpellGradientEffect()
        {
            Gradient gradient = new Gradient();

            // Blend color from grey at 0% to white at 50% and back to grey at 100%
            GradientColorKey[] colorKey = new GradientColorKey[3];
            // Grey at both ends makes each loop start and finish on the same colour, so repeats
            // join without a jump.
            colorKey[0] = new GradientColorKey(Color.grey, 0.0f);
            colorKey[1] = new GradientColorKey(Color.white, 0.5f);
            colorKey[2] = new GradientColorKey(Color.grey, 1.0f);

            // Keep alpha fully opaque throughout
            GradientAlphaKey[] alphaKey = new GradientAlphaKey[2];
            alphaKey[0] = new GradientAlphaKey(1.0f, 0.0f);
            alphaKey[1] = new GradientAlphaKey(1.0f, 1.0f);

            gradient.SetKeys(colorKey, alphaKey);

            // One-second pulse repeated forever (-1 loops) on unscaled time via SetUpdate(true),
            // so it keeps going while Time.timeScale is 0. Only RemoveNewSpellStatus stops it.
            iconImageColorTweener = IconImage.DOGradientColor(gradient, 1.0f).SetLoops(-1).SetUpdate(true);

            this.newSpell = true;
        }

        public void RemoveNewSpellStatus()
        {
            // Killing leaves the icon at whatever colour the pulse had reached. Category buttons
            // keep that colour; recipe buttons are re-tinted below.
            iconImageColorTweener.Kill();

            this.newSpell = false;

            // Null Check for category buttons
            if (this.Recipe != null)
            {
                // Grey out spell if state requirements not met
                IconImage.color = Color.white;

                // Same craftability check as SpellBar.UpdateButtonViews: white if the recipe can
                // be made, otherwise the disabled colour from UISettings.
                Inventory playerInventory = Player.Instance.Character.Inventory;
                HiddenPlayerInventory hiddenInventory = Player.Instance.Character.HiddenPlayerInventory;

                List<Inventory> itemInventories = new List<Inventory>() { hiddenInventory, playerInventory };

                // If in witch house, get inside item inventories
                if (Engine.Instance.CurrentSceneName == "witchhouse_house")
                {
                    // In "witchhouse_house" every ItemContainer with an Inventory is added to the
                    // hidden and carried inventories.
                    ItemContainer[] itemContainers = FindObjectsOfType<ItemContainer>();

                    foreach (ItemContainer container in itemContainers)
                    {
                        Inventory containerInventory = container.gameObject.GetComponent<Inventory>();

                        if (containerInventory == null)
                        {
                            continue;
                        }
                        itemInventories.Add(containerInventory);
                    }
                }

                bool consumeAmounts = true;
                var inventorySlots = new List<CraftingSlotResult>();
                var toolSlots = new List<CraftingSlotResult>();

                // Only the returned bool affects the tint; the slot lists are cleared and dropped
                // afterwards.
                bool recipeMet = InventoryManager.Instance.CheckRecipeRequirements(itemInventories, this.Recipe, inventorySlots, toolSlots);

                // If consume arent correct, also set to disabled,
                if (!recipeMet || !consumeAmounts)
                {
                    // If required materials are not correct, set grey,
                    IconImage.color = Engine.Instance.UISettings.DisabledSpellBarButtonIconColor;
                }

                inventorySlots.Clear();

                toolSlots.Clear();
            }
        }
    }
}
