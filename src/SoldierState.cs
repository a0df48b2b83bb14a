/// <summary>
/// Two-state readiness; cooldown is 0, so an unset value means cooldown.
/// </summary>
public enum SoldierState{
		cooldown,
		ready
	}
