/*
 * Turns game events into achievement progress on the active Social platform. Start hooks static
 * events from the friend list, the online and single-player game logic and the shop. Each handler
 * maps its event to one achievement id and either adds a step (AddToScore) or raises progress to a
 * fixed percentage (SetScore). Both paths load all achievements asynchronously, look up the id and
 * report the new percentage, so the report happens inside the callback, after the handler has
 * returned.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementsManager : MonoBehaviour
{
	/// <summary>
	/// These ids are the keys reported to Social; LumosManager seeds the same constants at
	/// registration.
	/// </summary>
	public const string ADD_FRIENDS="addFriends";
	public const string WIN_MATCHES="winMatches";
	public const string RESCUE_KNIGHTS="rescueKnights";
	public const string COLLECT_GEMS="collectGems";
	public const string BUY_ITEMS="buyItems";
	public const string GET_POINTS="getPoints";
	
	/// <summary>
	/// Each target is the number of units that fills an achievement to 100 percent, so one unit is
	/// worth 100/target percent.
	/// </summary>
	public int friendsToAdd=10;
	public int matchesToWin=10;
	public int knightsToRescue=6;
	public int gemsToCollect=100;
	public int itemsToBuy=10;
	public int pointsToGet=50000;
	/// <summary>
	/// Coins granted when AddToScore moves an achievement from below 100 to 100.
	/// </summary>
	public int gemsPerUnlock=5;
	
	public bool showDebug=true;
	
	private void Start()
	{
		// Survives scene loads, so the static event subscriptions below keep a live object behind
		// them.
		DontDestroyOnLoad(gameObject);
		Friendlist.OnAddedNewFriend+=OnNewFriend;
		OnlineGameLogic.OnNewScore+=OnNewScore;
		OnlineGameLogic.OnWonMatch+=OnWonMatch;
		LocalSingleplayerGameLogic.OnNewSceneUnlocked+=OnNewSceneUnlocked;
		BuyButton.OnBoughtItem+=OnBoughtItem;
		OnlineGameLogic.OnCollectedCoins+=OnCollectedCoins;
		LocalSingleplayerGameLogic.OnCollectedCoins+=OnCollectedCoins;
	}
	
	private void OnNewFriend(Friendlist.Friend f)
	{
		AddToScore(ADD_FRIENDS,friendsToAdd);
	}
	
	private void OnWonMatch()
	{
		AddToScore(WIN_MATCHES,matchesToWin);
	}
	
	private void OnNewScore(int score)
	{
		AddToScore(GET_POINTS,pointsToGet,score);
	}
	
	private void OnNewSceneUnlocked(SceneID id)
	{
		if(showDebug) Debug.Log("OnNewSceneUnlocked("+Enum.GetName(typeof(SceneID),id)+") unlocked="+LocalPlayer.IsLevelUnlocked(id));
		// Rescue progress follows the scene reached: singleplayer scene N gives N/6 of 100 (scene
		// 3 gives 50), and the multiplayer scene jumps straight to 100.
		switch(id)
		{
			case SceneID.LocalMultiplayerScene1:
				SetScore(RESCUE_KNIGHTS,100);
				break;
			case SceneID.LocalSingleplayerScene1:
				SetScore(RESCUE_KNIGHTS,100f/6f);
				break;
			case SceneID.LocalSingleplayerScene2:
				SetScore(RESCUE_KNIGHTS,100f*2f/6f);
				break;
			case SceneID.LocalSingleplayerScene3:
				SetScore(RESCUE_KNIGHTS,100f*3f/6f);
				break;
			case SceneID.LocalSingleplayerScene4:
				SetScore(RESCUE_KNIGHTS,100f*4f/6f);
				break;
			case SceneID.LocalSingleplayerScene5:
				SetScore(RESCUE_KNIGHTS,100f*5f/6f);
				break;
			case SceneID.LocalSingleplayerScene6:
				SetScore(RESCUE_KNIGHTS,100f);
				break;
		}
	}
	
	private void OnBoughtItem(ItemCategory cat, ItemLabels label)
	{
		AddToScore(BUY_ITEMS,itemsToBuy);
	}
	
	private void OnCollectedCoins(int count)
	{
		AddToScore(COLLECT_GEMS,gemsToCollect,count);
	}
	
	/// <summary>
	/// added defaults to one unit; for scores and coins it carries the event's amount, e.g. a score
	/// of 12500 against 50000 adds 25 percent.
	/// </summary>
	private void AddToScore(string id, int maximum, int added = 1)
	{
		if(showDebug) Debug.Log("Update Achievement "+id+" with maximum "+maximum);
		Social.LoadAchievements((result) =>
		{ 
			bool found = false;
			if(showDebug) Debug.Log("Loaded existing Achievements:"); 
			foreach (IAchievement a in result)
			{
				if(showDebug) Debug.Log(a.id+" "+a.percentCompleted);
			}
			
			foreach (IAchievement a in result)
			{ 
				if (a.id == id)
				{
					found=true;
					if(showDebug) Debug.Log("Report new progress for Achievement "+id+" : "+100.0/maximum);
					// Completed achievements are left untouched, so they are not reported again
					// and do not pay coins twice.
					if(a.percentCompleted<100)
					{
						// Old percent plus added*100/maximum, capped at 100: with 10 friends
						// needed, 90 plus one friend gives 100 and pays gemsPerUnlock.
						double newScore=Mathf.Min(100,(float)(a.percentCompleted)+added*100.0f  / maximum);
						if(newScore >= 100 && a.percentCompleted<100) LocalPlayer.Coins+=gemsPerUnlock;
						
						Social.ReportProgress(id,newScore,(bool success)=>{
								if (!success) { Debug.LogError("Achievement progress could not be saved"); }
							});
					}
					break;
				}
			}
			
			// A missing entry starts at the step value itself; this path does not cap at 100 and
			// pays no coins.
			if(!found)
			{
				if(showDebug) Debug.Log("Achievement not found, create new");
				Social.ReportProgress(id,added*100.0 / maximum,(bool success)=>{
						if (!success) { Debug.LogError("Achievement progress could not be saved"); }
					});
			}
		});
	}
	
	private void SetScore(string id, float score)
	{
		Social.LoadAchievements((result) =>
		{ 
			bool found = false;
			if(showDebug) Debug.Log("Loaded existing Achievements:"); 
			foreach (IAchievement a in result)
			{
				if(showDebug) Debug.Log(a.id+" "+a.percentCompleted);
			}
			
			foreach (IAchievement a in result)
			{ 
				if (a.id == id)
				{
					found=true;
					
					if(a.percentCompleted<100)
					{
						// Taking the max with the stored value keeps progress from dropping when
						// an earlier scene is unlocked again.
						float newScore=Mathf.Max(score,(float)a.percentCompleted);			
						double finalScore=Mathf.Min(100,newScore);
						Social.ReportProgress(id,finalScore,(bool success)=>{
								if (!success) { Debug.LogError("Achievement progress could not be saved"); }
							});
					}
					break;
				}
			}
			
			if(!found)
			{
				if(showDebug) Debug.Log("Achievement not found, create new");
				Social.ReportProgress(id,Mathf.Min(100,score),(bool success)=>{
						if (!success) { Debug.LogError("Achievement progress could not be saved"); }
					});
			}
		});
	}
}
