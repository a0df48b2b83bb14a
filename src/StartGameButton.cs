using UnityEngine;
using System.Collections.Generic;

public class StartGameButton : Button
{
    public MatchMaker matchMaker;
    public MatchType matchType;
    public int numSoldiers;

    public Window[] soldierSelectorWindows;
    public Window[] unlockMoreSoldiersWindows;

    /// <summary>
    /// This flag indicates whether the button should prevent you from starting if you haven't unlocked enough soldier yet.
    /// If set to true, you need to defeat the previous level before you can play this one.
    /// </summary>
    public bool checkIfUnlocked;
    public SceneID sceneID;

    public GameObject lockIcon;

    public override void Start()
    {
        base.Start();

        // Online modes need no lock check; only offline levels get the lock icon.
        switch (matchType)
        {
            case MatchType.onlineFriendly:
                break;
            case MatchType.online:
                break;
            case MatchType.offlineSinglePlayer:
                if (checkIfUnlocked && !LocalPlayer.IsLevelUnlocked(sceneID))
                {
                    lockIcon.SetActive(true);
                    Clickable = false;
                }
                break;
            case MatchType.offlineMultiPlayer:
                // Local multiplayer scenes 3 and 6 unlock with single-player levels 3 and 6; other
                // scenes are never locked here.
                if (sceneID == SceneID.LocalMultiplayerScene3)
                {
                    if (!LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene3))
                    {
                        lockIcon.SetActive(true);
                        Clickable = false;
                        Debug.LogWarning("3");
                    }
                }

                if (sceneID == SceneID.LocalMultiplayerScene6)
                {
                    if (!LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene6))
                    {
                        lockIcon.SetActive(true);
                        Clickable = false;
                        Debug.LogWarning("6");
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Starts the game with specified TeamSelection
    /// </summary>
    public override void Click()
    {
        switch (matchType)
        {
            case MatchType.onlineFriendly:
                break;
            case MatchType.online:
                break;
            case MatchType.offlineSinglePlayer:
                // specified level is locked, need to play a level before that
                if (checkIfUnlocked && !LocalPlayer.IsLevelUnlocked(sceneID))
                {
                    Window.SwitchWindows("StartGameButton 4 " + gameObject.name, unlockMoreSoldiersWindows, true);
                }
                else
                {
                    // Default setup, overwritten below if the selection is skipped.
                    GameLogic.SetupGame("Player", 0, "Computer", 1, 0, numSoldiers);

                    SceneID[] sceneIDs = new SceneID[] 
                    { 
                        SceneID.LocalSingleplayerScene1,
                        SceneID.LocalSingleplayerScene2,
                        SceneID.LocalSingleplayerScene3,
                        SceneID.LocalSingleplayerScene4,
                        SceneID.LocalSingleplayerScene5,
                        SceneID.LocalSingleplayerScene6
                    };

                    bool loadLastLevel = false;

                    // find level that was finished before the selected one
                    for (int i = 0; i < sceneIDs.Length; i++)
                    {
                        if (sceneIDs[i].Equals(sceneID))
                        {
                            // if selected level is the last level or the next one is already finished
                            // don't show the team select but load the next level
                            loadLastLevel = i == (sceneIDs.Length - 1) || !LocalPlayer.IsLevelUnlocked(sceneIDs[i + 1]);
                            
                            // The player's furthest level skips soldier selection and uses all
                            // soldiers so far.
                            if (loadLastLevel)
                            {
                                // fake soldier selection
                                List<int> chosenSoldiers = new List<int>();
                                // Level index i gets i+1 soldiers, e.g. level 3 at index 2 gives
                                // soldiers 0,1,2.
                                for (int s = 0; s < i + 1; s++)
                                {
                                    chosenSoldiers.Add(s);
                                }
                                GameLogic.SetChosenSoldiers(chosenSoldiers);
                                GameLogic.SetupGame("Player", 0, "Computer", 1, 0, i + 1);

                                SceneLoader.Instance.LoadScene(sceneIDs[i]);
                            }

                            break;
                        }
                    }

                    // if no level was finished before the selected one
                    // show the team select windows and fight for your king
                    if (!loadLastLevel)
                    {
                        // As in the multiplayer branch, no selector windows (null or an empty
                        // array) start the match at once.
                        if (soldierSelectorWindows != null && soldierSelectorWindows.Length > 0)
                        {
                            Window.SwitchWindows("StartGameButton 1 " + gameObject.name, soldierSelectorWindows, true);
                        }
                        else
                        {
                            matchMaker.StartOfflineMatch(matchType, numSoldiers);
                        }
                    }
                }
                break;
            case MatchType.offlineMultiPlayer:
                // Scenes 3 and 6 need their single-player levels; with checkIfUnlocked false any
                // scene passes.
                if ((sceneID == SceneID.LocalMultiplayerScene3 && LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene3)) ||
                    (sceneID == SceneID.LocalMultiplayerScene6 && LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene6)) ||
                    !checkIfUnlocked)
                {
                    // The starting side is random, 0 or 1, since Random.Range excludes the int
                    // upper bound.
                    GameLogic.SetupGame("Player1", 0, "Player2", 1, UnityEngine.Random.Range(0, 2), numSoldiers);

                    if (soldierSelectorWindows != null && soldierSelectorWindows.Length > 0)
                    {
                        Window.SwitchWindows("StartGameButton 2 " + gameObject.name, soldierSelectorWindows, true);
                    }
                    else
                    {
                        matchMaker.StartOfflineMatch(matchType, numSoldiers);
                    }
                }
                else
                {
                    Window.SwitchWindows("StartGameButton 3 " + gameObject.name, unlockMoreSoldiersWindows, true);
                }
                break;
        }
    }
}
