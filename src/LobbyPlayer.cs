/*
 * Holds one lobby entry: ID and name are fixed at construction, and visibility changes only
 * through SetVisible.
 */
using UnityEngine;

public class LobbyPlayer
{
    public string playerID
    {
        get;
        private set;
    }
    public string name
    {
        get;
        private set;
    }
    public bool visible
    {
        get;
        private set;
    }

    /// <summary>
    /// Starts false in the constructor and is publicly writable.
    /// </summary>
    public bool busy;

    public LobbyPlayer(string playerID, string name, bool visible)
    {
        this.playerID = playerID;
        this.name = name;
        this.visible = visible;
        this.busy = false;
    }

    public void SetVisible(bool val)
    {
        this.visible = val;
    }
}
