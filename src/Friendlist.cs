using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saves a list of friends in PlayerPrefs.
/// Since no PlayerIO is used this is not secure, but for troll detection only,
/// and all trolls can cheat into friendlist trough enough effort, because it is an mobile app.
/// </summary>
public class Friendlist : MonoBehaviour 
{
	public static event Action<Friend> OnAddedNewFriend;

    private const string NUMFRIENDS = "friendlist_numFriends"; 
	private const string FRIENDPREFIX = "friendlist_id_";
    private const string FRIENDNAMEPREFIX = "friendlist_name_";

    private const string NO_NAME = "%noname%";

	/// <summary>
	/// Friend count stored in PlayerPrefs; negative values are saved as 0.
	/// </summary>
	private static int NumFriends
	{
		get { return PlayerPrefs.GetInt(NUMFRIENDS, 0); }
		set { PlayerPrefs.SetInt(NUMFRIENDS, value >= 0 ? value : 0); }
	}
	
	private static List<Friend> friends;

    private void Awake()
    {
        // The static list is rebuilt from PlayerPrefs on every Awake, so the last Awake's load
        // wins.
        friends = new List<Friend>();
        
        for (int i = 0; i < NumFriends; i++)
			friends.Add(new Friend(GetFriendName(i), GetFriendID(i)));
    }

    public static bool IsFriend(string id)
	{
        // Only logs when the list is missing; the loop below then throws NullReferenceException.
        if (friends == null)
        {
            Debug.LogError("Attach Friendlist to a gameobject to initialize the friend list before calling IsFriend()!");
        }

		foreach(Friend f in friends)
			if (f.id == id)
				return true;
        
		return false;
	}

    public static void AddFriend(string id, string name)
    {
        if (IsFriend(id) == false)
        {
            friends.Add(new Friend(name, id));

            // The current count is the next free slot: with 3 friends the new one goes to index 3,
            // and the count then becomes 4.
            SetFriendID(NumFriends, id);
            SetFriendName(NumFriends, name);
            NumFriends++;
			
			if (OnAddedNewFriend != null)
				OnAddedNewFriend(new Friend(name, id));
        }
    }

    public static void Clear()
    {
        // Only resets the count; the per-index id and name entries stay in PlayerPrefs and are
        // overwritten by later adds.
        NumFriends = 0;
        friends.Clear();
    }

    public static List<Friend> GetFriendlist()
    {
        return friends;
    }

	/// <summary>
	/// Adds a friend if not yet there using an empty name.
	/// Remember to set the name later.
	/// </summary>
	/// <param name="id"></param>
	public static void AddFriend(string id)
	{
        // Stores the NO_NAME marker, which is also what GetFriendName returns for a missing entry.
        AddFriend(id, NO_NAME);
	}
	
    /// <summary>
    /// Removes a friend and reorganices friend list.
    /// Complexity: O(N)
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static bool RemoveFriend(string id)
    {
        bool result = false;

        // search matching id in index and remove it
        int index = 0;
        for(index = 0; index < friends.Count; index++)
        {
            if (friends[index].id == id)
            {
                result = true;
                break;
            }
        }

        if (result)
        {
            friends.RemoveAt(index);

            // Starting at the removed index, each later friend moves down one slot; the old last
            // slot stays in PlayerPrefs but falls outside NumFriends.
            for(; index < friends.Count; index++)
            {
                // copy all later ids and names one index backwards
                SetFriendID(index, friends[index].id);
                SetFriendName(index, friends[index].name);
            }

            NumFriends = friends.Count;
        }

        // return result
        return result;
    }

    private static string GetFriendID(int index)
    {
        // A missing id reads back as an empty string.
        return PlayerPrefs.GetString(FRIENDPREFIX + index, string.Empty);
    }

    private static void SetFriendID(int index, string id)
    {
        PlayerPrefs.SetString(FRIENDPREFIX + index, id);
    }

    private static string GetFriendName(int index)
    {
        return PlayerPrefs.GetString(FRIENDNAMEPREFIX + index, NO_NAME);
    }

    private static void SetFriendName(int index, string name)
    {
        PlayerPrefs.SetString(FRIENDNAMEPREFIX + index, name);
    }

    public class Friend
    {
        public readonly string name;
        public readonly string id;

        public Friend(string name, string id)
        {
            this.name = name;
            this.id = id;
        }

        public void Remove()
        {
            Friendlist.RemoveFriend(this.id);
        }
    }
}
