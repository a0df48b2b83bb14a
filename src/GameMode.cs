/// <summary>
/// Chooses offline or online play; offline is 0, so unset means offline.
/// </summary>
public enum GameMode{
	offline,
	online
}
