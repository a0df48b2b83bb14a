/*
 * Builds the buy-confirmation dialog: it instantiates the chosen item's prefab under an icon,
 * keeps it in static fields so BuyButton and InitializeBuyButton can read its price, and shows the
 * price as a question.
 */
using UnityEngine;

public class PurchaseDisplay : Window {

	public const string COIN_NAME = "GEM";

	public TextMesh questionText;

	public Transform icon;

	public static Item shownItem;
	public static GameObject itemGameObject;

	public void UpdateDialog () {
		// The previous preview is destroyed first, so only one exists across calls and instances.
		if (itemGameObject) {
			Destroy(itemGameObject);
		}
		itemGameObject = Item.LoadPrefab(ItemStore.chosenItemCategory, ItemStore.chosenItemLabel);
		shownItem = itemGameObject.GetComponent<Item>();
		shownItem.transform.position = icon.position;
		shownItem.transform.parent = icon.transform;
		shownItem.transform.localScale = new Vector3(1,1,1);
		if (shownItem is Boots) {
			shownItem.transform.GetChild(0).transform.localPosition = new Vector3(0, 0.35f, 0);
		} else {
			shownItem.transform.GetChild(0).transform.localPosition = new Vector3(0, 0, 0);
		}
			
		questionText.text = shownItem.value + "?";
	}

	override public void Show() {
		base.Show();
		UpdateDialog();
	}

}
