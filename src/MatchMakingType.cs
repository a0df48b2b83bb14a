/// <summary>
/// Matchmaking kind; none is 0, which is also the enum's default.
/// </summary>
public enum MatchMakingType {
	    none,
      randomMatch,
      friendMatch
  }
