using System.Collections.Generic;
using UnityEngine;

public class LoadLastUnlockedLevelButton : Button 
{
    public override void Click()
    {
        SceneID[] sceneIDs = new SceneID[] {
            SceneID.LocalSingleplayerScene1,
            SceneID.LocalSingleplayerScene2,
            SceneID.LocalSingleplayerScene3,
            SceneID.LocalSingleplayerScene4,
            SceneID.LocalSingleplayerScene5,
            SceneID.LocalSingleplayerScene6
        };

        // Starts at index 1 because level 1 is always open; the first locked level i means levels
        // up to i are playable. With all unlocked, i runs one past the last level.
        for (int i = 1; i <= sceneIDs.Length; i++)
        {
            if (i == sceneIDs.Length || !LocalPlayer.IsLevelUnlocked(sceneIDs[i]))
            {
                // setup game with only the unlocked soldiers
                List<int> chosenSoldiers = new List<int>();
                // Soldiers 0 to i-1 are chosen, one per unlocked level, e.g. level 4 locked gives
                // soldiers 0,1,2.
                for (int s = 0; s < i; s++)
                {
                    chosenSoldiers.Add(s);
                }
                GameLogic.SetChosenSoldiers(chosenSoldiers);
                GameLogic.SetupGame("Player", 0, "Computer", 1, 0, i);

                // Loads the last unlocked level, one before the first locked one, or the last
                // level when all are unlocked.
                SceneLoader.Instance.LoadScene(sceneIDs[i - 1]);
                break;
            }
        }
    }
}
