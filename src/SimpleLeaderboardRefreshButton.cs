/*
 * Reloads the leaderboard scores and, whether or not loading succeeds, shows the first page once
 * it finishes.
 */
using UnityEngine;

public class SimpleLeaderboardRefreshButton : Button
{
	public SimpleLeaderboard leaderboard;

	public override void Click()
	{
		leaderboard.Refresh(delegate(bool result) {
			leaderboard.ShowFirstLeaderboardEntries();
		});
	}

	public override void Update()
	{
		base.Update();
		// Enabled while the leaderboard is not updating.
		Clickable = !leaderboard.IsLeaderboardUpdating();
	}
}
