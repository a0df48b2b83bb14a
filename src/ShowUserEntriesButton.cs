/*
 * Jumps to the page holding the local user's score, and is clickable only when that score is found
 * and no update is in progress.
 */
using UnityEngine;

public class ShowUserEntriesButton : Button
{
	public SimpleLeaderboard leaderboard;

	public override void Click()
	{
		leaderboard.ShowLeaderboardEntriesWithLocalUser();
	}

	public override void Update()
	{
		base.Update();
		Clickable = (leaderboard.IsLocalUserScoreAvailable() && !leaderboard.IsLeaderboardUpdating());
	}
}
