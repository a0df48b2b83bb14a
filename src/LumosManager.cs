/*
 * Routes Unity's Social API through Lumos and logs the local player in. Start claims the
 * singleton, installs LumosSocial as Social.Active and, for an existing profile, calls Init. Init
 * and CreatePlayer run their step at once when Lumos is ready, or else queue it on Lumos.OnReady.
 * Authentication falls back to registration when the profile was never registered, and a
 * successful registration seeds the achievement ids with zero progress.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

public class LumosManager : MonoBehaviour {

	public static LumosManager Instance {get; private set;}

	public bool showDebugLog=true;
		
	void Start () {
	
		if (Instance == null) 
		{
			Instance=this;
		}
		else 
		{
			Destroy(gameObject);
			return;
		}

		if(showDebugLog) Lumos.OnReady+=delegate{Debug.Log("Lumos.OnReady()");};

		if(showDebugLog) Debug.Log("LumosManager.Start() Set Social platform");
		// From here on, Social calls, including AchievementsManager's, go to Lumos.
		Social.Active=new LumosSocial();

		if(LocalPlayer.ExistsPlayerData)
		{
			Init();
		}
	}
	
	void OnDestroy () {
		if (Instance == this) 
		{
			Instance = null; 
		}
	}
	
	
	public void Init()
	{
		if(showDebugLog) Debug.Log("LumosManager.Init()");
		if(Lumos.ready)
		{
			if(showDebugLog) Debug.Log("LumosManager.Init(): Lumos Ready");
			AuthenticateUser();
		}
		else
		{
			if(showDebugLog) Debug.Log("LumosManager.Init() : Lumos not Ready");
			Lumos.OnReady+=AuthenticateUser;
		}
	}
	
	public void CreatePlayer()
	{
		if(showDebugLog) Debug.Log("LumosManager.CreatePlayer()");
		if(Lumos.ready) 
		{
			RegisterUser();
		}
		else
		{
			Lumos.OnReady+=RegisterUser;
		}
	}	
	
	/// <summary>
	/// True only when Lumos is ready and the Social local user exists and is authenticated.
	/// </summary>
	public static bool IsReady()
	{
		return Lumos.ready 
		&& Social.localUser != null
		&& Social.localUser.authenticated;
	}
	
	public static void SubmitScore(int score, string leaderboard)
	{
		// Failures are logged regardless of showDebugLog.
		Social.ReportScore((long)score,leaderboard,(bool success)=>
		{
			if(success)
			{
				// Without an instance (e.g. after a scene change) success is not logged.
				if(Instance != null && Instance.showDebugLog) Debug.Log("MatchManager.SubmitLastScore(): success");
			}
			else
			{
				Debug.LogError("Submitting Score failed");
			}
		});
	}
	
	private void RegisterUser()
	{
		if(showDebugLog) Debug.Log("LumosManager.RegisterUser()");
        // Credentials are the locally stored ID and Password; AuthenticateUser presents the same
        // values later.
        LumosUser newUser = new LumosUser(LocalPlayer.ID, LocalPlayer.Password);
        LumosSocial.RegisterUser(newUser, delegate (bool success)
        {
            if(success) 
			{
				if(showDebugLog) Debug.Log("Registered and authenticated, assigned as Social.localUser="+Social.localUser.userName+" with syncID "+Social.localUser.id);
                // With this flag set, later AuthenticateUser calls log in instead of registering
                // again.
                LocalPlayer.LumosRegistered = true;
                newUser.UpdateInfo(LocalPlayer.Name, null, null, null, null, null);
					// Each achievement id starts at 0 percent right after registration; null means
					// no callback.
					Social.ReportProgress(AchievementsManager.ADD_FRIENDS,0,null); 
					Social.ReportProgress(AchievementsManager.WIN_MATCHES,0,null); 
					Social.ReportProgress(AchievementsManager.COLLECT_GEMS,0,null); 
					Social.ReportProgress(AchievementsManager.GET_POINTS,0,null); 
					Social.ReportProgress(AchievementsManager.BUY_ITEMS,0,null); 
					Social.ReportProgress(AchievementsManager.RESCUE_KNIGHTS,0,null); 
			}
			else if(showDebugLog) Lumos.LogError("Unable to register user");
        });
	}
	
	private void GetNameOfPlayerIOUser(string id, Action<IUserProfile[]> callback)
	{
		// Drops the first six characters; string.Remove throws if id is shorter than six.
		id=id.Remove(0,6);
		Social.LoadUsers(new string[]{id},callback);
	}
	
	private void AuthenticateUser()
	{
		if(showDebugLog) Debug.Log("LumosManager.AuthenticateUser()");
		if(LocalPlayer.LumosRegistered)
		{
			LumosUser user=new LumosUser(LocalPlayer.ID,LocalPlayer.Password);
	        user.Authenticate(delegate(bool success)
	        {
	            if (success) 
				{
					if(showDebugLog) Debug.Log("Lumos: Authenticated, assigned as Social.localUser="+Social.localUser.userName+" with syncID "+Social.localUser.id);
				}
				else if(showDebugLog) Debug.LogError("Lumos: Failed to authenticate user '" + LocalPlayer.ID + "'");
	        });
		}
		else
		{
			if(showDebugLog) Debug.LogWarning("Lumos: Tried to authenticate unregistered user, trying to register him");
			RegisterUser();
		}
	}
}
