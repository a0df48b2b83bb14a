/*
 * Shows the weapon, shield or boots slots and icon that match ItemStore.chosenItemCategory, hiding
 * the other two, and fills text fields with the current item's weight, value and effect text. Its
 * buttons are clickable only while it is shown. Any other category makes ChosenSlot and UsedIcon
 * throw.
 */
using UnityEngine;

public class ItemDisplay : Window {
	
	public TextMesh effekt;
	public TextMesh mass;
	public TextMesh costs;
	
	public ItemSlots weaponSlots;
	public ItemSlots shieldSlots;
	public ItemSlots bootsSlots;
	
	public GameObject weaponIcon;
	public GameObject shieldIcon;
	public GameObject bootsIcon;
	
	public Button[] windowButtons;
	
	public GameObject effectObject;
	
	public override void Show () {
		weaponSlots.gameObject.SetActive(false);
		shieldSlots.gameObject.SetActive(false);
		bootsSlots.gameObject.SetActive(false);
		ChosenSlot.gameObject.SetActive(true);
		
		weaponIcon.SetActive(false);
		shieldIcon.SetActive(false);
		bootsIcon.SetActive(false);
		UsedIcon().SetActive(true);
		
		// Every item here needs at least one child transform, or GetChild(0) throws.
		foreach (Item item in ChosenSlot.itemsInSlots) {
			item.transform.GetChild(0).transform.localPosition = new Vector3(0, 0, 0);
		}
			
		base.Show();
		UpdateAttributes();

		// Buttons are enabled only after the window is shown and filled in; Hide disables them
		// before base.Hide.
		foreach (Button b in windowButtons) {
			b.Clickable = true;
		}
		
	}

	public override void Hide() {
		
		foreach (Button b in windowButtons) {
			b.Clickable = false;
		}
		
		base.Hide();
	}
	
	GameObject UsedIcon() {
		switch (ItemStore.chosenItemCategory) {
		case ItemCategory.shield:
			return shieldIcon;
		case ItemCategory.weapon:
			return weaponIcon;
		case ItemCategory.boots:
			return bootsIcon;
		default:
			throw new System.Exception("Unknown Item Category " + ItemStore.chosenItemCategory);
		}
	}
	
	public ItemSlots ChosenSlot {
		get {
			switch (ItemStore.chosenItemCategory) {
			case ItemCategory.shield:
				return shieldSlots;
			case ItemCategory.weapon:
				return weaponSlots;
			case ItemCategory.boots:
				return bootsSlots;
			default:
				throw new System.Exception("Unknown Item Category " + ItemStore.chosenItemCategory);
			}
		}
	}
	
	/// <summary>
	/// Each field looks up ChosenSlot and its current item again, so the values follow whatever
	/// category and slot are current at call time.
	/// </summary>
	public void UpdateAttributes() {
	
		mass.text = ChosenSlot.GetItemInCurrentSlot().Weight.ToString();
		costs.text = ChosenSlot.GetItemInCurrentSlot().value.ToString();
		effekt.text = ChosenSlot.GetItemInCurrentSlot().EffectValueText();
	}
}
