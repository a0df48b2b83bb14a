/*
 * Routes a tap on the shown store item: if the chosen soldier already owns it, to the soldier
 * windows; otherwise it loads the item into PurchaseDisplay and opens either the purchase dialog
 * or, when coins are too few, the gem shop.
 */
using UnityEngine;

public class InitializeBuyButton : SwitchScreenButton {

	public Window[] purchaseWindows;
	public Window[] soldierWindows;
	public Window[] gemShopWindows;

	public ItemDisplay itemDisplay;
	public PurchaseDisplay purchaseDisplay;

	override public void Click () {
		ItemStore.chosenItemLabel = itemDisplay.ChosenSlot.GetItemInCurrentSlot().Label;
		ItemStore.chosenItemCategory = itemDisplay.ChosenSlot.GetItemInCurrentSlot().category;
		if (ItemStore.chosenSoldier.HasItem(ItemStore.chosenItemCategory, ItemStore.chosenItemLabel)) {
			Window.SwitchWindows("InitializeBuyButton 1 " + gameObject.name, soldierWindows, overrideLastWindows);
		} else {
			// This must run first because it sets PurchaseDisplay.shownItem, whose value is
			// compared next.
			purchaseDisplay.UpdateDialog();
			if (PurchaseDisplay.shownItem.value > LocalPlayer.Coins) {
				Window.SwitchWindows("InitializeBuyButton 2 " + gameObject.name, gemShopWindows, true);
			} else {
				Window.SwitchWindows("InitializeBuyButton 3 " + gameObject.name, purchaseWindows);
			}
		}
	}
}
