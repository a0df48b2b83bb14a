/*
 * Starts the next single-player level after a level ends. Start records the scene the current
 * level unlocks and allows clicking only if that scene is unlocked. Click finds the scene's
 * position among the six single-player levels, collects the living soldiers, sets up the game and
 * loads the scene.
 */
using UnityEngine;

public class PlayNextLevelButton : Button {

    SceneID scene;

    public override void Start() {
        base.Start();

        // Logic that is not single-player, or a locked next level, disables the button. Because of
        // short-circuiting, scene is assigned only for single-player logic.
        if (GameLogic.Instance == null
            || (GameLogic.Instance as LocalSingleplayerGameLogic) == null
            || !LocalPlayer.IsLevelUnlocked(scene = (GameLogic.Instance as LocalSingleplayerGameLogic).unlockedSceneIfVictory)) {
            Clickable = false;
        }

        // Runs after the check above and overrides it for tutorials, using the tutorial's unlocked
        // scene.
        if (GameLogic.Instance != null
            && (GameLogic.Instance as TutorialGameLogic) != null)
        {
            Clickable = LocalPlayer.IsLevelUnlocked(scene = (GameLogic.Instance as TutorialGameLogic).unlockedSceneIfVictory);
        }
    }

    public override void Click() {
        SceneID[] scenes = { SceneID.LocalSingleplayerScene1,
                             SceneID.LocalSingleplayerScene2,
                             SceneID.LocalSingleplayerScene3,
                             SceneID.LocalSingleplayerScene4,
                             SceneID.LocalSingleplayerScene5,
                             SceneID.LocalSingleplayerScene6 };

	    // A scene that is not in this list makes the click do nothing.
	    for(int sceneIndex = 0; sceneIndex < scenes.Length; sceneIndex++) {
            if(scenes[sceneIndex] == scene) {

                //Only add living soldiers to choice
                System.Collections.Generic.List<int> choice = new System.Collections.Generic.List<int>();
                // Index n offers soldier slots 0 to n-1. For example, LocalSingleplayerScene3 at
                // index 2 checks slots 0 and 1 and keeps the ones that are not dead.
                for(int pos = 0; pos < sceneIndex; pos++) {
                    if(!Soldier.GetDead(pos)) {
                        choice.Add(pos);
                    }
                }
    
                GameLogic.SetChosenSoldiers(choice);
                // The last argument is one-based, for example 3 for LocalSingleplayerScene3.
                GameLogic.SetupGame("Player", 0, "Computer", 1, 0, sceneIndex + 1);
                SceneLoader.Instance.LoadScene(scene);
                break;
            }
        }
    }
}
