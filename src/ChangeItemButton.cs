/*
 * Steps the item slots of the category shown in an ItemDisplay forward or backward, records the
 * newly shown item as the store's choice, refreshes the shown attributes and updates which browse
 * buttons can be clicked.
 */
using UnityEngine;

public class ChangeItemButton : Button {
	
	public BrowseDirection direction;

	public ItemDisplay itemDisplay;
	public ItemCategory itemCategory;
	public ChangeItemButton otherButton;

	override public void Click() {
		// ChosenSlot is picked by this category, so it must be set before any slot lookup below.
		ItemStore.chosenItemCategory = itemCategory;
		ItemStore.chosenItemLabel = itemDisplay.ChosenSlot.GetItemInCurrentSlot().Label;
		
		switch (direction) { 
		case BrowseDirection.forward:
			itemDisplay.ChosenSlot.NextSlot();
			
			break;
		case BrowseDirection.backward:
			itemDisplay.ChosenSlot.PrevSlot();
			break;
		}
		
		ItemStore.chosenItemLabel = itemDisplay.ChosenSlot.GetItemInCurrentSlot().Label;
		itemDisplay.UpdateAttributes();

		// Both buttons are refreshed because a step in one direction can re-enable the opposite
		// button.
		SetClickable();
		otherButton.SetClickable();
	}

	public override void Start() {
		base.Start();
		SetClickable();
	}
	
	/// <summary>
	/// Forward is disabled at or past highestSlotIndex and backward at or below 0; any other
	/// direction stays clickable.
	/// </summary>
	void SetClickable () {
		switch (direction) {
		case BrowseDirection.forward:
			if (itemDisplay.ChosenSlot.CurrentSlot() >= itemDisplay.ChosenSlot.highestSlotIndex) {
				Clickable = false;
			} else {
				Clickable = true;
			}
			break;
		case BrowseDirection.backward:
			if (itemDisplay.ChosenSlot.CurrentSlot() <= 0) {
				Clickable = false;
			} else {
				Clickable = true;
			}
			break;
		default:
			Clickable = true;
			break;
		}
	}
	
}
