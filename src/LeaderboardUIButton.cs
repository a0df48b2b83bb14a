using UnityEngine;

public class LeaderboardUIButton : SwitchScreenButton
{
	/// <summary>
	/// Shows the leaderboard in-app
	/// </summary>
	public override void Click ()
	{
        // to prevent NullReferenceException if the player is not logged in
        if ((Social.localUser != null) && Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        } 
        else
        {
            SwitchWindow("LeaderboardUIButton " + gameObject.name);
        }
	}
}
