/*
 * Browses the soldier slots of a SoldierDisplay, copying the new index into
 * ItemStore.chosenSoldierSlot and the soldier in it into ItemStore.chosenSoldier, then updates
 * both arrow buttons.
 */
using UnityEngine;

public class ChangeSoldierButton : Button {

	public BrowseDirection direction;

	public SoldierDisplay soldierDisplay;
	public ChangeSoldierButton otherButton;

	override public void Click() {
		ItemStore.chosenSoldierSlot = soldierDisplay.soldierSlots.CurrentSlot();

		switch (direction) { 
			case BrowseDirection.forward:
				// The index is computed from the position before stepping; for example, current
				// slot 2 going forward stores 3, matching where NextSlot lands.
				ItemStore.chosenSoldierSlot = soldierDisplay.soldierSlots.CurrentSlot() + 1;
				soldierDisplay.soldierSlots.NextSlot();
				break;
			case BrowseDirection.backward:
				ItemStore.chosenSoldierSlot = soldierDisplay.soldierSlots.CurrentSlot() - 1;
				soldierDisplay.soldierSlots.PrevSlot();
				break;
		}

		ItemStore.chosenSoldier = soldierDisplay.soldierSlots.GetSoldierInCurrentSlot();
		SetClickable();
		otherButton.SetClickable();
	}

	public override void Start() {
		base.Start();
		SetClickable();
	}
	
	/// <summary>
	/// Unlike ChangeItemButton, the bounds are fixed at 0 and 5 and are read from
	/// ItemStore.chosenSoldierSlot, not from the display's slots.
	/// </summary>
	public void SetClickable () {
		switch (direction) {
		case BrowseDirection.forward:
			if (ItemStore.chosenSoldierSlot >= 5) {
				Clickable = false;
			} else {
				Clickable = true;
			}
			break;
		case BrowseDirection.backward:
			if (ItemStore.chosenSoldierSlot <= 0) {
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
