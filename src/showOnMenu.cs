/// <summary>
/// Four menu contents; title is 0, the value when nothing is assigned.
/// </summary>
public enum showOnMenu{
	title,
	rescuedKnight,
	highscore,
	playerlist
}
