/// <summary>
/// Load direction; next is 0, the default, and previous is 1.
/// </summary>
public enum LoadDirection {
		next,
		previous
	}
