/*
 * Drives two players on one machine through online play against the game's server code, by
 * swapping prefs files and restarting the program between their turns. OnlineTest gives every
 * class here the same steps: NewPlayer makes an account under a prefs file, Become later reruns
 * the program as that account, and Reload reads a saved game back by key. The tests cover saved
 * games and their keys and turn clock, the event lobby feed, a turn-based match played across
 * several runs, saved end states, and a live match relayed through a second client that the test
 * holds itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Two players on one machine (two prefs files, one server folder).</summary>
    public abstract class OnlineTest : MatchTest
    {
        /// <summary>
        /// Every saved game made here uses this scene; the key and the match-list lookups are
        /// filtered by it.
        /// </summary>
        protected const SceneID ONLINE = SceneID.OnlineMultiplayerScene;

        /// <summary>A new player in a prefs file of his own; answers his ConnectUserId.</summary>
        protected string NewPlayer(string name, string prefs)
        {
            // The prefs file is chosen before Restart so that the restarted program reads and
            // writes that player's own file.
            UsePrefs(prefs);
            Restart();
            CreatePlayer(name);
            // The id is read after CreatePlayer, when the client has logged in as the new account;
            // tests compare it with the saved-game player fields.
            return PlayerIOManager.client.ConnectUserId;
        }

        /// <summary>A later run of the program as the player of that prefs file, until the title scene.</summary>
        protected void Become(string prefs)
        {
            UsePrefs(prefs);
            Restart();
            // Six seconds of game time lets the run log in and reach the title scene; the assert
            // stops the test before any server call on a client that is not ready.
            Run(6f);
            Assert.True(PlayerIOManager.IsReady());
        }

        protected static SaveableGame Reload(SaveableGame game)
        {
            // The game is read again from the server by its key, not from the local object. Single
            // fails the test if the key finds no game or more than one.
            return Answer<List<SaveableGame>>(cb => SaveableGame.LoadGameWithKey(PlayerIOManager.client, game.GetKey(), cb)).Single();
        }

        /// <summary>
        /// Hides the base Logic with the online type; it is null while the current logic is not an
        /// OnlineGameLogic, which is why the waits check for null first.
        /// </summary>
        protected static new OnlineGameLogic Logic { get { return GameLogic.Instance as OnlineGameLogic; } }
    }

    public class SavedGameTests : OnlineTest
    {
        [Fact]
        public void SavedGameRoundTripsThroughTheServerAndFillsTheMatchList()
        {
            string alice = NewPlayer("Alice", "alice.json");
            string bob = NewPlayer("Bob", "bob.json");
            // The knight data is read while Bob's prefs are active, so this string is Bob's team
            // and is expected back unchanged as KnightsOfPlayer0.
            string bobsKnights = Soldier.GetDataOfAllSoldiersAsString();
            SaveableGame invite = null;
            // Alice's id goes in without its first six characters, yet the later check expects her
            // full id in Player1ID. The trailing true ends up as the Friends flag.
            Assert.True(Answer<bool>(cb => invite = SaveableGame.CreateInvite(PlayerIOManager.client, "Bob", bob, "<pending>", alice.Substring(6), bobsKnights, ONLINE, true, cb)));

            int lists = 0;
            // The counter is subscribed before the refresh so the single update it triggers is
            // counted.
            MatchMaker.Instance.OnGotUpdatedGamesList += () => lists++;
            MatchMaker.Instance.RefreshMatchList();
            // The refresh answers through the server; 0.2 seconds of game time lets its callback
            // arrive before the checks.
            Run(0.2f);
            Assert.Equal(1, lists);
            // Open matches are filtered by scene: the same invite is absent under Tutorial and
            // found under the online scene, both as a list and by opponent.
            Assert.Empty(MatchMaker.Instance.GetOpenMatches(SceneID.Tutorial));
            SaveableGame open = Assert.Single(MatchMaker.Instance.GetOpenMatches(ONLINE));
            Assert.Same(open, MatchMaker.Instance.GetOpenMatchAgainstPlayer(alice, ONLINE));
            Assert.Null(MatchMaker.Instance.GetOpenMatchAgainstPlayer(alice, SceneID.Tutorial));
            Assert.Equal(invite.GetKey(), open.GetKey());
            // The inviter is player 0 and the invited player is player 1, still with the
            // placeholder name; the first turn belongs to the invited player.
            Assert.Equal(new[] { bob, "Bob", alice, "<pending>", alice }, new[] { open.Player0ID, open.Player0Name, open.Player1ID, open.Player1Name, open.PlayersTurn });
            // A fresh invite still waits for player 1's data: Initialize is set, and neither
            // player 1's data nor a winner is valid yet.
            Assert.True(open.Initialize && open.Friends && !open.IsSecondPlayerDataValid() && !open.IsWinnerValid());
            Assert.Equal(bobsKnights, open.KnightsOfPlayer0);
            Assert.Equal(6, open.NumSoldiersPerTeam);
            Assert.False(Friendlist.IsFriend(alice));

            Become("alice.json");
            // Alice's run finds the invite by her own id, with at most ten games asked for.
            SaveableGame game = Assert.Single(Answer<List<SaveableGame>>(cb => SaveableGame.LoadGamesForPlayer(PlayerIOManager.client, alice, 10, cb)));
            // Filling in player 1's name and knights clears Initialize and makes player 1's data
            // valid, as the checks after the reload show.
            Assert.True(Answer<bool>(cb => game.SetInvitedData("Alice", Soldier.GetDataOfAllSoldiersAsString(), cb)));
            // Update arguments in order: whose turn is next, four numbers, the board before, the
            // shot, the board after, the last action and a chat line.
            Assert.True(Answer<bool>(cb => game.Update(bob, 1, 2, 3, 4, "before", "3_1.5_-2", "after", Action.shot, "hi", cb)));
            game = Reload(game);
            Assert.Equal(new[] { "Alice", bob, "before", "3_1.5_-2", "after", "hi" }, new[] { game.Player1Name, game.PlayersTurn, game.InitialSituation, game.Shot, game.FinalSituation, game.LastChatMessage });
            Assert.Equal(Action.shot, game.LastAction);
            Assert.True(game.IsSecondPlayerDataValid() && !game.Initialize);
            // Alice is saved as winner; afterwards only Player1SawEnd is set, and Player0SawEnd
            // stays false until Bob sees the end.
            Assert.True(Answer<bool>(cb => game.SaveFinishedGame(alice, false, true, cb)));
            game = Reload(game);
            Assert.Equal(alice, game.Winner);
            Assert.True(!game.Player0SawEnd && game.Player1SawEnd);

            Become("bob.json");
            // Bob's refresh after the finished game makes Alice his friend, which she was not when
            // the invite was made.
            MatchMaker.Instance.RefreshMatchList();
            Run(0.2f);
            Assert.True(Friendlist.IsFriend(alice));
            game = MatchMaker.Instance.GetOpenMatchAgainstPlayer(alice, ONLINE);
            Assert.True(Answer<bool>(cb => game.MarkSecondPlayerSawGameEnd(cb)));
            // Both flags are read from two separate reloads, so each comes from the server and not
            // from the local object.
            Assert.True(Reload(game).Player0SawEnd && Reload(game).Player1SawEnd);
            string key = game.GetKey();
            // ResetForReplay clears the key locally and hands the first turn to Alice; the next
            // Update saves under the same key again.
            game.ResetForReplay();
            Assert.False(game.IsKeyValid());
            Assert.Equal(alice, game.PlayersTurn);
            Assert.True(Answer<bool>(cb => game.Update(alice, 0, 0, 0, 0, "b", "invalid", "b", Action.none, "", cb)));
            Assert.Equal(key, game.GetKey());
            game = Reload(game);
            // The replayed game on the server has no winner and neither end flag set.
            Assert.True(!game.IsWinnerValid() && !game.Player0SawEnd && !game.Player1SawEnd);

            Assert.True(Answer<bool>(cb => game.Delete(cb)));
            // Delete removes it everywhere: no game between the two players, none in the match
            // list, and none under the old key.
            Assert.Empty(GamesBetween(bob, alice));
            MatchMaker.Instance.RefreshMatchList();
            Run(0.2f);
            Assert.Empty(MatchMaker.Instance.GetOpenMatches(ONLINE));
            Assert.Empty(Answer<List<SaveableGame>>(cb => SaveableGame.LoadGameWithKey(PlayerIOManager.client, key, cb)));
            AssertNoExceptions();
        }

        [Fact]
        public void KeyIsTheSceneAndTheSmallerCharactersOfBothIdsWhoeverSaves()
        {
            NewPlayer("Alice", "alice.json");
            Client client = PlayerIOManager.client;
            // Two ids that agree on "simple" and differ after it; CreateInvite is called here
            // without a callback.
            SaveableGame one = SaveableGame.CreateInvite(client, "A", "simpleQZBC", "B", "simpleRAXY", "k", ONLINE);
            // Same pair with the roles swapped and without the "simple" prefix on either id.
            SaveableGame two = SaveableGame.CreateInvite(client, "B", "RAXY", "A", "QZBC", "k", ONLINE);
            SaveableGame tutorial = SaveableGame.CreateInvite(client, "A", "QZBC", "B", "RAXY", "k", SceneID.Tutorial);
            // Position by position the smaller character wins: s,i,m,p,l,e agree, then Q<R, A<Z,
            // B<X, C<Y, giving simpleQABC after the scene's two digits.
            Assert.Equal("11simpleQABC", one.GetKey());
            Assert.Equal(one.GetKey(), two.GetKey());
            // The tutorial scene changes only the leading digits, so the same pair keeps a
            // separate game per scene.
            Assert.Equal("12simpleQABC", tutorial.GetKey());
            // Another pair whose ids start alike keeps its own match.
            Assert.Equal("11simpleQABA", SaveableGame.CreateInvite(client, "A", "QZBC", "C", "RAXA", "k", ONLINE).GetKey());
            // The invites above were saved without callbacks; this run gives their saves time to
            // finish before the count.
            Run(0.2f);
            // Three games hold simpleQZBC: the two swapped invites share one key, and the tutorial
            // and the QABA pair each have their own.
            Assert.Equal(3, Answer<List<SaveableGame>>(cb => SaveableGame.LoadAllGamesWithPlayer(client, "simpleQZBC", 10, cb)).Count);
        }

        [Fact]
        public void TurnTimeRunsSeventyTwoHoursFromTheLastSave()
        {
            NewPlayer("Alice", "alice.json");
            // An invite made on a device five hours ahead of UTC has the whole 72 hours.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT-5");
            // TimeZoneInfo caches the local zone; clearing it makes the change of TZ take effect
            // for the invite and again after restoring.
            TimeZoneInfo.ClearCachedData();
            SaveableGame game = SaveableGame.CreateInvite(PlayerIOManager.client, "A", "QZBC", "B", "RAXY", "k", ONLINE);
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            // A fresh invite has 72 × 60 = 4320 minutes left, less the moments the test has taken,
            // so 4319 to 4320.
            Assert.InRange(game.GetRemainingTimeForTurn().TotalMinutes, 72 * 60 - 1, 72 * 60);
            // 71 hours ago leaves 72 − 71 = 1 hour, 59 to 60 minutes.
            game.LastSave = DateTime.UtcNow.AddHours(-71);
            Assert.InRange(game.GetRemainingTimeForTurn().TotalMinutes, 59, 60);
            Assert.True(Answer<bool>(cb => game.Update("simpleQZBC", 0, 0, 0, 0, "s", "invalid", "s", Action.none, "", cb)));
            // After saving and reloading there are still 58 to 60 minutes left, so the stored
            // LastSave is the one set on the object and not the moment of this Update.
            Assert.InRange(Reload(game).GetRemainingTimeForTurn().TotalMinutes, 58, 60);
            game.LastSave = DateTime.UtcNow.AddHours(-73);
            // 73 hours is past the limit; the remaining time is clamped at zero, not negative.
            Assert.Equal(TimeSpan.Zero, game.GetRemainingTimeForTurn());
        }
    }
}

namespace Game.Tests
{
    public class EventFeedTests : OnlineTest
    {
        [Fact]
        public void FeedShowsJoinsChatTheNewestTenEventsAndThePlayerCount()
        {
            CreatePlayer("Alice");
            // One second lets the player connect to the event lobby before the feed is read.
            Run(1f);
            EventLobbyWindow feed = UnityEngine.Object.FindObjectOfType<EventLobbyWindow>();
            Assert.True(EventLobby.IsConnected());
            // The newest line sits at index 0, and the feed counts the one connected player.
            Assert.Equal("Alice has joined", feed.lines[0].text);
            Assert.Equal("1", feed.numConnectedPlayers.text);

            // A second client, logged in as BOB1, joins the same lobby room so that it can post
            // events; a failed join fails the test.
            Connection other = Answer<Connection>(cb => NewClient("BOB1").Multiplayer.CreateJoinRoom("$service-room$", "EventLobby", true, null, null, cb, e => Assert.Fail(e.Message)));
            Run(0.1f);
            Assert.Equal("2", feed.numConnectedPlayers.text);
            for (int i = 1; i <= 10; i++) other.Send("EVENT", "event " + i);
            Run(0.1f);
            // Ten events shown newest first, event 10 down to event 1, and the whole line list is
            // compared, so it holds exactly ten lines.
            Assert.Equal(Enumerable.Range(1, 10).Reverse().Select(i => "event " + i), feed.lines.Select(l => l.text));

            Click("EventLobbyChatButton");
            Type("hello there");
            Run(0.1f);
            Assert.Equal("Alice says \"hello there\"", feed.lines[0].text);
            Click("EventLobbyChatButton");
            // An empty message posts nothing: the top two lines stay as they were.
            Type("");
            Run(0.1f);
            Assert.Equal("Alice says \"hello there\"", feed.lines[0].text);
            Assert.Equal("event 10", feed.lines[1].text);
            Click("EventLobbyChatButton");
            // A trailing newline does not end up in the line; it shows as "once".
            Type("once\n");
            Run(0.1f);
            Assert.Equal(new[] { "Alice says \"once\"", "Alice says \"hello there\"" }, feed.lines.Take(2).Select(l => l.text));

            other.Disconnect();
            Run(0.1f);
            // The count drops again once the second client disconnects.
            Assert.Equal("1", feed.numConnectedPlayers.text);
            AssertNoExceptions();
        }
    }
}

namespace Game.Tests
{
    public class OnlineMatchTests : OnlineTest
    {
        /// <summary>The saved game between the two players.</summary>
        private static SaveableGame Saved(string one, string other) { return Assert.Single(GamesBetween(one, other)); }

        /// <summary>Continues the saved game against that player from the title, until the match has started.</summary>
        private static void Continue(string other)
        {
            // The match list has to be refreshed first so that the lookup by opponent finds the
            // saved game.
            MatchMaker.Instance.RefreshMatchList();
            Run(0.2f);
            MatchMaker.Instance.ContinueFriendlyMatchAsync(MatchMaker.Instance.GetOpenMatchAgainstPlayer(other, ONLINE));
            // Continuing is asynchronous; the match is ready once the online logic exists and
            // reports the game as started.
            Assert.True(RunUntil(() => Logic != null && Logic.GameStarted()));
        }


        [Fact]
        public void MatchIsPlayedOneTurnAtATimeAcrossRuns()
        {
            string alice = NewPlayer("Alice", "alice.json");
            string bob = NewPlayer("Bob", "bob.json");
            Become("alice.json");
            // Alice's run invites Bob as a friend; she becomes player 0 and the turn is Bob's.
            Assert.True(Answer<bool>(cb => MatchMaker.CreateInviteForPlayer(bob, "Bob", ONLINE, true, cb)));

            // Bob takes the invite: his knights are saved, both teams come from the saved knights, he shoots.
            Become("bob.json");
            Continue(alice);
            Assert.True(Logged("Message INDEX(0)"));
            // Knight 0 is Alice's, knight 1 Bob's, both built from the saved knight data.
            Assert.True(RunUntil(() => Knight(1).IsReady()));
            Assert.Equal("Alice", Knight(0).Description);
            Assert.Equal("Bob", Knight(1).Description);
            // Bob's knight is dragged and let go to shoot; Drag answers whether it found the
            // knight.
            Assert.True(Host.Commands.Drag("Bob", 300f, -100f));
            Assert.True(RunUntil(() => Shown("GameOverWindow")));
            // The match is not over, so the end window only offers to continue later.
            Assert.Equal("Continue later", Text("GameOverText"));
            SaveableGame game = Saved(bob, alice);
            Assert.True(game.IsSecondPlayerDataValid() && !game.Initialize);
            Assert.Equal(alice, game.PlayersTurn);
            Assert.Equal(Action.shot, game.LastAction);
            // The shot is saved as knight index, then two numbers; Bob's first knight is index 6,
            // after Alice's six.
            Assert.Matches("^6_-?[0-9.]+_-?[0-9.]+$", game.Shot);
            Assert.True(game.IsFinalSituationValid());
            // Bob's knight position after his shot, so Alice's next run can be checked to start
            // from that board.
            Vector3 bobsKnight = Knight(1).transform.position;

            // Alice's turn starts from the board as Bob's shot left it.
            Become("alice.json");
            Continue(bob);
            Assert.True(RunUntil(() => Knight(0).IsReady()));
            // Compared to one decimal place, since the board is restored from the saved string.
            Assert.Equal(bobsKnight.x, Knight(1).transform.position.x, 1);
            Assert.True(Host.Commands.Drag("Alice", -300f, -100f));
            Assert.True(RunUntil(() => Shown("GameOverWindow")));
            game = Saved(bob, alice);
            Assert.Equal(bob, game.PlayersTurn);
            // Alice's shot starts with 0, her first knight.
            Assert.Matches("^0_", game.Shot);

            // Bob sees Alice's shot replayed from the board before it, then his shot brings down her base.
            Become("bob.json");
            // Bob's totals before the winning turn, for the differences checked afterwards.
            int score = LocalPlayer.TotalScore, played = LocalPlayer.PlayedMatches, won = LocalPlayer.WonMatches, coins = LocalPlayer.Coins;
            Continue(alice);
            Assert.True(RunUntil(() => Knight(1).IsReady()));
            Assert.True(Logged("ShowEnemysShot()"));
            // The replayed shot is logged with the first number of Alice's saved shot as its x.
            Assert.True(Logged("ExecuteShot((" + game.Shot.Split('_')[1]));
            // Alice's base is destroyed directly, so that Bob's next shot ends the match; the gems
            // are fixed at 7 so the payout can be checked.
            GameObjectManager.Instance.GetHomeBaseOfPlayer(0).Die(null);
            GameLogic.PlayerGems = 7;
            Assert.True(Host.Commands.Drag("Bob", 300f, -100f));
            Assert.True(RunUntil(() => Shown("GameOverWindow")));
            Assert.Equal("You win!", Text("GameOverText"));
            game = Saved(bob, alice);
            Assert.Equal(bob, game.Winner);
            Assert.True(game.Player1SawEnd && !game.Player0SawEnd);
            Assert.Equal(played + 1, LocalPlayer.PlayedMatches);
            Assert.Equal(won + 1, LocalPlayer.WonMatches);
            Assert.True(GameLogic.PlayerGems >= 7);
            // Coins grow by exactly the match's gems, and the score by the match points plus 1000
            // for the win.
            Assert.Equal(coins + GameLogic.PlayerGems, LocalPlayer.Coins);
            Assert.Equal(score + GameLogic.PlayerPoints + 1000, LocalPlayer.TotalScore);
            UnityEngine.SocialPlatforms.ILeaderboard board = Social.CreateLeaderboard();
            board.id = "default";
            Assert.True(Answer<bool>(cb => board.LoadScores(cb)));
            // The total score is also posted to the "default" leaderboard.
            Assert.Equal(LocalPlayer.TotalScore, board.localUserScore.value);

            // Alice sees the end: a loss, counted once.
            Become("alice.json");
            played = LocalPlayer.PlayedMatches;
            Continue(bob);
            Assert.True(RunUntil(() => Shown("GameOverWindow")));
            Assert.Equal("You loose!", Text("GameOverText"));
            // Alice's loss is counted once in her own run, and the server records that player 0
            // has seen the end.
            Assert.Equal(played + 1, LocalPlayer.PlayedMatches);
            Assert.True(Saved(bob, alice).Player0SawEnd);
            AssertNoExceptions();
        }
    }
}

namespace Game.Tests
{
    public class SavedTurnTests : OnlineTest
    {
        /// <summary>
        /// Bob's id as saved into each game; he never runs in this test.
        /// </summary>
        private const string BOB = "simpleBOB1";
        /// <summary>
        /// Filled in once by the test and read by every ContinueSaved call.
        /// </summary>
        private string alice, knights;

        /// <summary>A new run of Alice (player 0) continuing her saved game with Bob as saved with this turn, last action,
        /// age, shot and board, until the match logic has started; then its collectPoints and the gems are set.</summary>
        private void ContinueSaved(string turn, Action action, double hoursOld, bool collectPoints, string shot = "invalid", string board = "invalid")
        {
            Become("alice.json");
            // Every call builds a game for the same two ids and scene, so each save goes under the
            // same key and replaces the last one.
            SaveableGame game = SaveableGame.CreateInvite(PlayerIOManager.client, "Alice", alice, "Bob", BOB, knights, ONLINE);
            // Player 1's data is filled in without a callback; Bob's knights are Alice's data with
            // her name swapped for his.
            game.SetInvitedData("Bob", knights.Replace("Alice", "Bob"), null);
            // Set before Update, since the stored LastSave is the one on the object and decides
            // the turn's age.
            game.LastSave = DateTime.UtcNow.AddHours(-hoursOld);
            Assert.True(Answer<bool>(cb => game.Update(turn, 0, 0, 0, 0, board, shot, board, action, string.Empty, cb)));
            MatchMaker.Instance.ContinueFriendlyMatchAsync(game);
            // Waiting for soldiers, not for GameStarted, lets the test set collectPoints and the
            // gems before the end is counted.
            Assert.True(RunUntil(() => Logic != null && GameObjectManager.Instance.soldiers.Count > 0));
            Logic.collectPoints = collectPoints;
            GameLogic.PlayerGems = 7;
        }

        private static GameResult End()
        {
            // Waits for the end window and returns how the last game ended.
            Assert.True(RunUntil(() => Shown("GameOverWindow")));
            return GameLogic.GetResultOfLastGame();
        }

        [Fact]
        public void SavedActionsAndTheTurnsAgeDecideTheEndAndWhatItPays()
        {
            alice = NewPlayer("Alice", "alice.json");
            knights = Soldier.GetDataOfAllSoldiersAsString();

            // Bob surrendered and handed Alice the turn: a win, counted with points and gems.
            ContinueSaved(alice, Action.surrender, 0, true);
            // The board of a running match is kept to serve as a valid saved board in the shot
            // replays below.
            string board = GameObjectManager.Instance.GetSyncronizationString();
            int score = LocalPlayer.TotalScore, played = LocalPlayer.PlayedMatches, won = LocalPlayer.WonMatches, coins = LocalPlayer.Coins;
            Assert.Equal(GameResult.win, End());
            // A win pays one played match, one won match, the 7 gems as coins, and the points plus
            // 1000.
            Assert.Equal(new[] { played + 1, won + 1, coins + 7, score + GameLogic.PlayerPoints + 1000 },
                new[] { LocalPlayer.PlayedMatches, LocalPlayer.WonMatches, LocalPlayer.Coins, LocalPlayer.TotalScore });

            // Bob won and handed Alice the turn: a loss, counted without a bonus.
            ContinueSaved(alice, Action.win, 0, true);
            score = LocalPlayer.TotalScore; played = LocalPlayer.PlayedMatches; won = LocalPlayer.WonMatches; coins = LocalPlayer.Coins;
            Assert.Equal(GameResult.loss, End());
            // A loss counts the match and its points, but no win, coins or bonus.
            Assert.Equal(new[] { played + 1, won, coins, score + GameLogic.PlayerPoints },
                new[] { LocalPlayer.PlayedMatches, LocalPlayer.WonMatches, LocalPlayer.Coins, LocalPlayer.TotalScore });

            // A turn older than 72 hours ends the match against the one whose turn it was, unless the other surrendered.
            ContinueSaved(alice, Action.surrender, 73, true);
            // 73 hours with Alice to move and Bob's surrender saved: the surrender still decides
            // it, a win.
            Assert.Equal(GameResult.win, End());
            ContinueSaved(alice, Action.shot, 73, true);
            // Same age after a plain shot: Alice timed out on her turn and loses, with Bob saved
            // as winner.
            Assert.Equal(GameResult.loss, End());
            Assert.Equal(BOB, GamesBetween(alice, BOB).Single().Winner);
            // Out of collectPoints a win pays the gems only.
            ContinueSaved(BOB, Action.shot, 73, false);
            played = LocalPlayer.PlayedMatches; won = LocalPlayer.WonMatches; coins = LocalPlayer.Coins; score = LocalPlayer.TotalScore;
            Assert.Equal(GameResult.win, End());
            Assert.Equal(new[] { played, won, coins + 7, score }, new[] { LocalPlayer.PlayedMatches, LocalPlayer.WonMatches, LocalPlayer.Coins, LocalPlayer.TotalScore });

            // A saved shot is replayed only when it is a valid shot of an enemy knight.
            foreach (string shot in new[] { "invalid", "0_9000_3000", "6_-9000_3000" })
            {
                // Each shot: an unreadable string, knight 0 which is Alice's own, and knight 6
                // which is Bob's; only the last is an enemy shot.
                ContinueSaved(alice, Action.shot, 0, true, shot, board);
                Assert.True(RunUntil(() => Knight(0).IsReady()));
                Assert.Equal(shot.StartsWith("6"), Logged("ShowEnemysShot()"));
            }
            // The replayed shot is logged with its coordinates and knight index.
            Assert.True(Logged("ExecuteShot((-9000.0, 3000.0), 6)"));
            // A shot saved on a device with a decimal point replays the same on one with a decimal comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma; the shot string uses a point and must
            // still parse as -9000.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            ContinueSaved(alice, Action.shot, 0, true, "6_-9000.5_3000", board);
            Assert.True(RunUntil(() => Knight(0).IsReady()));
            // The culture is put back before the assertion so the rest of the test runs as before.
            CultureInfo.CurrentCulture = culture;
            Assert.True(Logged("ExecuteShot((-9000.5, 3000.0), 6)"));
            AssertNoExceptions();
        }
    }

    public class LiveMatchTests : OnlineTest
    {
        /// <summary>
        /// Every message the test's own connection receives, in order of arrival.
        /// </summary>
        private readonly List<Message> got = new List<Message>();
        private Connection other;

        /// <summary>The test's own connection to a room, as the other player's client; it keeps what it receives.</summary>
        private void OtherJoins(Action<Action<Connection>> join)
        {
            // The message handler is attached inside the join callback, before the connection is
            // handed on, so no message sent right after the join is missed.
            other = Answer<Connection>(cb => join(c => { c.OnMessage += (sender, m) => got.Add(m); cb(c); }));
        }

        /// <summary>
        /// Null when no message of that type has arrived yet.
        /// </summary>
        private Message Last(string type) { return got.LastOrDefault(m => m.Type == type); }

        /// <summary>SYNC_DATA in the order OnlineGameLogic.Syncronize writes it.</summary>
        private void SendSync(string turn, Action action, string before, string after, string shot, string chat)
        {
            Message last = Last("SYNC_DATA");
            // Fields 3 and 4 are copied from the last received SYNC_DATA; the 6 and the two flags
            // are sent as fixed values.
            other.Send("SYNC_DATA", turn, false, action.ToString(), last.GetString(3), last.GetString(4), before, after, shot, 6, chat, false);
        }

        [Fact]
        public void LiveMatchRelaysShotsSyncChatAndReplayBetweenBothClients()
        {
            string alice = NewPlayer("Alice", "alice.json");
            Client bob = NewClient("BOB1");
            // Alice's side creates the room first; the test's client joins it next.
            MatchMaker.Instance.StartNewFriendlyMatch("room1", true);
            Run(0.2f);
            OtherJoins(ok => bob.Multiplayer.JoinRoom("room1", null, ok, e => Assert.Fail(e.Message)));
            Run(0.1f);
            // The joiner is told its index, 1, and Alice's id.
            Assert.Equal(1, Last("INDEX").GetInt(0));
            Assert.Equal(alice, Last("INDEX").GetString(1));
            // The second client makes the saved game and names it with READY; the first saves its knights and answers START.
            SaveableGame game = null;
            Assert.True(Answer<bool>(cb => game = SaveableGame.CreateInvite(bob, "Bob", bob.ConnectUserId, string.Empty, alice, Soldier.GetDataOfAllSoldiersAsString().Replace("Alice", "Bob"), ONLINE, false, cb)));
            // READY carries the key of the game the second client saved.
            other.Send("READY", game.GetKey());
            Assert.True(RunUntil(() => Logic != null && Logic.GameStarted() && Knight(1).IsReady()));
            Assert.Equal(game.GetKey(), Last("START").GetString(0));
            // The first SYNC_DATA has its flag at index 10 set; the handover after a shot sends it
            // cleared.
            Assert.True(Last("SYNC_DATA").GetBoolean(10));
            Assert.Equal("Bob", Logic.GetEnemyName());

            // Alice shoots: the shot goes to the other side live, the turn is handed over when all is asleep.
            Assert.True(Host.Commands.Drag("Alice", 300f, -100f));
            // The turn is handed over only when a SYNC_DATA arrives with that flag cleared.
            Assert.True(RunUntil(() => Last("SYNC_DATA") != null && !Last("SYNC_DATA").GetBoolean(10)));
            Assert.Equal(6, Last("RECEIVE_SHOT").GetInt(0));
            Message sync = Last("SYNC_DATA");
            Assert.Equal(bob.ConnectUserId, sync.GetString(0));
            Assert.Equal("shot", sync.GetString(2));
            // Board field of the handover, used as the board before Bob's reply.
            string board = sync.GetString(6);

            // Bob chats and shoots: the chat shows in the enemy's window, the shot is replayed on this board.
            other.Send("CHAT", "nice one");
            Run(0.1f);
            Assert.Equal("nice one", GameObjectManager.Instance.leftMessageWindow.messageMesh.text);
            Vector3 start = Knight(0).transform.position;
            // Bob's live shot: knight 0 is pushed far to the right, and the test waits up to 10
            // seconds for it to move.
            other.Send("RECEIVE_SHOT", 0, 9000f, 3000f);
            Assert.True(RunUntil(() => Knight(0).transform.position.x > start.x + 1f, 10f));
            Assert.True(RunUntil(() => GameObjectManager.Instance.AreAllAsleep(), 20f));
            // Bob's SYNC_DATA hands the turn back to Alice with the board after his shot.
            SendSync(alice, Action.shot, board, GameObjectManager.Instance.GetSyncronizationString(), "0_9000_3000", "nice one");
            Assert.True(RunUntil(() => Ready(1), 20f));
            // A live shot is played directly, not replayed through ShowEnemysShot.
            Assert.False(Logged("ShowEnemysShot()"));

            // Alice chats back, then skips: the turn goes to Bob.
            Click("RightChatButton");
            Type("thanks");
            Run(0.1f);
            Assert.Equal("thanks", Last("CHAT").GetString(0));
            SkipTurn();
            Run(0.5f);
            // Skipping sends a SYNC_DATA with action skip and Bob as next player; the logic then
            // shows turn index 0.
            Assert.Equal("skip", Last("SYNC_DATA").GetString(2));
            Assert.Equal(bob.ConnectUserId, Last("SYNC_DATA").GetString(0));
            Assert.Equal(0, Logic.PlayersTurn);

            // Bob surrenders: Alice wins.
            SendSync(alice, Action.surrender, Last("SYNC_DATA").GetString(6), Last("SYNC_DATA").GetString(6), "0_9000_3000", string.Empty);
            Assert.True(RunUntil(() => Shown("GameOverWindow"), 20f));
            Assert.Equal(GameResult.win, GameLogic.GetResultOfLastGame());
            Assert.Equal("I surrender!", GameObjectManager.Instance.leftMessageWindow.messageMesh.text);
            Run(3f);

            // A replay asked for by both sides loads the match again; the turn goes to the other side.
            GameObjectManager before = GameObjectManager.Instance;
            Click("GameOverReplayButton");
            Run(1f);
            Assert.NotNull(Last("REQUEST_REPLAY"));
            Assert.True(Shown("WaitForReplayWindow"));
            // One side asking is not enough: the window waits and the scene is not reloaded.
            Assert.Same(before, GameObjectManager.Instance);
            other.Send("REQUEST_REPLAY");
            // Once both asked, a new GameObjectManager appears with the match started again.
            Assert.True(RunUntil(() => GameObjectManager.Instance != null && GameObjectManager.Instance != before && Logic.GameStarted()));
            Assert.Equal(0, Logic.PlayersTurn);

            // Back to the title closes the live connection: the other side is alone in the room.
            Click("BackToTitleScreenButton");
            Run(0.1f);
            Assert.False(PlayerIOManager.connection.Connected);
            // The other side is told only one player remains in the room.
            Assert.Equal(1, Last("NUM_PLAYER_UPDATE").GetInt(0));
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.TitleScene));
            AssertNoExceptions();
        }

        [Fact]
        public void ContinuedLiveMatchJoinsOnceTheOtherSideHasTheRoomAndNamesTheGame()
        {
            string alice = NewPlayer("Alice", "alice.json");
            Client bob = NewClient("BOB1");
            SaveableGame game = SaveableGame.CreateInvite(bob, "Bob", bob.ConnectUserId, "Alice", alice, Soldier.GetDataOfAllSoldiersAsString(), ONLINE);
            game.SetInvitedData("Alice", Soldier.GetDataOfAllSoldiersAsString(), null);
            // The saved turn is Bob's; no board or shot is valid yet.
            Assert.True(Answer<bool>(cb => game.Update(bob.ConnectUserId, 0, 0, 0, 0, "invalid", "invalid", "invalid", Action.none, string.Empty, cb)));

            // The room is not there yet: the join fails and is tried again until it is.
            MatchMaker.Instance.ContinueFriendlyMatchLive("room2", game, false);
            Run(0.5f);
            Assert.True(Logged("Unknown room 'room2'"));
            OtherJoins(ok => bob.Multiplayer.CreateJoinRoom("room2", "Tournament", false, null, null, ok, e => Assert.Fail(e.Message)));
            Assert.True(RunUntil(() => Logic != null && Logic.GameStarted()));
            // Once in the room, Alice's side sends READY with the saved game's key.
            Assert.Equal(game.GetKey(), Last("READY").GetString(0));
            Assert.Equal(0, Logic.PlayersTurn);
            // Two players are in the room when the match starts.
            Assert.Equal(2, Last("NUM_PLAYER_UPDATE").GetInt(0));
            AssertNoExceptions();
        }
    }
}
