/*
 * Stores the soldiers chosen in the team selector in GameLogic, then starts an offline match with
 * GameLogic's soldiers-per-team count.
 */
using UnityEngine;

public class StartSingeplayerButton : Button
{
	public TeamSelectorWindow teamSelector;
	public MatchType matchType;
	public MatchMaker matchMaker;

	public override void Click()
	{
		GameLogic.SetChosenSoldiers(teamSelector.GetChosenSoldiers());
		matchMaker.StartOfflineMatch(matchType, GameLogic.GetNumSoldiersPerTeam());
	}
}
