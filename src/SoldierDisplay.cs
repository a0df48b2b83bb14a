using UnityEngine;

/// <summary>
/// Shows the player's six knights in the shop, each loaded from its slot.
/// </summary>
public class SoldierDisplay : Window {

	public SoldierSlots soldierSlots;
}
