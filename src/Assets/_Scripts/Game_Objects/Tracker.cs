/*
 * Shows the ingredients of one recipe next to its item icon, with one row per ingredient giving
 * how many the player has against how many are needed. SetTrackedIngredients stores the recipe and
 * image, clears the old rows and builds new ones. OnInventoryUpdated calls it again with the
 * stored values so the counts update. A null recipe clears the rows and shows only the icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MBEvents;
using System.Linq;

namespace Wytchwood
{
public class Tracker : MonoBehaviour
{
	
	[SerializeField]
	private GameObject Ingredients;
	[SerializeField]
	private GameObject TrackerIngredientPrefab;
	/// <summary>
	/// Maps ingredient item names to required counts. It is null until SetTrackedIngredients is
	/// first called.
	/// </summary>
	private Dictionary<string, int> currentTrackedIngredients = null;
	public Dictionary<string, int> CurrentTrackedIngredients { get => currentTrackedIngredients; }
	
	private Sprite currentItemImage = null;
	public Image TrackerIcon;

	public void SetTrackedIngredients(Dictionary<string, int> recipeIngredients, Sprite itemImage)
	{
		Inventory inventory = Player.Instance.Character.Inventory;
		currentTrackedIngredients = recipeIngredients;
		currentItemImage = itemImage;
		RemoveIngredientViews();

		TrackerIcon.sprite = itemImage;
		TrackerIcon.color = Color.white;
		TrackerIcon.preserveAspect = true;
		

		// The icon is already set at this point, so a null recipe still shows the image but no
		// rows.
		if (recipeIngredients == null)
		{
			return;
		}

		for (int i = 0; i < recipeIngredients.Keys.Count; i++)
		{
			GameObject go = Instantiate(TrackerIngredientPrefab);
			go.transform.SetParent(Ingredients.transform);
			Image bg = go.transform.Find("bg").GetComponent<Image>();
			Text counter = go.transform.Find("counter").GetComponent<Text>();
			RectTransform transform = go.GetComponent<RectTransform>();
			
			UISettings settings = Engine.Instance.UISettings;
			// Rows are stacked downward: with a padding of 40, the row at i = 2 sits 80 units
			// below TrackerIngredientPos.y.
			transform.anchoredPosition = new Vector3(settings.TrackerIngredientPos.x, settings.TrackerIngredientPos.y - (settings.TrackerIngredientPadding * i), settings.TrackerIngredientPos.z);
			Sprite sprite = Engine.Items[recipeIngredients.Keys.ElementAt(i)].GetComponent<InventoryItem>().Sprite;
			bg.sprite = sprite;
			bg.color = Color.white;
			bg.preserveAspect = true;
			int targetItemCount = InventoryManager.Instance.GetItemCountByName(inventory,recipeIngredients.Keys.ElementAt(i), false);
			// Dictionary Keys and Values enumerate in the same order, so ElementAt(i) here matches
			// the key used for the sprite and the owned count.
			int recipeItemCount = recipeIngredients.Values.ElementAt(i);
			// For example, owning 3 of an ingredient the recipe needs 5 of shows "3/5".
			counter.text = targetItemCount + "/" + recipeItemCount;

		}

	}
	public void OnInventoryUpdated()
	{
		// Rebuilds all rows from the stored recipe instead of updating the counts in place.
		SetTrackedIngredients(currentTrackedIngredients, currentItemImage);
	}
	private void RemoveIngredientViews()
	{
		// Blanks the image at the child path item/item_icon before the rows are rebuilt.
		Image itemIcon = gameObject.transform.Find("item").Find("item_icon").GetComponent<Image>();
		itemIcon.sprite = null;
		itemIcon.color = Color.clear;
		foreach (Transform item in Ingredients.transform)
		{
			Destroy(item.gameObject);
		}
	}
}
}
