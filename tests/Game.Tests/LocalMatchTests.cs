// The intro and the tutorial, two players on one device, and the mayhem match.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own player or scene, drives the game through clicks, drags and
    /// simulated seconds, and then checks the loaded scene, the knights, the texts shown and the
    /// local player's saved state.
    /// </summary>
    public class LocalMatchTests : MatchTest
    {
        /// <summary>A new player who has seen the intro, in the tutorial that the levels button starts, his turn.</summary>
        private void StartTutorial()
        {
            // Marking the intro as seen before the click makes the levels button load the tutorial
            // directly; the first test below shows the intro coming first without it.
            CreatePlayer("Alice");
            LocalPlayer.HasSeenIntro = true;
            Click("LevelsButton");
            // The wait needs both the scene and knight 0 ready, so the caller starts on player 0's
            // turn.
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.Tutorial && Ready(0)));
        }

        [Fact]
        public void ANewPlayerSeesTheIntroThenWinsTheTutorialWhichOpensTheFirstLevel()
        {
            CreatePlayer("Alice");
            Click("LevelsButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.Intro));
            // The flag is still unset while the intro plays and is set only by the time the
            // tutorial has loaded.
            Assert.False(LocalPlayer.HasSeenIntro);
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.Tutorial));
            Assert.True(LocalPlayer.HasSeenIntro);
            Assert.True(RunUntil(() => Ready(0)));
            // The tutorial's enemy fields no knights, so player 1's soldier list is empty.
            Assert.Empty(GameObjectManager.Instance.GetPlayerSoldiers(1));
            Assert.Equal("Black Knight", Text("EnemyNameText"));
            Assert.True(GameObjectManager.Instance.timer0.Counting);

            // Coins are read before the win so the reward can be checked as a difference: starting
            // from 10 coins with PlayerGems at 3, the player would end with 10 + 3 + 5 = 18.
            int coins = LocalPlayer.Coins;
            // Player 1's base is destroyed directly, and the single shot that follows lets the
            // turn play out so the game over shows within 20 seconds.
            GameObjectManager.Instance.GetHomeBaseOfPlayer(1).Die(null);
            Shoot();
            GameOver(20f);
            Assert.Equal("You win!", Text("GameOverText"));
            Assert.Equal(coins + GameLogic.PlayerGems + 5, LocalPlayer.Coins);
            Assert.True(LocalPlayer.HasPlayedTutorial);
            // A won tutorial offers no replay, while the lost one in the next test does.
            Assert.False(Logic.IsReplayPossible());
            Click("PlayNextLevelButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalSingleplayerScene1 && Ready(0)));
            AssertNoExceptions();
        }

        [Fact]
        public void TheLevelsButtonLeadsToTheTutorialOrTheLevelsAndALostTutorialOffersAReplay()
        {
            StartTutorial();
            // Player 0 loses his only knight and passes the turn, which loses the tutorial without
            // setting HasPlayedTutorial or unlocking the first level.
            Knight(0).Die(null);
            SkipTurn();
            GameOver(10f);
            Assert.True(Logic.IsReplayPossible());
            Assert.False(LocalPlayer.HasPlayedTutorial);
            Assert.False(LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene1));

            // With the flag set by hand, the levels button now opens the level choice inside the
            // title scene instead of loading a scene.
            LocalPlayer.HasPlayedTutorial = true;
            Click("LoadSceneButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.TitleScene));
            Run(6f);
            Click("LevelsButton");
            Run(2f);
            Assert.NotNull(Host.Commands.Find("Level1Button"));
            Assert.Equal((int)SceneID.TitleScene, Application.loadedLevel);
        }

        [Fact]
        public void TheTutorialAndTheTwoPlayerMatchesHoldNoButtonForTheLastUnlockedLevel()
        {
            StartTutorial();
            Assert.Null(Host.Commands.Find("LoadLastUnlockedLevelButton"));
            Application.LoadLevel((int)SceneID.LocalMultiplayerScene1);
            // One step lets the newly loaded scene build its objects before the search.
            Engine.Step();
            Assert.Null(Host.Commands.Find("LoadLastUnlockedLevelButton"));
        }

        [Fact]
        public void AnIntroWithoutItsTimeLogsAndStays()
        {
            // The intro scene is built from IntroLogic alone, with no time given, so it logs the
            // error and stays loaded for the full 10 seconds.
            Engine.RegisterScene((int)SceneID.Intro, () => Host.Kit.Add<IntroLogic>("IntroLogic"));
            Application.LoadLevel((int)SceneID.Intro);
            Run(10f);
            Assert.True(Logged("Error: Time for intro not set"));
            Assert.Equal((int)SceneID.Intro, Application.loadedLevel);
        }

        [Fact]
        public void TheTurnTimerPassesTheTurnAndAStunnedKnightWaitsItOut()
        {
            StartTutorial();
            // Each turn that comes to a stunned knight uses up one skip: 2 drop to 1 when the
            // timer hands the turn to him and back, and at 0 he is ready again.
            Knight(0).SkipTurns = 2;
            Run(16f);
            Assert.Equal(1, Knight(0).SkipTurns);
            Assert.False(Knight(0).IsReady());
            Assert.True(RunUntil(() => Knight(0).IsReady(), 20f));
            Assert.Equal(0, Knight(0).SkipTurns);
        }

        [Fact]
        public void TwoPlayersTakeTurnsOnOneDevice()
        {
            CreatePlayer("Alice");
            Click("TwoPlayersButton");
            Run(2f);
            // A new player finds the third and sixth two-player levels locked.
            Assert.True(Get<StartGameButton>("TwoPlayers3Button").lockIcon.activeSelf);
            Assert.True(Get<StartGameButton>("TwoPlayers6Button").lockIcon.activeSelf);
            Click("TwoPlayers1Button");
            // Who moves first is read from PlayersTurn rather than assumed; waiting for a value of
            // 0 or more covers the time before a turn is given.
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalMultiplayerScene1 && Logic.PlayersTurn >= 0 && Knight(Logic.PlayersTurn).IsReady()));
            int first = Logic.PlayersTurn, second = 1 - first;
            Assert.False(Knight(second).IsReady());
            // Player 0's knight is pulled to the left and the mirrored knight of player 1 to the
            // right, and a speed above 5 shows that the shot left.
            Assert.True(Host.Commands.Drag(first == 0 ? "Knight(Clone)" : "MirroredKnight(Clone)", first == 0 ? -300f : 300f, -100f));
            Assert.True(Knight(first).rigidbody2D.velocity.magnitude > 5f);
            Assert.True(RunUntil(() => Ready(second), 20f));

            // The time runs out: the turn passes back and the time-over notice shows.
            Assert.True(RunUntil(() => Ready(first), 35f));
            Assert.NotNull(Host.Commands.Find("TimeOverWindow"));

            // Killing player 1's knight makes player 0 the winner, whom the text calls Player 1.
            Knight(1).Die(null);
            SkipTurn();
            GameOver(10f, 1f);
            Assert.Equal("Player 1 wins!", Text("GameOverText"));
            AssertNoExceptions();
        }

        [Fact]
        public void SurrenderInATwoPlayerMatchLetsPlayerTwoWin()
        {
            CreatePlayer("Alice");
            Click("TwoPlayersButton");
            Run(2f);
            Click("TwoPlayers1Button");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalMultiplayerScene1 && Logic.GameStarted()));
            Click("OpenSurrenderDialogButton");
            Run(2f);
            Click("SurrenderButton");
            GameOver(10f, 1f);
            // The expected result is Player 2's win whichever side began, since this test does not
            // check whose turn it was.
            Assert.Equal("Player 2 wins!", Text("GameOverText"));
        }

        [Fact]
        public void MayhemStartedByNameLetsBothSidesShootRespawnsADeadKnightAndEndsWhenABaseFalls()
        {
            // Starting the game by that name opens the mayhem match directly, with one knight per
            // side named Left and Right.
            Restart("mayhem");
            Assert.True(RunUntil(() => Host.Commands.Find("Left") != null && Host.Commands.Find("Right") != null));
            Soldier left = Host.Commands.Find("Left").GetComponent<Soldier>();
            Soldier right = Host.Commands.Find("Right").GetComponent<Soldier>();
            Assert.True(Logic.GameStarted() && left.IsReady() && right.IsReady());

            // Both sides shoot at once; a shot knight may shoot again once all is at rest.
            Assert.True(Host.Commands.Drag("Left", -300f, -100f));
            Assert.True(Host.Commands.Drag("Right", 300f, -100f));
            Assert.True(left.rigidbody2D.velocity.magnitude > 5f && right.rigidbody2D.velocity.magnitude > 5f);
            Assert.False(left.IsReady());
            Assert.True(RunUntil(() => left.IsReady() && right.IsReady(), 15f));

            left.Die(null);
            Run(1f);
            // The dead knight is replaced by a new object under the same name, ready at once and
            // within 0.01 of (-16, 0.5, 0).
            Soldier now = Host.Commands.Find("Left").GetComponent<Soldier>();
            Assert.NotSame(left, now);
            Assert.True(now.IsReady() && (new Vector3(-16f, 0.5f, 0f) - now.transform.position).magnitude < 0.01f);

            Click("OpenSurrenderDialogButton");
            Run(2f);
            Assert.True(Clickable("SurrenderButton"));
            // The surrender button can be clicked, but opening its dialog does not end the match;
            // only the fall of player 1's base does.
            Assert.Null(Host.Commands.Find("GameOverWindow"));
            GameObjectManager.Instance.GetHomeBaseOfPlayer(1).Die(null);
            GameOver(5f, 0f);
            Assert.True(GameObjectManager.Instance.Cover.activeSelf);
            AssertNoExceptions();
        }
    }
}
