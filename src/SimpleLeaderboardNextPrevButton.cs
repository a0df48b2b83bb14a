/*
 * Moves the leaderboard one page forward or back according to direction, and is clickable only
 * when such a page exists and no load is in progress. Any other direction value leaves both the
 * click and the clickable state untouched.
 */
using UnityEngine;

public class SimpleLeaderboardNextPrevButton : Button
{
	public SimpleLeaderboard leaderboard;

	public LoadDirection direction;

	public override void Click()
	{
		switch (direction)
		{
		case LoadDirection.next:
			leaderboard.ShowNextLeaderboardEntries();
			break;
		case LoadDirection.previous:
			leaderboard.ShowPreviousLeaderboardEntries();
			break;
		default:
			break;
		}
	}

	public override void Update()
	{
		base.Update();
		switch (direction)
		{
		case LoadDirection.next:
			Clickable = leaderboard.MoreEntriesAvailable() && !leaderboard.IsLeaderboardUpdating();
			break;
		case LoadDirection.previous:
			Clickable = leaderboard.PreviousEntriesAvailable() && !leaderboard.IsLeaderboardUpdating();
			break;
		default:
			break;
		}
	}
}
