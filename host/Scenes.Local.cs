// The intro, the tutorial, the matches of two players on one device (SceneID.LocalMultiplayerScene1/3/6) and the
// mayhem match, which no SceneID names and no button loads (level MayhemLevel here, opened by the host started
// with its name: `dotnet run --project host -- mayhem`); the title's buttons for two players.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The level number the mayhem match is registered under, after the last SceneID.</summary>
        public const int MayhemLevel = (int)SceneID.Intro + 1;

        static partial void RegisterMoreMatchScenes()
        {
            Engine.RegisterScene((int)SceneID.Intro, BuildIntro);
            Engine.RegisterScene((int)SceneID.Tutorial, BuildTutorial);
            Engine.RegisterScene((int)SceneID.LocalMultiplayerScene1, BuildTwoPlayers);
            Engine.RegisterScene((int)SceneID.LocalMultiplayerScene3, BuildTwoPlayers);
            Engine.RegisterScene((int)SceneID.LocalMultiplayerScene6, BuildTwoPlayers);
            Engine.RegisterScene(MayhemLevel, BuildMayhem);
        }

        public static void BuildIntro()
        {
            Kit.GuiCamera(true);
            Kit.Text("IntroText", Kit.Gui, 0f, 0f, "Long ago, the knights of the realm...");
            Kit.Add<IntroLogic>("IntroLogic").timeInSeconds = 5f;
            AnimationSound sound = Kit.Add<AnimationSound>("IntroSound");
            sound.clips = new AudioClip[] { Kit.Clip("IntroHorn"), Kit.Clip("IntroSwords") };
            sound.times = new float[] { 0.5f, 3f };
        }

        public static void BuildTutorial()
        {
            Match m = BuildMatch<TutorialGameLogic>(40);
            TutorialGameLogic logic = (TutorialGameLogic)m.logic;
            logic.playerNameTextMeshs = m.playerNames;
            logic.enemyNameTextMeshs = m.enemyNames;
            logic.waitForPhysicsBeforeGameStart = true;
            logic.gameUIWindow = m.gameUI;
            logic.unlockedSceneIfVictory = SceneID.LocalSingleplayerScene1;
            logic.enemyNameText = "Black Knight";
            logic.bonusGems = 5;
            logic.bonusGemsTextMesh = m.bonusGems;
            logic.gemSymbol = m.gemSymbol;
        }

        public static void BuildTwoPlayers()
        {
            Match m = BuildMatch<LocalMultiplayerGameLogic>();
            LocalMultiplayerGameLogic logic = (LocalMultiplayerGameLogic)m.logic;
            logic.WindowsToHideOnTurnEnd = m.turnEndWindows;
            logic.timeOverWindow = m.timeOver;
            logic.playerNameTextMeshs = m.playerNames;
            logic.enemyNameTextMeshs = m.enemyNames;
            logic.gameUIWindow = m.gameUI;
        }

        public static void BuildMayhem()
        {
            Match m = BuildMatch<LocalMayhemGameLogic>();
            LocalMayhemGameLogic logic = (LocalMayhemGameLogic)m.logic;
            logic.leftPlayerName = "Left";
            logic.rightPlayerName = "Right";
            logic.playerNameTextMeshs = m.playerNames;
            logic.enemyNameTextMeshs = m.enemyNames;
            logic.leftSpawnPosition = new Vector3(-16f, 0.5f, 0f);
            logic.rightSpawnPosition = new Vector3(16f, 0.5f, 0f);
            logic.soldierPrefab = Prefabs.Soldier().GetComponent<Soldier>();
        }

        /// <summary>The title's window of matches for two players on one device: scenes 3 and 6 open with the single-player levels 3 and 6.</summary>
        private static void TitleTwoPlayers(Window mainMenu, Window[] menu, MatchMaker matchMaker)
        {
            Window window = Kit.Window<Window>("TwoPlayersWindow");
            Kit.Switch("TwoPlayersBackButton", window, 12f, -6f, menu);
            SceneID[] scenes = { SceneID.LocalMultiplayerScene1, SceneID.LocalMultiplayerScene3, SceneID.LocalMultiplayerScene6 };
            int[] knights = { 1, 3, 6 };
            for (int i = 0; i < 3; i++)
            {
                StartButton("TwoPlayers" + knights[i] + "Button", window, -5f + 5f * i, matchMaker, MatchType.offlineMultiPlayer, knights[i], scenes[i], knights[i] > 1);
            }
            Kit.Switch("TwoPlayersButton", mainMenu, -13f, 1.5f, window);
        }
    }
}
