/// <summary>
/// Integer values follow declaration order, so weapon5 and weapon6 come after bigheal rather than
/// directly after weapon4.
/// </summary>
public enum ItemLabels {
    weapon0,
    weapon1,
    weapon2,
    weapon3,
    weapon4,
    shield0,
    shield1,
    shield2,
    shield3,
    boots0,
    boots1,
    boots2,
    heal,
    stunBomb,
    bomb,
    weaponFist,
    bareFeet,
    shieldFist,
    bigheal,
    weapon5,
	weapon6
}
