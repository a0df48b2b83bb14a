/*
 * Pages through a social-platform leaderboard on two parallel rows of text meshes, one for names
 * and one for scores, with one page holding as many entries as there are rows. Refresh creates the
 * leaderboard once and loads its scores asynchronously. The Show methods then set the page,
 * clamped by the Page setter, and call UpdateEntries, which loads the user profiles for that page
 * and fills the rows in its callback. The updating flag spans that profile load, so buttons can
 * disable themselves through IsLeaderboardUpdating.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SimpleLeaderboard : MonoBehaviour
{
	public string leaderboardID;
	public bool showDebugLog = true;
	public TextMesh[] nameTextMeshes;
	public TextMesh[] scoreTextMeshes;
	public bool showRank = true;

	public int scoreLimit = int.MaxValue;

	public bool showDefaultStringWhenLoading = true;
	public string defaultStringName = "loading...";
	public string defaultStringScore = string.Empty;

	public Material defaultMaterial;
	public Material playerScoreMaterial;

	private int page = 0;

	/// <summary>
	/// Every assignment is clamped: with 5 rows and 12 scores MaxPage is 2, so Page = 3 stores 2
	/// and Page = -1 stores 0.
	/// </summary>
	private int Page
	{
		get
		{
			return page;
		}
		set
		{
			if (value < 0)
			{
				page = 0;
			}
			else if (value > MaxPage())
			{
				page = MaxPage();
			}
			else
			{
				page = value;
			}
		}
	}

	/// <summary>
	/// Gives the last valid page index as ceil(scores / rows) - 1, never below 0. For example, 12
	/// scores on 5 rows give ceil(2.4) - 1 = 2, and it is 0 before any scores are loaded.
	/// </summary>
	private int MaxPage()
	{
		if (leaderboard != null	&& leaderboard.scores != null)
		{
			return Mathf.Max(0, Mathf.CeilToInt(leaderboard.scores.Length / (float)nameTextMeshes.Length) - 1);
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Stays null until the first Refresh, and the Show methods and IsLeaderboardUpdating read it
	/// directly, so they need Refresh to have run first.
	/// </summary>
	private ILeaderboard leaderboard;

	/**
	 * loads the first page of the leaderboard.
	 * call Refresh before
	 */
	public void ShowFirstLeaderboardEntries()
	{
		if (leaderboard.loading && showDebugLog)
		{
			Debug.LogWarning("SimpleLeaderboard.ShowFirstLeaderboardEntries(): Called while Updating!");
		}
		Page = 0;
		if(showDebugLog)
			Debug.Log("SimpleLeaderboard.ShowFirstLeaderboardEntries(Page=" + Page + "/" + MaxPage() + ")");
		UpdateEntries();
	}

	/**
	 * loads the page with the local user result on it.
	 * call Refresh before
	 */
	public void ShowLeaderboardEntriesWithLocalUser()
	{
		if (leaderboard.loading && showDebugLog)
		{
			Debug.LogWarning("SimpleLeaderboard.ShowLeaderboardEntriesWithLocalUser(): Called while Updating!");
		}
		// GetLocalUserScoreID returns -1 when the user has no entry; integer division of -1 by the
		// row count gives 0, so that case lands on page 0, and with 5 rows index 7 lands on page
		// 1.
		int index = GetLocalUserScoreID();
		if (index > leaderboard.scores.Length)
			index = leaderboard.scores.Length - 1;
		Page = index / scoreTextMeshes.Length;
		if(showDebugLog)
			Debug.Log("SimpleLeaderboard.ShowLeaderboardEntriesWithIndex(Page=" + Page + "/" + MaxPage() + ")");
		UpdateEntries();
	}

	/**
	 * load the next page of the leaderboard.
	 * call Refresh before
	 */
	public void ShowNextLeaderboardEntries()
	{
		if (leaderboard.loading && showDebugLog)
		{
			Debug.LogWarning("SimpleLeaderboard.ShowNextLeaderboardEntries(): Called while updating leaderboard!");
		}
		Page++;
		if(showDebugLog)
			Debug.Log("SimpleLeaderboard.ShowNextLeaderboardEntries(Page=" + Page + "/" + MaxPage() + ")");
		UpdateEntries();
	}

	/**
	 * loads the prev page of the leaderboard
	 * call Refresh before
	 */
	public void ShowPreviousLeaderboardEntries()
	{
		if (leaderboard.loading && showDebugLog)
		{
			Debug.LogWarning("SimpleLeaderboard.ShowPreviousLeaderboardEntries(): Called while updating leaderboard!");
		}
		Page--;
		if(showDebugLog)
			Debug.Log("SimpleLeaderboard.ShowPreviousLeaderboardEntries(Page=" + Page + "/" + MaxPage() + ")");
		UpdateEntries();
	}

	/**
	 * request a (new) leaderboard
	 */
	public void Refresh(System.Action<bool> callback)
	{
		if (leaderboard == null)
		{
			// Created once and reused, so later calls only reload scores; the range starts at 0
			// with a count of int.MaxValue.
			leaderboard = Social.CreateLeaderboard();
			leaderboard.id = leaderboardID;
			leaderboard.range = new Range(0, int.MaxValue);
		}
		if (leaderboard.loading)
		{
			Debug.LogWarning("SimpleLeaderboard.Refresh(): Called while updating leaderboard!");
		}
		if(showDebugLog)
			Debug.Log("SimpleLeaderboard.Refresh(): Loading Scores...");
		// The rows show placeholders while the scores load, and nothing here redraws them
		// afterwards, so the caller's callback must show a page, as the refresh button does with
		// ShowFirstLeaderboardEntries.
		if(showDefaultStringWhenLoading)
			SetDefaultString();
		// Returns at once; the callback receives whether loading succeeded and passes that on to
		// the caller's callback, if one is given.
		leaderboard.LoadScores(delegate(bool result) {
			if(showDebugLog)
				Debug.Log("SimpleLeaderboard.Refresh() finished, success=" + result);
			if (callback != null)
			{
				callback(result);
			}
		});
	}
	
	/**
	 * whether the current page is not the last page
	 */
	public bool MoreEntriesAvailable()
	{
		return Page < MaxPage();
	}
	
	/**
	 * whether the current page is not the first page
	 */
	public bool PreviousEntriesAvailable()
	{
		return Page > 0;
	}
	
	/**
	 * true if any updating function is called
	 */
	public bool IsLeaderboardUpdating()
	{
		return leaderboard.loading || updating;
	}
	
	/**
	 * if the local user has a score, this score should have
	 * a ranking
	 */
	public bool IsLocalUserScoreAvailable()
	{
		return leaderboard != null && GetLocalUserScoreID() != -1;
	}
	
	/**
	 * true if any entries were loaded
	 */
	public bool IsLeaderboardAvailable()
	{
		return leaderboard != null && leaderboard.scores != null;
	}

	/// <summary>
	/// True from the start of UpdateEntries until its profile callback has filled the rows, or at
	/// once if there are no scores.
	/// </summary>
	private bool updating;
	
	private void Start()
	{
		if (nameTextMeshes.Length != scoreTextMeshes.Length)
		{
			Debug.LogError("SimpleLeaderboard.Start(): nameTextMeshes.length != scoreTextMeshes.length!");
		}
	}

	/**
	 * returns the index of the local user entry
	 */
	private int GetLocalUserScoreID()
	{
		if (leaderboard == null || leaderboard.scores == null)
		{
			return -1;
		}
		else
		{
			for (int i = 0; i < leaderboard.scores.Length; i++)
			{
				if (leaderboard.scores[i].userID == Social.localUser.id)
				{
					return i;
				}
			}
			return -1;
		}
	}

	/**
	 * loops from firstScoreIndex to firstScoreIndex + numberOfIndexes - 1
	 * and returns all userIDs of the scores it found
	 */
	private string[] GetIdsOfScores(int firstScoreIndex, int numberOfIndexes)
	{
		string[] playerIDs = new string[numberOfIndexes];
		for (int i = 0; i < numberOfIndexes; i++)
		{
			playerIDs[i] = leaderboard.scores[i + firstScoreIndex].userID;
		}
		return playerIDs;
	}

	/**
	 * loads the text meshes to the score
	 */
	private void UpdateEntries()
	{
		if(showDebugLog)
			Debug.Log("SimpleLeaderboard.UpdateEntries(Page=" + Page + "/" + MaxPage() + ")");
		// Cleared in the LoadUsers callback, or at once when there are no scores.
		updating = true;
		if (leaderboard == null || leaderboard.scores == null)
		{
			for (int i = 0; i < scoreTextMeshes.Length; i++)
			{
				nameTextMeshes[i].text = string.Empty;
				scoreTextMeshes[i].text = string.Empty;
			}
			updating = false;
		}
		else
		{
			int len = scoreTextMeshes.Length;
			// On the last page the count shrinks: with 12 scores, 5 rows and page 2, 10 + 5 > 12,
			// so len = 12 % 5 = 2 entries.
			if (Page * scoreTextMeshes.Length + len > leaderboard.scores.Length)
			{
				len = leaderboard.scores.Length % scoreTextMeshes.Length;
			}
			// The callback pairs result[i] with the score at the page offset plus i, which assumes
			// profiles come back in the order of the requested ids.
			Social.LoadUsers(GetIdsOfScores(Page * scoreTextMeshes.Length, len), delegate(IUserProfile[] result) {
				if(showDebugLog)
					Debug.Log("Social.UpdateEntries(): result.length=" + result.Length);
				if (showDebugLog) {
					foreach(var r in result) {
						Debug.Log("Got Player Profile from syncID " + r.id + ", name='" + r.userName + "'");
					}
				}
				int i = 0;
				for (; i < result.Length; i++)
				{
					if(showRank)
						nameTextMeshes[i].text = leaderboard.scores[Page * scoreTextMeshes.Length + i].rank.ToString() + ". " + result[i].userName;
					else
						nameTextMeshes[i].text = result[i].userName;
					scoreTextMeshes[i].text = leaderboard.scores[Page * scoreTextMeshes.Length + i].value.ToString();
					// Materials are only switched when both are assigned; the local user's row
					// gets playerScoreMaterial and every other row gets the default.
					if (playerScoreMaterial != null && defaultMaterial != null) {
						if (result[i].id == Social.localUser.id) {
							nameTextMeshes[i].renderer.material = playerScoreMaterial;
							scoreTextMeshes[i].renderer.material = playerScoreMaterial;
						} else {
							nameTextMeshes[i].renderer.material = defaultMaterial;
							scoreTextMeshes[i].renderer.material = defaultMaterial;
						}
					}
				}
				// Rows beyond the returned profiles are blanked, for example rows 2 to 4 on a last
				// page of 2 entries.
				for (; i < scoreTextMeshes.Length; i++)
				{
					nameTextMeshes[i].text = string.Empty;
					scoreTextMeshes[i].text = string.Empty;
				}
				updating = false;
			});
		}
	}

	/// <summary>
	/// Puts the loading placeholders in every row and resets each row to defaultMaterial when one
	/// is set.
	/// </summary>
	private void SetDefaultString()
	{
		foreach (TextMesh tm in nameTextMeshes)
		{
			tm.text = defaultStringName;
			if (defaultMaterial != null)
				tm.renderer.material = defaultMaterial;
		}
		foreach (TextMesh tm in scoreTextMeshes)
		{
			tm.text = defaultStringScore;
			if (defaultMaterial != null)
				tm.renderer.material = defaultMaterial;
		}
	}
}
