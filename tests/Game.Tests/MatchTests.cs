// The single-player campaign: starting a level, a turn against the computer, the end of a match, the in-match
// buttons, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The base of the match tests: the knights, starting a level, skipping a turn, shooting.</summary>
    public abstract class MatchTest : GameTest
    {
        /// <summary>
        /// Returns the i-th soldier of a side as the game object manager lists them; in these tests
        /// side 0 is the player and side 1 the computer.
        /// </summary>
        protected static Soldier Knight(int side, int i = 0) { return GameObjectManager.Instance.GetPlayerSoldiers(side)[i]; }
        protected static GameLogic Logic { get { return GameLogic.Instance; } }

        /// <summary>Whether it is that side's turn with its knight ready.</summary>
        protected static bool Ready(int side) { return GameObjectManager.Instance != null && Logic.PlayersTurn == side && Knight(side).IsReady(); }

        /// <summary>A player who has won the levels before this one, at the title with the levels window open.</summary>
        protected void PlayerAtLevel(int level)
        {
            CreatePlayer("Alice");
            LocalPlayer.HasSeenIntro = true;
            LocalPlayer.HasPlayedTutorial = true;
            // Unlocks the scenes from level 1 up to the given level by adding to the first level's
            // scene ID, so the level scenes must be consecutive in SceneID; for level 3 this
            // unlocks LocalSingleplayerScene1 to Scene3.
            for (int i = 1; i <= level; i++) LocalPlayer.SetLevelUnlocked(SceneID.LocalSingleplayerScene1 + i - 1, true);
            // Creates soldiers 1 to level-1, one per level already won; for level 3 that adds
            // soldiers 1 and 2, and the level-3 match later fields the knights 0, 1 and 2.
            for (int i = 1; i < level; i++) Soldier.Create(i);
            // Restarts so the title scene reads the player set up above, then waits six seconds
            // for the title to finish before the levels window is opened.
            Restart();
            Run(6f);
            Click("LevelsButton");
            Run(2f);
        }

        /// <summary>Level n started from its button, until the player's knights are ready.</summary>
        protected void PlayLevel(int level)
        {
            PlayerAtLevel(level);
            Click("Level" + level + "Button");
            // Polls until side 0 has the turn and its knight is ready; failing within RunUntil's
            // default time fails the test.
            Assert.True(RunUntil(() => Ready(0)));
        }

        /// <summary>Waits (at most the given seconds) for the game-over window, then lets it slide in.</summary>
        protected static void GameOver(float seconds, float slideIn = 3f)
        {
            // Only the window's existence is polled; the extra run lets it slide fully in before
            // its buttons or texts are read.
            Assert.True(RunUntil(() => Host.Commands.Find("GameOverWindow") != null, seconds));
            Run(slideIn);
        }

        protected static void SkipTurn()
        {
            // Skipping goes through a confirmation dialog, which needs two seconds to slide in
            // before its button can be clicked.
            Click("OpenSkipTurnDialogButton");
            Run(2f);
            Click("SkipTurnButton");
        }

        /// <summary>Aims and shoots the player's first knight as a person does (the host's drag).</summary>
        protected static void Shoot(float dx = -300f, float dy = -100f)
        {
            // The drag runs away from the flight direction, so the default left-and-down drag
            // launches the player's knight to the right; the computer's knight is the mirrored
            // prefab and is not matched by this name.
            Assert.True(Host.Commands.Drag("Knight(Clone)", dx, dy));
        }

    }

    public class MatchTests : MatchTest
    {
        [Fact]
        public void LevelButtonsStartTheFurthestLevelOrTheTeamSelectorOrTellItIsLocked()
        {
            // With three levels won, levels 1 to 3 are unlocked and level 4 is locked.
            PlayerAtLevel(3);
            // A locked level shows its lock and refuses the click.
            Click("Level4Button");
            Run(2f);
            Assert.True(Get<StartGameButton>("Level4Button").lockIcon.activeSelf);
            Assert.Null(Host.Commands.Find("UnlockMoreSoldiersWindow"));
            // The click on the locked level neither opens the unlock window nor leaves the title
            // scene.
            Assert.Equal((int)SceneID.TitleScene, Application.loadedLevel);

            // Level 2, below the furthest unlocked level, opens the team selector instead of
            // starting at once.
            Click("Level2Button");
            Run(2.5f);
            Assert.NotNull(Host.Commands.Find("TeamSelectorWindow"));
            Click("StartSingeplayerButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalSingleplayerScene2 && Logic.GameStarted()));
            // The match started from the selector fields two knights on each side.
            Assert.Equal(2, GameObjectManager.Instance.GetPlayerSoldiers(0).Count);
            Assert.Equal(2, GameObjectManager.Instance.GetPlayerSoldiers(1).Count);

            Click("BackToTitleScreenButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.TitleScene));
            // The same six-second wait as after the restart in PlayerAtLevel, before the levels
            // button reacts.
            Run(6f);
            Click("LevelsButton");
            Run(2f);
            // Level 3 is the furthest unlocked level, so its button starts the match with no
            // selector.
            Click("Level3Button");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalSingleplayerScene3 && Logic.GameStarted()));
            // All three of the player's knights take part, in the order of their soldier indices.
            Assert.Equal(new[] { Soldier.GetName(0), Soldier.GetName(1), Soldier.GetName(2) },
                GameObjectManager.Instance.GetPlayerSoldiers(0).ConvertAll(s => s.Description).ToArray());

            // A MatchMaker made by hand has none of its scene fields set, so the one for level 5
            // is filled in before starting.
            MatchMaker matchMaker = new GameObject("MatchMaker").AddComponent<MatchMaker>();
            matchMaker.localSinglePlayerLevel5 = SceneID.LocalSingleplayerScene5;
            // Starting an offline match directly loads level 5's scene, even though this player
            // has only three levels unlocked.
            matchMaker.StartOfflineMatch(MatchType.offlineSinglePlayer, 5);
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalSingleplayerScene5));
            AssertNoExceptions();
        }

        [Fact]
        public void ALevelButtonWithoutSelectorWindowsStartsTheMatch()
        {
            PlayerAtLevel(3);
            // With an empty list of selector windows, level 1 (not the furthest) starts the match
            // directly.
            Get<StartGameButton>("Level1Button").soldierSelectorWindows = new Window[0];
            Click("Level1Button");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalSingleplayerScene1 && Logic.GameStarted()));
        }

        [Fact]
        public void AShotFliesHitsSettlesAndTheComputerShootsBack()
        {
            PlayLevel(1);
            Soldier knight = Knight(0), enemy = Knight(1);
            Vector3 start = knight.transform.position;

            // Aiming: hold on the knight, then drag away from where it shall fly.
            Vector3 screen = Host.Commands.ScreenPoint(knight.gameObject);
            // Hold the mouse on the knight for 0.3 seconds before moving it, then drag 300 left
            // and 100 down in screen pixels.
            Input.mousePosition = screen;
            Input.PressMouse(0);
            Run(0.3f);
            Input.mousePosition = screen + new Vector3(-300f, -100f, 0f);
            Run(0.2f);
            // While the button is still held the camera is aiming: the circle, the aiming line and
            // a simulated projectile are all shown.
            Assert.Equal(UsingState.AIMING, MatchCamera.Instance.state);
            Assert.True(MatchCamera.Instance.circle.gameObject.activeSelf);
            Assert.True(MatchCamera.Instance.aimingLineRenderer.GetComponent<LineRenderer>().enabled);
            Assert.NotNull(Host.Commands.Find("SimulationProjectile(Clone)"));
            Input.ReleaseMouse(0);
            // Half a second after release is enough for the launch to be visible in the knight's
            // velocity.
            Run(0.5f);

            // Dragging left sends the knight right, towards the computer's side.
            Assert.True(knight.rigidbody2D.velocity.x > 5f);
            // The turn stays with the player while anything on the board still moves.
            Assert.Equal(0, Logic.PlayersTurn);
            Assert.False(GameObjectManager.Instance.AreAllAsleep());
            // It flies over the ground, is hurt by what it hits (the draw decides what) and comes to rest: the turn goes
            // to the computer.
            Assert.True(RunUntil(() => Logic.PlayersTurn == 1, 15f));
            Assert.True(knight.transform.position.x > start.x + 10f);
            // The knight is hurt but alive after the landing.
            Assert.InRange(knight.lifeBar.Current, 1, 99);
            // Field 1 of a soldier's sync data holds its current life as text.
            Assert.Equal(knight.GetSyncData()[1], knight.lifeBar.Current.ToString());

            Vector3 enemyStart = enemy.transform.position;
            // The computer's knight launches to the left, towards the player, within ten seconds
            // of getting the turn.
            Assert.True(RunUntil(() => enemy.rigidbody2D.velocity.x < -5f, 10f));
            // The turn returns only after the computer's shot has settled and the player's knight
            // is ready again.
            Assert.True(RunUntil(() => Logic.PlayersTurn == 0 && knight.IsReady(), 20f));
            Assert.True(enemy.transform.position.x < enemyStart.x - 5f);
            AssertNoExceptions();
        }

        [Fact]
        public void AKnightThatIsNotReadyRefusesTheShot()
        {
            PlayLevel(1);
            // Drags the computer's knight, mirrored to the right, during the player's turn.
            Assert.True(Host.Commands.Drag("MirroredKnight(Clone)", 300f, -100f));
            Assert.NotNull(Host.Commands.Find("InvalidOptionNotification(Clone)"));
            // The refused drag leaves the computer's knight asleep and the turn unchanged.
            Assert.True(Knight(1).rigidbody2D.IsSleeping());
            Assert.Equal(0, Logic.PlayersTurn);
        }

        [Fact]
        public void WinningPaysUnlocksTheNextLevelAndRescuesAKnight()
        {
            PlayLevel(1);
            int coins = LocalPlayer.Coins;
            // Sets the gems collected in this match to 7 before the winning shot.
            GameLogic.PlayerGems = 7;
            // The computer's only knight dies before the shot; the result is then reached when the
            // shot's turn ends.
            Knight(1).Die(null);
            Shoot();
            Assert.True(RunUntil(() => Host.Commands.Find("KnightRescuedWindow") != null, 20f));
            Run(3f);

            Assert.Equal(GameResult.win, GameLogic.GetResultOfLastGame());
            // The shot may pick up more gems, so only a lower bound is checked.
            Assert.True(GameLogic.PlayerGems >= 7);
            // Coins grow by the match's gems plus a bonus of 10; with exactly 7 gems that is 17
            // more coins.
            Assert.Equal(coins + GameLogic.PlayerGems + 10, LocalPlayer.Coins);
            Assert.True(LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene2));
            // Winning level 1 rescues knight 1, which no longer counts as dead.
            Assert.False(Soldier.GetDead(1));
            Assert.Equal("You rescued " + Soldier.GetName(1), Text("KnightRescuedText"));
            Assert.Equal("10", Text("BonusGemsText"));

            Click("PlayNextLevelButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalSingleplayerScene2 && Logic.GameStarted()));
            // Level 2 starts with the rescued knight, so the player now fields two.
            Assert.Equal(2, GameObjectManager.Instance.GetPlayerSoldiers(0).Count);
            AssertNoExceptions();
        }

        [Fact]
        public void TheKnightRescuedWindowLeadsToTheKnightsInTheShop()
        {
            PlayLevel(1);
            Knight(1).Die(null);
            Shoot();
            Assert.True(RunUntil(() => Host.Commands.Find("KnightRescuedWindow") != null, 20f));
            Run(3f);
            // The shop button goes back to the title scene, where the knights window is shown
            // after the windows slide in.
            Click("OpenShopButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.TitleScene));
            Run(4f);
            Assert.True(Shown("KnightsWindow"));
        }

        [Fact]
        public void LosingSaysYouLooseAndHidesTheLastLevelButton()
        {
            PlayLevel(1);
            // With the player's only knight dead the turn is skipped instead of shot, and the loss
            // is reached.
            Knight(0).Die(null);
            SkipTurn();
            GameOver(10f);
            Assert.Equal("You loose!", Text("GameOverText"));
            // After a loss there is no button to the last unlocked level, and level 2 stays
            // locked.
            Assert.Null(Host.Commands.Find("LoadLastUnlockedLevelButton"));
            Assert.False(LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene2));

            Click("GameOverReplayButton");
            // Replay reloads level 1: the game-over window goes away and a new game starts.
            Assert.True(RunUntil(() => Host.Commands.Find("GameOverWindow") == null && Logic.GameStarted()));
            Assert.Equal((int)SceneID.LocalSingleplayerScene1, Application.loadedLevel);
            AssertNoExceptions();
        }

        [Fact]
        public void AWonLevelShowsTheGameOverWindowWhoseButtonLoadsTheLastUnlockedLevel()
        {
            // The last unlocked level is the one before the first locked level, or the last level when all are unlocked.
            foreach (int level in new[] { 3, 6 })
            {
                // Each pass starts from its own preferences file and a fresh restart.
                UsePrefs("level" + level + ".json");
                Restart();
                PlayerAtLevel(level);
                // Level 1 is below the furthest unlocked level, so it goes through the team
                // selector.
                Click("Level1Button");
                Run(2.5f);
                Click("StartSingeplayerButton");
                Assert.True(RunUntil(() => Ready(0)));
                Knight(1).Die(null);
                Shoot();
                GameOver(20f);
                Assert.Equal("You win!", Text("GameOverText"));

                Click("LoadLastUnlockedLevelButton");
                // For level 3 the button loads Scene1 + 2, that is LocalSingleplayerScene3.
                Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.LocalSingleplayerScene1 + level - 1 && Logic.GameStarted()));
                // The player has one knight per won level plus the first, so the match fields as
                // many knights as the level number.
                Assert.Equal(level, GameObjectManager.Instance.GetPlayerSoldiers(0).Count);
            }
        }

        [Fact]
        public void InMatchButtonsSkipSurrenderMuteReplayAndGoBack()
        {
            PlayLevel(1);
            Click("MuteButton");
            // Muting sets the global listener volume to 0 and a second click sets it back to 1.
            Assert.Equal(0f, AudioListener.volume);
            Click("MuteButton");
            Assert.Equal(1f, AudioListener.volume);

            SkipTurn();
            // Skipping hands the turn to the computer at once.
            Assert.Equal(1, Logic.PlayersTurn);
            // The computer then plays its turn, after which the player's knight is ready again.
            Assert.True(RunUntil(() => Ready(0), 20f));

            GameObjectManager before = GameObjectManager.Instance;
            Click("ReplayButton");
            // Replay builds a new board, which shows as a new GameObjectManager instance.
            Assert.True(RunUntil(() => GameObjectManager.Instance != before && Logic.PlayersTurn == 0 && Knight(0).IsReady()));

            // Two different buttons open the surrender dialog; the first is only opened and closed
            // again.
            Click("ShowSurrenderDialogButton");
            Run(2f);
            Assert.True(Get<Window>("SurrenderWindow").IsBecomingVisible());
            Click("SurrenderWindowCloseButton");
            Run(0.5f);
            Click("OpenSurrenderDialogButton");
            Run(2f);
            // Surrendering ends the match at once as a loss.
            Click("SurrenderButton");
            GameOver(10f);
            Assert.Equal(GameResult.loss, GameLogic.GetResultOfLastGame());
            // The game-over window's scene button returns to the title.
            Click("LoadSceneButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.TitleScene));
            AssertNoExceptions();
        }

        [Fact]
        public void ObstaclesDoWhatTheirScriptsSay()
        {
            PlayLevel(1);
            Soldier knight = Knight(0);
            knight.SetItem(ItemCategory.shield, ItemLabels.shieldFist);
            // Puts the knight at (x, y), wakes its body so physics takes it from there, lets 1.5
            // seconds pass and returns the life lost, which is negative after a heal.
            Func<float, float, float> dropOn = (x, y) =>
            {
                float before = knight.lifeBar.Current;
                knight.transform.position = new Vector3(x, y, 0f);
                knight.rigidbody2D.WakeUp();
                Run(1.5f);
                return before - knight.lifeBar.Current;
            };
            Assert.True(dropOn(-3f, 1.2f) >= 10);         // spikes
            Assert.True(dropOn(3f, 1.2f) >= 5);           // fire
            Assert.True(dropOn(0f, 7.5f) >= 15);          // the saw
            // Lowers the life so the potion has room to raise it.
            knight.Damage(60, null);
            float hurt = knight.lifeBar.Current;
            dropOn(6f, 4f);                               // the heal potion
            Assert.True(knight.lifeBar.Current > hurt);
            // The potion is used up when picked.
            Assert.False(Get<Obstacle>("HealPotion").IsAlive());
            dropOn(-6f, 4f);                              // a coin
            // The coin brings the match's gems to exactly five.
            Assert.Equal(5, GameLogic.PlayerGems);
            dropOn(-8f, 1.5f);                            // the chest
            // The chest swaps the knight's weapon for weapon2.
            Assert.Equal(ItemLabels.weapon2, knight.Weapon.Label);

            Vase vase = Get<Vase>("Vase");
            // Twenty damage breaks the vase, which spills three gems.
            vase.Damage(20, knight);
            Assert.False(vase.IsAlive());
            Assert.Equal(3, Array.FindAll(vase.gems, g => g.IsAlive()).Length);
            // Picks the highest of the spilled gems and drops the knight one unit above it.
            Coin gem = vase.gems[0];
            foreach (Coin g in vase.gems) if (g.transform.position.y > gem.transform.position.y) gem = g;
            dropOn(gem.transform.position.x, gem.transform.position.y + 1f);
            Assert.True(GameLogic.PlayerGems >= 8);

            // A base without a life bar takes damage and is shown again.
            HomeBase home = GameObjectManager.Instance.GetHomeBaseOfPlayer(1);
            // With no life bar the base still takes damage: its sync data shows the initial
            // hitpoints minus 10.
            home.lifeBar = null;
            home.Damage(10, knight);
            home.Hide();
            home.Show();
            Assert.Equal((home.initialhitpoints - 10).ToString(), home.GetSyncData()[1]);
            AssertNoExceptions();
        }

        [Fact]
        public void WeaponsAndShieldsChangeTheDamage()
        {
            PlayLevel(1);
            Soldier knight = Knight(0), enemy = Knight(1);
            knight.SetItem(ItemCategory.weapon, ItemLabels.weapon3);
            knight.SetItem(ItemCategory.shield, ItemLabels.shieldFist);
            knight.SetItem(ItemCategory.boots, ItemLabels.bareFeet);
            enemy.SetItem(ItemCategory.shield, ItemLabels.shield1);
            knight.Attack(enemy);
            // The attack deals 30 times shield1's 0.75, that is 22.5 before rounding, taken from
            // 100.
            Assert.Equal(100 - Mathf.RoundToInt(30 * 0.75f), enemy.lifeBar.Current);
            // Knight 1's weapon is now heal; its first heal on the full knight leaves 100, since
            // the end value would otherwise exceed 70.
            enemy.SetItem(ItemCategory.weapon, ItemLabels.heal);
            enemy.Attack(knight);
            knight.Damage(50, enemy);
            enemy.Attack(knight);
            // After 50 damage the second heal raises 50 to 70.
            Assert.Equal(70, knight.lifeBar.Current);
            knight.SetItem(ItemCategory.weapon, ItemLabels.stunBomb);
            knight.Attack(enemy);
            // The stun bomb makes the enemy skip one turn.
            Assert.Equal(1, enemy.SkipTurns);
            // The mass is 10 plus the masses of the three items now worn, compared to three
            // decimal places.
            Assert.Equal(10 + 1.5f + 0.5f + 0.2f, knight.Mass, 3);
        }

        [Fact]
        public void TheComputerAimsAtATargetItsRayReachesOrPassesTheTurn()
        {
            PlayLevel(1);
            Soldier enemy = Knight(1);
            Obstacle spikes = Get<Obstacle>("Spikes");
            // Spikes right in front of the player's knight block the ray to it; the base behind is aimed at.
            Get<Obstacle>("Vase").Hide();
            Get<Obstacle>("Chest").Hide();
            spikes.transform.position = Knight(0).transform.position + new Vector3(1f, 0f, 0f);
            spikes.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            SkipTurn();
            Assert.True(RunUntil(() => enemy.rigidbody2D.velocity != Vector2.zero, 10f));
            // The expected aim is the direction to the player's base with y raised by 30 percent
            // of its size; for (-20, -2) that gives (-20, -1.4).
            Vector2 toBase = GameObjectManager.Instance.GetHomeBaseOfPlayer(0).transform.position - enemy.transform.position;
            toBase.y += Mathf.Abs(toBase.y) * 0.3f;
            // Only the y part of the normalized launch direction is compared, to three decimal
            // places.
            Assert.Equal(toBase.normalized.y, enemy.rigidbody2D.velocity.normalized.y, 3);

            // With every target behind something that blocks, the computer passes the turn.
            Assert.True(RunUntil(() => Ready(0), 20f));
            // An indestructible base no longer counts as a target.
            GameObjectManager.Instance.GetHomeBaseOfPlayer(0).isIndestructible = true;
            // A 40-unit-tall spike block then stands between the computer and every target.
            spikes.GetComponent<BoxCollider2D>().size = new Vector2(1f, 40f);
            Vector3 before = enemy.transform.position;
            SkipTurn();
            Assert.True(RunUntil(() => Ready(0), 20f));
            // The computer has passed: its knight has not moved.
            Assert.Equal(before, enemy.transform.position);

            // With nothing on the AI's layer its rays hit nothing: no target is blocked, and the computer shoots.
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) go.layer = 0;
            // The computer shoots once its rays no longer hit the tall block.
            SkipTurn();
            Assert.True(RunUntil(() => enemy.rigidbody2D.velocity != Vector2.zero, 10f));
            AssertNoExceptions();
        }

        [Fact]
        public void GameResultFollowsKnightsBasesAndSurrender()
        {
            PlayLevel(1);
            // A new match is running.
            Assert.Equal(GameResult.running, Logic.ComputeGameResult());
            Knight(1).Die(null);
            Assert.Equal(GameResult.win, Logic.ComputeGameResult());
            // Passing false, the same board with the computer's knight dead still counts as
            // running.
            Assert.Equal(GameResult.running, Logic.ComputeGameResult(false));
            Knight(0).Die(null);
            // Both knights dead is a tie; reviving one side's knight gives the result to that
            // side.
            Assert.Equal(GameResult.tie, Logic.ComputeGameResult());
            Knight(1).Revive();
            Assert.Equal(GameResult.loss, Logic.ComputeGameResult());
            Knight(0).Revive();
            // A dead base decides like a dead knight: the enemy base alone is a win, both bases a
            // tie.
            GameObjectManager.Instance.GetHomeBaseOfPlayer(1).Die(null);
            Assert.Equal(GameResult.win, Logic.ComputeGameResult());
            GameObjectManager.Instance.GetHomeBaseOfPlayer(0).Die(null);
            Assert.Equal(GameResult.tie, Logic.ComputeGameResult());
        }

        [Fact]
        public void TheTurnChangesOnlyWhenAllIsAsleep()
        {
            PlayLevel(1);
            Shoot();
            Rigidbody2D vase = Host.Commands.Find("Vase").rigidbody2D;
            // Keeps the vase moving for 120 physics steps by setting its velocity every step.
            for (int i = 0; i < 120; i++)
            {
                vase.velocity = new Vector2(0f, 0.5f);
                Engine.Step(Host.Program.FrameTime);
            }
            // While the vase moves the turn stays with the player.
            Assert.Equal(0, Logic.PlayersTurn);
            // Once the vase is left alone it settles and the turn passes within five seconds.
            Assert.True(RunUntil(() => Logic.PlayersTurn == 1, 5f));
            Assert.True(GameObjectManager.Instance.AreAllAsleep());
        }

        [Fact]
        public void TheSyncStringRestoresWhatItHolds()
        {
            PlayLevel(1);
            GameObjectManager manager = GameObjectManager.Instance;
            // Snapshot of the board before moving a knight, hurting the other and killing a base.
            string sync = manager.GetSyncronizationString();
            Vector3 at = Knight(0).transform.position;
            Knight(0).transform.position = new Vector3(5f, 7f, 0f);
            Knight(1).Damage(30, null);
            manager.GetHomeBaseOfPlayer(1).Die(null);
            manager.ReadSynchronizationString(sync);
            Assert.Equal(at, Knight(0).transform.position);
            Assert.Equal(100, Knight(1).lifeBar.Current);
            Assert.True(manager.GetHomeBaseOfPlayer(1).IsAlive());
            // Reading and then writing gives the same string again.
            Assert.Equal(sync, manager.GetSyncronizationString());

            // An obstacle sent as "invalid" keeps its state; the ones after it are read.
            List<string> fields = new List<string>(sync.Split('~'));
            HomeBase home = manager.GetHomeBaseOfPlayer(0);
            // The marker goes in the field five before the base's syncID, inside that base's
            // record.
            fields[fields.IndexOf(home.syncID) - 5] = "invalid";
            home.Die(null);
            Knight(1).Damage(30, null);
            manager.ReadSynchronizationString(string.Join("~", fields));
            Assert.False(home.IsAlive());
            // The enemy knight, read after the marked base, is restored to 100.
            Assert.Equal(100, Knight(1).lifeBar.Current);

            // A board written on a device with a decimal comma reads the same on one with a decimal point.
            CultureInfo culture = CultureInfo.CurrentCulture;
            Knight(0).transform.position = new Vector3(5.5f, 7.25f, 0f);
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            string german = manager.GetSyncronizationString();
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // Reading the plain snapshot first puts the knight back at its old position, so the
            // final position can only come from the German string.
            manager.ReadSynchronizationString(sync);
            manager.ReadSynchronizationString(german);
            // The culture is restored before asserting, so a failure here does not leave it
            // changed.
            CultureInfo.CurrentCulture = culture;
            Assert.Equal(new Vector3(5.5f, 7.25f, 0f), Knight(0).transform.position);
            AssertNoExceptions();
        }
    }
}
