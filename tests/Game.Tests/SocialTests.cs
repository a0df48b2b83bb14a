/*
 * Drives the game's social layer (sign-in, achievements, leaderboard and profile) through the test
 * host and checks what it logs, stores and shows. Raise finds a script's private static event by
 * reflection and invokes it as the game would, then runs briefly so the handlers can report.
 * Achievements and Progress read the results back through Social.LoadAchievements, whose callback
 * fills a local during a short run. Scores builds a shared leaderboard: it switches prefs files
 * and restarts, so each player is new on the same server folder, and then returns to Alice's
 * prefs. Several tests edit or break the server's store at LumosFile before a restart.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
    public class SocialTests : GameTest
    {
        /// <summary>
        /// The server's stored users and scores. Editing this file between a CreatePlayer and a
        /// Restart changes what the next sign-in or leaderboard load sees.
        /// </summary>
        private string LumosFile { get { return Path.Combine(Dir, "server", "lumos.json"); } }

        /// <summary>Raises a script's static event as the game does when that happens, and lets the reports arrive.</summary>
        private static void Raise(System.Type type, string name, params object[] args)
        {
            ((System.Delegate)type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).DynamicInvoke(args);
            // Without this short run, a check made right after the event would still see the state
            // from before it.
            Run(0.1f);
        }

        /// <summary>
        /// Returns null if the callback has not fired within the 0.1-second run, because loaded
        /// starts out null.
        /// </summary>
        private static IAchievement[] Achievements()
        {
            IAchievement[] loaded = null;
            Social.LoadAchievements(a => loaded = a);
            Run(0.1f);
            return loaded;
        }

        /// <summary>
        /// Single throws if the id is missing or appears twice. percentCompleted is on a 0 to 100
        /// scale, as the later checks against 80 and 100 show.
        /// </summary>
        private static double Progress(string id) { return Achievements().Single(a => a.id == id).percentCompleted; }



        /// <summary>Players who each play on this machine once and submit a score, then Alice (score 350) again.</summary>
        private void Scores(int others)
        {
            // Alice is created while prefs.json is active, so her prefs are the ones restored at
            // the end.
            CreatePlayer("Alice");
            LumosManager.SubmitScore(350, "default");
            Run(0.1f);
            // With others = 6, Player1 to Player6 submit 900, 800, 700, 600, 500 and 400, so
            // Alice's 350 ranks seventh.
            for (int i = 1; i <= others; i++)
            {
                // A fresh prefs file makes CreatePlayer treat the machine as new, while the server
                // folder with the earlier scores stays shared.
                UsePrefs("p" + i + ".json");
                Restart();
                CreatePlayer("Player" + i);
                LumosManager.SubmitScore(1000 - 100 * i, "default");
                Run(0.1f);
            }
            // Returning to prefs.json and running 6 seconds signs Alice in again, after every
            // score is stored.
            UsePrefs("prefs.json");
            Restart();
            Run(6f);
        }

        [Fact]
        public void NewPlayerIsRegisteredWithTheAchievementsAndSignsInAgainWithItsScore()
        {
            CreatePlayer("Alice");
            Assert.True(LocalPlayer.LumosRegistered);
            Assert.True(Social.localUser.authenticated);
            Assert.Equal(LocalPlayer.ID, Social.localUser.id);
            IAchievement[] all = Achievements();
            // A new user gets six achievements, and each one starts at 0.
            Assert.Equal(6, all.Length);
            Assert.All(all, a => Assert.Equal(0d, a.percentCompleted));
            LumosManager.SubmitScore(420, "default");
            Run(0.1f);
            Assert.True(Logged("SubmitLastScore(): success"));

            // Restart keeps both the prefs and the server file, so this start signs in an existing
            // user.
            Restart();
            Run(6f);
            Assert.True(Logged("Lumos: Authenticated"));
            Assert.Equal("Alice", Social.localUser.userName);
            Click("LeaderboardUIButton");
            // The leaderboard writes each row to the log as rank, name and score.
            Assert.True(Logged("1. Alice 420"));
            AssertNoExceptions();
        }

        [Fact]
        public void PlayerWithoutTheRegisteredFlagIsRegisteredAtTheNextStart()
        {
            CreatePlayer("Alice");
            // Clearing both the flag and the server's record makes the next start try sign-in
            // first, log the unregistered user, and then register again.
            LocalPlayer.LumosRegistered = false;
            File.Delete(LumosFile);

            Restart();
            Run(6f);
            Assert.True(Logged("Tried to authenticate unregistered user"));
            Assert.True(LocalPlayer.LumosRegistered);
            Assert.True(LumosManager.IsReady());
            Assert.Equal(6, Achievements().Length);
        }

        [Fact]
        public void WithAWrongPasswordSignInFailsAndTheSocialButtonsShowTheNotice()
        {
            CreatePlayer("Alice");
            JsonNode data = JsonNode.Parse(File.ReadAllText(LumosFile));
            // Only the server's copy of the password changes; the prefs keep the old one, so the
            // next sign-in fails.
            data["users"][LocalPlayer.ID]["password"] = "wrong";
            File.WriteAllText(LumosFile, data.ToJsonString());

            Restart();
            Run(6f);
            Assert.True(Logged("Failed to authenticate user"));
            Assert.False(LumosManager.IsReady());
            // Every social entry point must lead to the notice instead of its own window. The back
            // button closes the notice before the next button is tried.
            foreach (string button in new[] { "AchievementsButton", "LeaderboardButton", "LeaderboardUIButton", "ProfileButton" })
            {
                Open(button);
                Assert.True(Shown("SocialNotAvailableWindow"), button);
                Assert.False(Shown("AchievementsWindow") || Shown("LeaderboardWindow") || Shown("ProfileWindow"), button);
                Open("SocialNotAvailableWindowBackButton");
            }
            AssertNoExceptions();
        }

        [Fact]
        public void GameEventsBecomeProgressShownInTheAchievementsWindow()
        {
            CreatePlayer("Alice");
            // Each event adds its share. One friend, one win, 5000 points and one bought item each
            // give 10%. Unlocking scene 3 gives 50% of the rescue goal. Coins from both game
            // modes, 20 + 30, add up to 50% of one gem count.
            Friendlist.AddFriend("BOB1", "Bob");
            Raise(typeof(OnlineGameLogic), "OnWonMatch");
            Raise(typeof(OnlineGameLogic), "OnNewScore", 5000);
            Raise(typeof(LocalSingleplayerGameLogic), "OnNewSceneUnlocked", SceneID.LocalSingleplayerScene3);
            Raise(typeof(BuyButton), "OnBoughtItem", ItemCategory.weapon, ItemLabels.weapon0);
            Raise(typeof(OnlineGameLogic), "OnCollectedCoins", 20);
            Raise(typeof(LocalSingleplayerGameLogic), "OnCollectedCoins", 30);

            Open("AchievementsButton");
            Assert.True(Shown("AchievementsWindow"));
            Assert.Equal("10%", Text("addFriendsProgress"));
            Assert.Equal("10%", Text("winMatchesProgress"));
            Assert.Equal("10%", Text("getPointsProgress"));
            Assert.Equal("50%", Text("rescueKnightsProgress"));
            Assert.Equal("10%", Text("buyItemsProgress"));
            Assert.Equal("50%", Text("collectGemsProgress"));
            // A reward stays unclickable until its achievement reaches 100%.
            Assert.False(Clickable("rescueKnightsReward"));
            AssertNoExceptions();
        }

        [Fact]
        public void CompletedAchievementsRewardIsCollectedOnce()
        {
            CreatePlayer("Alice");
            // Unlocking LocalMultiplayerScene1 puts the rescue achievement at 100% in one step.
            Raise(typeof(LocalSingleplayerGameLogic), "OnNewSceneUnlocked", SceneID.LocalMultiplayerScene1);
            int coins = LocalPlayer.Coins;

            Open("AchievementsButton");
            Assert.Equal("100%", Text("rescueKnightsProgress"));
            Assert.True(Clickable("rescueKnightsReward"));
            Assert.False(Clickable("addFriendsReward"));
            // The second click must add nothing, so coins rise by 10 exactly once.
            Click("rescueKnightsReward");
            Click("rescueKnightsReward");
            Assert.Equal(coins + 10, LocalPlayer.Coins);

            // Closing and reopening the window must not bring the collected reward back.
            Open("AchievementsBackButton");
            Open("AchievementsButton");
            Assert.False(Clickable("rescueKnightsReward"));
            AssertNoExceptions();
        }

        [Fact]
        public void AddedProgressIsCappedAndPaysGemsOnlyWhenItCompletes()
        {
            CreatePlayer("Alice");
            int coins = LocalPlayer.Coins;
            // 40000 points give 80%, compared to 3 decimals. A second 40000 would reach 160% but
            // is capped at 100, and the 5 coins are paid on that completing step. A third 40000
            // changes neither value.
            Raise(typeof(OnlineGameLogic), "OnNewScore", 40000);
            Assert.Equal(80d, Progress(AchievementsManager.GET_POINTS), 3);
            Assert.Equal(coins, LocalPlayer.Coins);
            Raise(typeof(OnlineGameLogic), "OnNewScore", 40000);
            Assert.Equal(100d, Progress(AchievementsManager.GET_POINTS));
            Assert.Equal(coins + 5, LocalPlayer.Coins);
            Raise(typeof(OnlineGameLogic), "OnNewScore", 40000);
            Assert.Equal(100d, Progress(AchievementsManager.GET_POINTS));
            Assert.Equal(coins + 5, LocalPlayer.Coins);
        }

        [Fact]
        public void RescueProgressIsSetButNeverLowered()
        {
            CreatePlayer("Alice");
            // Scene 3 sets rescue progress to 50%. The later, lower scene 1 leaves it at 50%, and
            // scene 6 raises it to 100%.
            Raise(typeof(LocalSingleplayerGameLogic), "OnNewSceneUnlocked", SceneID.LocalSingleplayerScene3);
            Raise(typeof(LocalSingleplayerGameLogic), "OnNewSceneUnlocked", SceneID.LocalSingleplayerScene1);
            Assert.Equal(50d, Progress(AchievementsManager.RESCUE_KNIGHTS), 3);
            Raise(typeof(LocalSingleplayerGameLogic), "OnNewSceneUnlocked", SceneID.LocalSingleplayerScene6);
            Assert.Equal(100d, Progress(AchievementsManager.RESCUE_KNIGHTS));
        }

        [Fact]
        public void LeaderboardOpensOnThePlayersPageAndItsButtonsPage()
        {
            // Seven entries with five rows per page: the window opens on the page holding ranks 6
            // and 7. Row 2 is blank, and Alice's own row uses the LeaderboardPlayer material.
            Scores(6);
            Open("LeaderboardButton");
            Assert.Equal("6. Player6", Text("LeaderboardName0"));
            Assert.Equal("7. Alice", Text("LeaderboardName1"));
            Assert.Equal("350", Text("LeaderboardScore1"));
            Assert.Equal("", Text("LeaderboardName2"));
            Assert.Equal("LeaderboardPlayer", Get<Renderer>("LeaderboardName1").material.name);

            Click("LeaderboardPreviousButton");
            Assert.Equal("1. Player1", Text("LeaderboardName0"));
            // The first page ends at rank 5, Player5 with 500.
            Assert.Equal("500", Text("LeaderboardScore4"));
            Click("LeaderboardNextButton");
            Assert.Equal("6. Player6", Text("LeaderboardName0"));
            Click("LeaderboardFirstButton");
            Assert.Equal("1. Player1", Text("LeaderboardName0"));
            Click("LeaderboardUserButton");
            Assert.Equal("7. Alice", Text("LeaderboardName1"));
            // Refresh reloads from the first page, not from the page that was showing.
            Click("LeaderboardRefreshButton");
            Run(0.1f);
            Assert.Equal("1. Player1", Text("LeaderboardName0"));
            AssertNoExceptions();
        }

        [Fact]
        public void RefreshLoadsANewScoreIntoTheEmptyLeaderboard()
        {
            CreatePlayer("Alice");
            Open("LeaderboardButton");
            // An empty leaderboard shows blank rows instead of failing.
            Assert.Equal("", Text("LeaderboardName0"));
            LumosManager.SubmitScore(350, "default");
            Run(0.1f);
            Click("LeaderboardRefreshButton");
            Run(0.1f);
            Assert.Equal("1. Alice", Text("LeaderboardName0"));
            AssertNoExceptions();
        }

        [Fact]
        public void LeaderboardPagingStopsAtBothEnds()
        {
            // Five others and Alice make six entries, so Alice sits alone on the second page. Next
            // is disabled there, and a direct call must not move past the end either.
            Scores(5);
            Open("LeaderboardButton");
            SimpleLeaderboard leaderboard = Object.FindObjectOfType<SimpleLeaderboard>();
            Assert.False(Clickable("LeaderboardNextButton"));
            leaderboard.ShowNextLeaderboardEntries();
            Run(0.1f);
            Assert.Equal("6. Alice", Text("LeaderboardName0"));

            Click("LeaderboardPreviousButton");
            // On the first page Previous and First are disabled, and a direct call to
            // ShowPreviousLeaderboardEntries stays on page one.
            Assert.False(Clickable("LeaderboardPreviousButton"));
            Assert.False(Clickable("LeaderboardFirstButton"));
            leaderboard.ShowPreviousLeaderboardEntries();
            Run(0.1f);
            Assert.Equal("1. Player1", Text("LeaderboardName0"));
            Assert.True(Clickable("LeaderboardNextButton"));
        }

        [Fact]
        public void LeaderboardThatCannotLoadShowsTheFailureWindow()
        {
            CreatePlayer("Alice");
            // Text that is not valid JSON makes the leaderboard load fail, which must lead to the
            // failure window and not to an empty leaderboard.
            File.WriteAllText(LumosFile, "{ broken");
            Open("LeaderboardButton");
            Assert.True(Shown("LeaderboardFailedWindow"));
            Assert.False(Shown("LeaderboardWindow"));
        }

        [Fact]
        public void ProfileShowsNameWonLostAndScore()
        {
            CreatePlayer("Alice");
            LocalPlayer.PlayedMatches = 12;
            LocalPlayer.WonMatches = 5;
            LocalPlayer.TotalScore = 1234;
            Open("ProfileButton");
            Assert.Equal("Alice", Text("ProfileName"));
            Assert.Equal("5", Text("ProfileWon"));
            // Lost is played minus won: 12 − 5 = 7.
            Assert.Equal("7", Text("ProfileLost"));
            Assert.Equal("1234", Text("ProfileScore"));
            AssertNoExceptions();
        }
    }
}
