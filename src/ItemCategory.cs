/// <summary>
/// Three item categories; shield is 0 and therefore the default value.
/// </summary>
public enum ItemCategory { shield, weapon, boots };
