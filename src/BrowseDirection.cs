/// <summary>
/// Two browsing directions; forward is 0 and backward is 1 by declaration order.
/// </summary>
public enum BrowseDirection {
		forward,
		backward
	}
