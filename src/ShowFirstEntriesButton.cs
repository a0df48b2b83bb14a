/*
 * Jumps the leaderboard to its first page, and is clickable only when the current page is not
 * already the first.
 */
using UnityEngine;

public class ShowFirstEntriesButton : Button
{
	public SimpleLeaderboard leaderboard;

	public override void Click()
	{
		leaderboard.ShowFirstLeaderboardEntries();
	}

	public override void Update()
	{
		base.Update();
		Clickable = leaderboard.PreviousEntriesAvailable();
	}
}
