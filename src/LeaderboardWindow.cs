/// <summary>
/// Each Show refreshes the leaderboard; on failure it switches to the failure windows, otherwise it
/// shows entries around the local user when that score exists, else the first entries.
/// </summary>
public class LeaderboardWindow : Window 
{
	public SimpleLeaderboard leaderboard;
	public Window[] loadingLeaderboardFailedWindows;
	
	public override void Show ()
	{
		base.Show();

	    leaderboard.Refresh(
	            (bool result) =>
	                {
	                    if (result == false)
	                        SwitchWindows("LeaderboardWindow " + gameObject.name, loadingLeaderboardFailedWindows, false);
	                    else if (leaderboard.IsLocalUserScoreAvailable())
	                        leaderboard.ShowLeaderboardEntriesWithLocalUser();
	                    else
	                        leaderboard.ShowFirstLeaderboardEntries();
	                });
	}
}
