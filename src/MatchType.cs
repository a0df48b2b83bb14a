/// <summary>
/// Two online and two offline match kinds; onlineFriendly is the zero default.
/// </summary>
public enum MatchType{
		onlineFriendly,
		online,
		offlineSinglePlayer,
		offlineMultiPlayer
	}
