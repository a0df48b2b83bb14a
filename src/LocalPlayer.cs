/*
 * Stores the local player's profile as static properties over PlayerPrefs. Unlock flags, coins,
 * payment counters, reward flags and the nag counter use plain PlayerPrefs, while score, match
 * counts, name, id, password, several flags and colour go through EncryptedPlayerPrefs. Create
 * writes a complete fresh profile, marks it as existing and then calls the PlayerIO and Unibill
 * managers and GameStarter, so those run against saved data. Awake, on the component, wipes all
 * prefs and returns to the init scene when the corruption check fires.
 */
using UnityEngine;
using System;

public class LocalPlayer : MonoBehaviour
{
	private const string PLAYEREXISTS="existsplayerdata";
	private const string PLAYERSCORE="score";
	private const string PLAYERMATCHES="matches";
	private const string PLAYERWONMATCHES="won_matches";
	private const string PLAYERCOINS="coins";
	private const string PLAYERNAME="name";
	private const string PLAYERPASSWORD="password";
	private const string PLAYERRECEIVEDWELCOMEGIT="welcomeGift";
	private const string PLAYERCOLOR_R="PlayerColorR";
	private const string PLAYERCOLOR_G="PlayerColorG";
	private const string PLAYERCOLOR_B="PlayerColorB";
	private const string PLAYERID="playerID";
	private const string PLAYERIOREGISTERED="registeredAtPlayerIO";	
	private const string PLAYERDATAREGISTERED="registeredPlayerData";
	private const string BOUGHTFULLGAME="boughtFullGame";
	
	/// <summary>
	/// All three payment keys hold the same string, so the three UnibillPaymentsItem properties
	/// read and write one stored value.
	/// </summary>
	private const string PLAYERCOINSUNIBILL1="unibillpayments";
	private const string PLAYERCOINSUNIBILL2="unibillpayments";
	private const string PLAYERCOINSUNIBILL3="unibillpayments";
	
	private const string PLAYEDTUTORIAL="tutorial";
	private const string GAMESWITHOUTNAG="GAMESWITHOUTNAG";
	private const string SEENINTRO="SEENINTRO";
	/// <summary>
	/// Prefixed to an achievement id to form one flag key per reward.
	/// </summary>
	const string REWARDCOLLECTED_PREFIX="COLLECTEDREWARD";
	
	public const string PLAYER_INVALID_NAME="invalid";
	public const string PLAYER_INVALID_PASSWORD="invalid";
	
	private const int DEF_EXISTS_PLAYERDATA=0;
	private const int DEF_PLAYEDMATCHES=0;
	private const int DEF_WONMATCHES=0;
	private const int DEF_TOTALSCORE=0;
	private const int DEF_RECEIVED_WELCOME_GIFT=0;
	private const int DEF_COINS=0;
	/// <summary>
	/// Returned by GamesWithoutNag when the key has never been written, and written by Create.
	/// </summary>
	private const int DEF_GAMESWITHOUTNAG=30;
	
	public static System.Action playerCreatedCallback;
	
	public bool showDebugLog=true;
	
	void Awake()
	{
		if(showDebugLog)Debug.Log ("LocalPlayer.Awake(), ExistingPlayerData="+ExistsPlayerData);
		// The check runs only for an existing profile; on corruption DeleteAll removes every
		// PlayerPrefs key, including level unlocks and reward flags.
		if(ExistsPlayerData && IsDataCorrupted())
		{
			Debug.LogError("Data has been corrupted, resetted playerdata!");
			PlayerPrefs.DeleteAll();
			SceneLoader.Instance.LoadScene(SceneID.InitScene);
		}
	}
	
	public static void Create(string name)
	{
		Name=name;
		TotalScore=0;
		Coins=0;
		PlayedMatches=0;
		WonMatches=0;
		HasPlayedTutorial=false;
		HasUnlockedFullGame=false;
		HasReceivedWelcomeGift=false;
		Color=RandomColor();
		Password=GeneratePassword();
		UnibillPaymentsItem1=0;
		UnibillPaymentsItem2=0;
		UnibillPaymentsItem3=0;
		GamesWithoutNag=DEF_GAMESWITHOUTNAG;
		
		// Six soldier slots: slot 0 carries the player's name, slots 1 to 5 start dead.
		for(int i=0;i<6;i++)
		{
			Soldier.Create(i);
			if(i==0) Soldier.SaveName(0,name);
			else Soldier.SaveDead(i,true);
		}
		
		// Casting each index assumes SceneID values run from 0 to count-1; every scene is unlocked
		// first, then the six singleplayer scenes are locked again below.
		for(int i=0;i<Enum.GetValues(typeof(SceneID)).Length;i++)
		{
			SetLevelUnlocked((SceneID)i,true);
		}
		
		SetLevelUnlocked(SceneID.LocalSingleplayerScene1,false);
		SetLevelUnlocked(SceneID.LocalSingleplayerScene2,false);
		SetLevelUnlocked(SceneID.LocalSingleplayerScene3,false);
		SetLevelUnlocked(SceneID.LocalSingleplayerScene4,false);
		SetLevelUnlocked(SceneID.LocalSingleplayerScene5,false);
		SetLevelUnlocked(SceneID.LocalSingleplayerScene6,false);
		
		// Set before the calls below, since GameStarter.TryToStartGame proceeds only when
		// ExistsPlayerData is true.
		ExistsPlayerData=true;
		PlayerIOManager.Instance.CreatePlayer();
		UnibillManager.Instance.CreatePlayer();
		
		GameStarter.Instance.TryToStartGame();
	}
	
	private static string GeneratePassword()
	{
		// Format N yields 32 hex digits without hyphens.
		return System.Guid.NewGuid().ToString("N");
	}
	
	private static string GenerateID()
	{
		return System.Guid.NewGuid().ToString("N");
	}
	
	public static bool IsLevelUnlocked(SceneID levelName)
	{
		// Key is "unlocked_" plus the enum member name, so renaming a member loses its saved flag;
		// absent keys read as locked.
		return PlayerPrefs.GetInt ("unlocked_"+Enum.GetName(typeof(SceneID),levelName), 0) == 1;
	}
	
	public static void SetLevelUnlocked(SceneID levelName, bool unlocked)
	{
		if (unlocked) 
		{
			PlayerPrefs.SetInt ("unlocked_"+Enum.GetName(typeof(SceneID),levelName), 1);
		} 
		else 
		{
			PlayerPrefs.SetInt ("unlocked_"+Enum.GetName(typeof(SceneID),levelName), 0);
		}
	}
	
	/// <summary>
	/// The flag stays set once written; nothing in this class clears it.
	/// </summary>
	public static void SetRewardCollected(string achievementID)
	{
		PlayerPrefs.SetInt (REWARDCOLLECTED_PREFIX+achievementID, 1);
	}
	
	public static bool GetRewardCollected(string achievementID)
	{
		return 1==PlayerPrefs.GetInt (REWARDCOLLECTED_PREFIX+achievementID, 0);
	}
	
	/// <summary>
	/// A missing key reads as 30; negative writes are stored as 0.
	/// </summary>
	public static int GamesWithoutNag
	{
		get
		{
			return PlayerPrefs.GetInt(GAMESWITHOUTNAG,DEF_GAMESWITHOUTNAG);
		}
		set
		{
			if(value<0)
			{
				PlayerPrefs.SetInt(GAMESWITHOUTNAG,0);
			}
			else
			{
				PlayerPrefs.SetInt(GAMESWITHOUTNAG,value);
			}
		}
	}
	
	/// <summary>
	/// Plain PlayerPrefs with no explicit default, so a missing key reads as 0; negative values are
	/// stored as 0, so spending more than the balance leaves zero.
	/// </summary>
	public static int Coins 
	{
		get 
		{
			return PlayerPrefs.GetInt(PLAYERCOINS);
		}
		set 
		{ 
			if(value<0)
			{
				PlayerPrefs.SetInt (PLAYERCOINS, 0);
			}
			else
			{
				PlayerPrefs.SetInt (PLAYERCOINS, value); 
			}
		}
	}
	
	private static int UnibillPaymentsItem1 
	{
		get 
		{
			return PlayerPrefs.GetInt(PLAYERCOINSUNIBILL1);
		}
		set 
		{ 
			PlayerPrefs.SetInt (PLAYERCOINSUNIBILL1, value); 			
		}
	}
	
	private static int UnibillPaymentsItem2 
	{
		get 
		{
			return PlayerPrefs.GetInt(PLAYERCOINSUNIBILL2);
		}
		set 
		{ 
			PlayerPrefs.SetInt (PLAYERCOINSUNIBILL2, value); 			
		}
	}
	
	private static int UnibillPaymentsItem3 
	{
		get 
		{
			return PlayerPrefs.GetInt(PLAYERCOINSUNIBILL3);
		}
		set 
		{ 
			PlayerPrefs.SetInt (PLAYERCOINSUNIBILL3, value); 			
		}
	}
	
	/// <summary>
	/// Indices 0 to 2 select a counter and other indices only log; because the three keys match,
	/// every valid index adds to the same total.
	/// </summary>
	public static void AddUnibillPayment(int itemIndex, int value)
	{
		switch(itemIndex)
		{
			case 0:
				UnibillPaymentsItem1+=value;
				break;
			case 1:
				UnibillPaymentsItem2+=value;
				break;
			case 2:
				UnibillPaymentsItem3+=value;
				break;
			default:
				Debug.LogError("LocalPLayer.AddUnibillPayment("+itemIndex+","+value+") invalid index!");
				break;
		}
	}
	
	/// <summary>
	/// Unlike AddUnibillPayment, an invalid index throws after logging.
	/// </summary>
	public static int GetUnibillPayments(int itemIndex)
	{
		switch(itemIndex)
		{
			case 0:
				return UnibillPaymentsItem1;
			case 1:
				return UnibillPaymentsItem2;
			case 2:
				return UnibillPaymentsItem3;
			default:
				Debug.LogError("LocalPLayer.GetUnibillPayments("+itemIndex+") invalid index!");
				throw new System.Exception("LocalPLayer.GetUnibillPayments("+itemIndex+") invalid index!");
		}
	}
	
	/// <summary>
	/// Negative values are clamped to 0 before storing; PlayedMatches and WonMatches do the same.
	/// </summary>
	public static int TotalScore 
	{
		get 
		{
			return EncryptedPlayerPrefs.GetInt(PLAYERSCORE,DEF_TOTALSCORE);
		}
		set 
		{ 
			if(value<0) value=0;
			EncryptedPlayerPrefs.SetInt (PLAYERSCORE, value); 
		}
	}
	
	public static int PlayedMatches
	{
		get 
		{
			return EncryptedPlayerPrefs.GetInt(PLAYERMATCHES,DEF_PLAYEDMATCHES);
		}
		set 
		{ 
			if(value<0) value=0;
			EncryptedPlayerPrefs.SetInt (PLAYERMATCHES, value); 
		}
	}
	
	public static int WonMatches
	{
		get 
		{
			return EncryptedPlayerPrefs.GetInt(PLAYERWONMATCHES,DEF_WONMATCHES);
		}
		set 
		{ 
			if(value<0) value=0;
			EncryptedPlayerPrefs.SetInt (PLAYERWONMATCHES, value); 
		}
	}
	
	/// <summary>
	/// Name, ID and Password are encrypted strings; LumosManager reads ID and Password as login
	/// credentials.
	/// </summary>
	public static string Name
	{
		get
		{
			return EncryptedPlayerPrefs.GetString(PLAYERNAME);
		}
		set
		{
			EncryptedPlayerPrefs.SetString(PLAYERNAME,value);
		}
	}
	
	public static string ID
	{
		get
		{
			return EncryptedPlayerPrefs.GetString(PLAYERID);
		}
		set
		{
			EncryptedPlayerPrefs.SetString(PLAYERID,value);
		}
	}
	
	public static string Password
	{
		get
		{
			return EncryptedPlayerPrefs.GetString(PLAYERPASSWORD);
		}
		set
		{
			EncryptedPlayerPrefs.SetString(PLAYERPASSWORD,value);
		}
	}
	
	/// <summary>
	/// Stored as 1 or 0, and any other stored number reads as false; the flag properties below
	/// follow the same pattern.
	/// </summary>
	public static bool HasReceivedWelcomeGift
	{
		get
		{
			return 1==EncryptedPlayerPrefs.GetInt(PLAYERRECEIVEDWELCOMEGIT);
		}
		set
		{
			if(value)
			{
				EncryptedPlayerPrefs.SetInt(PLAYERRECEIVEDWELCOMEGIT,1);
			}
			else
			{
				EncryptedPlayerPrefs.SetInt(PLAYERRECEIVEDWELCOMEGIT,0);
			}
		}
	}
	
	public static bool HasSeenIntro
	{
		get
		{
			return 1==EncryptedPlayerPrefs.GetInt(SEENINTRO);
		}
		set
		{
			if(value)
			{
				EncryptedPlayerPrefs.SetInt(SEENINTRO,1);
			}
			else
			{
				EncryptedPlayerPrefs.SetInt(SEENINTRO,0);
			}
		}
	}
	
	public static bool HasPlayedTutorial
	{
		get
		{
			return 1==EncryptedPlayerPrefs.GetInt(PLAYEDTUTORIAL);
		}
		set
		{
			if(value)
			{
				EncryptedPlayerPrefs.SetInt(PLAYEDTUTORIAL,1);
			}
			else
			{
				EncryptedPlayerPrefs.SetInt(PLAYEDTUTORIAL,0);
			}
		}
	}
	
	/// <summary>
	/// This flag passes an explicit default of 0 to GetInt.
	/// </summary>
	public static bool HasUnlockedFullGame
	{
		get
		{
			return 1==EncryptedPlayerPrefs.GetInt(BOUGHTFULLGAME,0);
		}
		set
		{
			if(value)
			{
				EncryptedPlayerPrefs.SetInt(BOUGHTFULLGAME,1);
			}
			else
			{
				EncryptedPlayerPrefs.SetInt(BOUGHTFULLGAME,0);
			}
		}
	}
	
	/// <summary>
	/// GameStarter and LumosManager read this to decide whether to start; Create sets it.
	/// </summary>
	public static bool ExistsPlayerData
	{
		get
		{
			return 1==EncryptedPlayerPrefs.GetInt(PLAYEREXISTS);
		}
		set
		{
			if(value)
			{	
				EncryptedPlayerPrefs.SetInt(PLAYEREXISTS,1);
			}
			else
			{
				EncryptedPlayerPrefs.SetInt(PLAYEREXISTS,0);
			}
		}
	}
	
	public static bool LumosRegistered
	{
		get
		{
			return 1==EncryptedPlayerPrefs.GetInt(PLAYERDATAREGISTERED);
		}
		set
		{
			if(value)
			{	
				EncryptedPlayerPrefs.SetInt(PLAYERDATAREGISTERED,1);
			}
			else
			{
				EncryptedPlayerPrefs.SetInt(PLAYERDATAREGISTERED,0);
			}
		}
	}
	
	public static bool PlayerIORegistered
	{
		get
		{
			return 1==EncryptedPlayerPrefs.GetInt(PLAYERIOREGISTERED);
		}
		set
		{
			if(value)
			{	
				EncryptedPlayerPrefs.SetInt(PLAYERIOREGISTERED,1);
			}
			else
			{
				EncryptedPlayerPrefs.SetInt(PLAYERIOREGISTERED,0);
			}
		}
	}
	
	/// <summary>
	/// Alpha is not stored; the three-argument Color constructor sets it to 1 on read.
	/// </summary>
	public static Color Color 
	{
		get 
		{
			float r=EncryptedPlayerPrefs.GetFloat(PLAYERCOLOR_R);
			float g=EncryptedPlayerPrefs.GetFloat(PLAYERCOLOR_G);
			float b=EncryptedPlayerPrefs.GetFloat(PLAYERCOLOR_B);
			return new Color(r,g,b);
		}
		set 
		{ 
			EncryptedPlayerPrefs.SetFloat(PLAYERCOLOR_R,value.r);
			EncryptedPlayerPrefs.SetFloat(PLAYERCOLOR_G,value.g);
			EncryptedPlayerPrefs.SetFloat(PLAYERCOLOR_B,value.b);
		}
	}
	
	private static Color RandomColor()
	{
		// Each channel comes from Random.value, in the range 0 to 1 inclusive.
		return new Color(UnityEngine.Random.value,UnityEngine.Random.value,UnityEngine.Random.value);
	}
	
	/// <summary>
	/// Returns true only when every listed entry reports corruption, since the checks are joined
	/// with &amp;&amp;; one intact entry makes the result false. The local named correct holds that
	/// corruption result.
	/// </summary>
	private static bool IsDataCorrupted()
	{
		bool correct=false;
		correct=(EncryptedPlayerPrefs.IsStringCorrupted(PLAYERSCORE)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYERMATCHES)
				&& EncryptedPlayerPrefs.IsIntCorrupted(BOUGHTFULLGAME)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYERWONMATCHES)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYERCOINS)
				&& EncryptedPlayerPrefs.IsStringCorrupted(PLAYERNAME)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYERRECEIVEDWELCOMEGIT)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYEREXISTS)
				&& EncryptedPlayerPrefs.IsFloatCorrupted(PLAYERCOLOR_B)
				&& EncryptedPlayerPrefs.IsFloatCorrupted(PLAYERCOLOR_G)
				&& EncryptedPlayerPrefs.IsFloatCorrupted(PLAYERCOLOR_R)
				&& EncryptedPlayerPrefs.IsStringCorrupted(PLAYERPASSWORD)
				&& EncryptedPlayerPrefs.IsStringCorrupted(PLAYERID)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYERCOINSUNIBILL1)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYERCOINSUNIBILL2)
				&& EncryptedPlayerPrefs.IsIntCorrupted(PLAYERCOINSUNIBILL3)
				);
		return correct;
	}
}
