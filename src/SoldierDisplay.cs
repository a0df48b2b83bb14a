using UnityEngine;

/// <summary>
/// Shows the player's six knights in the shop, each loaded from its slot.
/// </summary>
public class SoldierDisplay : Window {

	public SoldierSlots soldierSlots;

	/// <summary>
	/// Loads every knight from its slot, shows the reset and unlock buttons that fit it, and
	/// makes the knight of the chosen slot the one the shop equips.
	/// </summary>
	public override void Show() {
		base.Show();
		for (int i = 0; i < soldierSlots.soldiersInSlots.Length; i++) {
			soldierSlots.soldiersInSlots[i].Load(i);
		}
		foreach (ResetSoldierButton b in soldierSlots.GetComponentsInChildren<ResetSoldierButton>(true)) {
			b.Init();
		}
		foreach (UnlockSoldierButton b in soldierSlots.GetComponentsInChildren<UnlockSoldierButton>(true)) {
			b.Init();
		}
		soldierSlots.ShowSlot(ItemStore.chosenSoldierSlot);
		ItemStore.chosenSoldier = soldierSlots.GetSoldierInCurrentSlot();
	}
}
