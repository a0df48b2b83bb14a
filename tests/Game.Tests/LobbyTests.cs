// The lobby in the title scene: connecting, the player list, chat, challenges and the main menu's online entries.
// The other players are the test's own clients in the lobby room, speaking the Lobby's messages.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : GameTest
    {
        /// <summary>Another player: his client, his lobby connection and what it heard.</summary>
        private class Other
        {
            public Client Client;
            public Connection Con;
            public readonly List<string> Heard = new List<string>();
            public string Id { get { return Client.ConnectUserId; } }
        }

        private static string Me { get { return PlayerIOManager.client.ConnectUserId; } }

        private static Connection Enter(Client client, string roomId = "Lobby", string roomType = "Lobby", List<string> heard = null)
        {
            Connection con = null;
            client.Multiplayer.CreateJoinRoom(roomId, roomType, true, null, null, c =>
            {
                con = c;
                if (heard != null) c.OnMessage += (s, m) => heard.Add(m.ToString());
            }, e => Assert.Fail(e.Message));
            Run(0.1f);
            return con;
        }

        /// <summary>That player in that room, listening.</summary>
        private static Other Listen(Client client, string roomId = "Lobby", string roomType = "Lobby")
        {
            Other other = new Other { Client = client };
            other.Con = Enter(client, roomId, roomType, other.Heard);
            return other;
        }

        /// <summary>A player who joins the lobby and tells the others who he is, as Lobby does.</summary>
        private static Other Join(string name, bool visible = true, bool busy = false)
        {
            Other other = Listen(NewClient(name));
            other.Con.Send("PLAYER_INFO", other.Id, name, visible, busy);
            Run(0.5f);
            return other;
        }

        private static void Send(Other other, string type, params object[] values)
        {
            other.Con.Send(type, values);
            Run(0.2f);
        }

        /// <summary>Whether the window is in the list of shown windows (one leaves it as it starts hiding).</summary>
        private static bool Listed(string window) { return Window.ShownWindows.Any(w => w.name == window); }



        private static LobbyButton PlayerButton(int i) { return Get<LobbyButton>("LobbyPlayerButton" + i); }

        /// <summary>
        /// A saved game of Alice's against that player, who has put in his knights; his turn. A game's key takes the
        /// smaller character of the two ids at each place, so the others' ids begin with different 0s and 1s.
        /// </summary>
        private static SaveableGame Game(string name, string id)
        {
            SaveableGame game = SaveableGame.CreateInvite(PlayerIOManager.client, "Alice", Me, name, id, "k", SceneID.OnlineMultiplayerScene);
            game.SetInvitedData(name, "k", null);
            Run(0.1f);
            return game;
        }

        /// <summary>The symbols that a player button shows, and its name.</summary>
        private static string Shows(int i)
        {
            LobbyButton button = PlayerButton(i);
            IEnumerable<string> symbols = button.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "Name").Select(t => t.name);
            return button.nameTextMesh.text + ":" + string.Join(",", symbols);
        }

        /// <summary>Alice's lobby through the main menu's friendly entry (its warning the first time).</summary>
        private void OpenLobby()
        {
            Click("OnlineFriendlyButton");
            Run(2f);
            Click("ShowLobbyButton");
            Run(2f);
        }

        private static void Step(string button)
        {
            Click(button);
            Run(2f);
        }

        [Fact]
        public void TheLobbyConnectsToTheChatAndADropOrAFailedJoinShowItsWindows()
        {
            CreatePlayer("Alice");
            OpenLobby();
            Assert.Equal(ConnectionState.connected, Lobby.GetConnectionState());
            Assert.True(Listed("LobbyChatWindow") && Listed("LobbyWindow"));
            Assert.False(Listed("LobbyConnectingWindow"));

            // The same player joins from another device: the server drops this connection.
            Connection second = Enter(NewClient(LocalPlayer.ID, LocalPlayer.Password, false));
            Run(2f);
            Assert.Equal(ConnectionState.disconnected, Lobby.GetConnectionState());
            Assert.True(Listed("LobbyDisconnectedWindow"));

            // A room of that name that takes nobody more: joining it fails.
            second.Disconnect();
            Enter(NewClient("Bob"), "Lobby", "Tournament");
            Enter(NewClient("Carl"), "Lobby", "Tournament");
            Step("LobbyDisconnectedWindowBackButton");
            Step("OnlineFriendlyButton");
            Assert.True(Listed("LobbyConnectionFailedWindow"));
            Assert.Equal(ConnectionState.disconnected, Lobby.GetConnectionState());
            AssertNoExceptions();
        }

        [Fact]
        public void WithoutTheServerTheOnlineEntriesShowNotReadyAndTheLobbyWaitsForIt()
        {
            CreatePlayer("Alice");
            // The server forgot the player, so connecting fails; the title opens the lobby as after an online match.
            Directory.Delete(Path.Combine(Dir, "server"), true);
            Restart();
            TitleScreenWindow.showOnMenu = showOnMenu.playerlist;
            Run(8f);
            Assert.False(PlayerIOManager.IsReady());
            Assert.True(Listed("LobbyWaitForServerWindow"));
            Assert.Equal(ConnectionState.connecting, Lobby.GetConnectionState());

            Step("LobbyWaitForServerWindowBackButton");
            Step("OnlineFriendlyButton");
            Assert.True(Listed("LobbyServerNotReadyWindow"));
            Step("LobbyServerNotReadyWindowBackButton");
            Step("OnlineTournamentButton");
            Assert.True(Listed("LobbyServerNotReadyWindow"));
            // EventLobbyWindow.Start connects the event feed with no client here and throws; nothing else does.
            Assert.Single(Debug.Lines, l => l.StartsWith("Exception: "));
        }

        [Fact]
        public void TheListShowsGamesFriendsAndOthersInItsOrderAPageAtATimeWithTheirStates()
        {
            CreatePlayer("Alice");
            Friendlist.AddFriend("simpleEve", "Eve");
            Friendlist.AddFriend("simple0100", "Hal");
            Friendlist.AddFriend("simpleBob", "Bob");
            Game("Fred", "simple0000").Update(Me, 0, 0, 0, 0, "i", "s", "f", Action.none, "", null);
            Game("Hal", "simple0100");
            Game("Gina", "simple1000").SaveFinishedGame(Me, true, false, null);
            Run(0.1f);
            OpenLobby();
            MatchmakingButton matchmaking = Get<MatchmakingButton>("LobbyMatchmakingButton");
            Assert.False(matchmaking.Clickable);
            Other bob = Join("Bob");
            Join("Carl");
            Join("Dave", visible: false);
            Assert.True(matchmaking.Clickable);

            // Our turn, friends in games, online friends, offline friends, others in games, others online.
            Assert.StartsWith("Fred:Timer", Shows(0));
            Assert.StartsWith("2:23:59:", PlayerButton(0).timer.text);
            Assert.Equal("Hal:Friend,Offline,OtherTurn", Shows(1));
            Assert.Equal("Bob:Friend,Online", Shows(2));
            Assert.Equal("Eve:Friend,Offline", Shows(3));
            Assert.False(Get<ChangeLobbyNamesButton>("LobbyPreviousButton").Clickable);
            Step("LobbyNextButton");
            Assert.Equal(new[] { "Gina:Offline,Won", "Carl:Online", "Dave:Offline", ":" }, Enumerable.Range(0, 4).Select(Shows));
            Assert.False(Get<ChangeLobbyNamesButton>("LobbyNextButton").Clickable);
            Step("LobbyPreviousButton");
            Assert.StartsWith("Fred:", Shows(0));

            Click("LobbyInvisibleButton");
            Click("LobbyVisibleButton");
            Run(0.2f);
            Assert.Equal(new[] { "False", "True" }, bob.Heard.Where(h => h.StartsWith("Message PLAYER_INFO(\"" + Me)).Select(h => h.Split(", ")[2]).TakeLast(2));

            // Matchmaking starts with the first playable player: our turn against Fred, offline.
            Click("LobbyMatchmakingButton");
            Assert.True(MatchMaker.Instance.IsMatchMaking());
            Assert.False(Lobby.GetVisibility());
            AssertNoExceptions();
        }

        [Fact]
        public void ClickingAPlayerChallengesHimAndHisStartTakesBothIntoOneMatchRoom()
        {
            CreatePlayer("Alice");
            OpenLobby();
            Other bob = Join("Bob");
            Step("LobbyPlayerButton0");
            Assert.Contains("Message CHALLENGE(\"" + Me + "\", \"" + bob.Id + "\", \"Alice\")", bob.Heard);
            Assert.False(Listed("LobbyInviteInfoWindow"));
            Send(bob, "CHALLENGE_RECEIVED", bob.Id, Me);
            Run(2f);
            Assert.True(Listed("LobbyInviteInfoWindow"));
            Assert.Equal("You sent a challenge to " + System.Environment.NewLine + "Bob", Text("LobbyInviteInfoWindowText"));
            Assert.Equal(new[] { bob.Id }, Lobby.GetListOfChallengedPlayers());

            // He starts it: we make the match room as player 0, he joins it as player 1.
            Send(bob, "START", bob.Id, Me);
            Run(1f);
            Assert.True(Listed("LobbyMatchWindow"));
            Assert.False(Lobby.GetVisibility());
            Assert.True(MatchMaker.Instance.IsMatchMaking());
            Other match = Listen(bob.Client, Me + bob.Id, "Tournament");
            Run(0.2f);
            Assert.Contains("Message INDEX(1, \"" + Me + "\")", match.Heard);
            // As player 1 he saves the new game and names it; we put in our knights, answer START and load the match.
            SaveableGame game = SaveableGame.CreateInvite(bob.Client, "Bob", bob.Id, "", Me, Soldier.GetDataOfAllSoldiersAsString().Replace("Alice", "Bob"), SceneID.OnlineMultiplayerScene);
            Run(0.2f);
            Send(match, "READY", game.GetKey());
            Run(6f);
            Assert.Contains("Message START(\"" + game.GetKey() + "\")", match.Heard);
            Assert.Equal((int)SceneID.OnlineMultiplayerScene, Application.loadedLevel);
            Assert.Equal("Bob", ((OnlineGameLogic)GameLogic.Instance).GetEnemyName());
            // Saving the game told him (in the lobby too) to refresh his list. In the match we are invisible to the
            // lobby; back in it we are there again.
            Assert.Contains("Message UPDATE_MATCHLIST(\"" + bob.Id + "\")", bob.Heard);
            Assert.Equal("Message PLAYER_INFO(\"" + Me + "\", \"Alice\", False, False)", bob.Heard.Last(h => h.StartsWith("Message PLAYER_INFO")));
            Click("BackToTitleScreenButton");
            Run(6f);
            Step("OnlineFriendlyButton");
            Assert.True(Listed("LobbyWindow") && Lobby.GetVisibility());
            Assert.Equal("Message PLAYER_INFO(\"" + Me + "\", \"Alice\", True, False)", bob.Heard.Last(h => h.StartsWith("Message PLAYER_INFO")));
            AssertNoExceptions();
        }

        [Fact]
        public void AChallengeIsAnsweredDeniedCancelledOrRefusedAsBusy()
        {
            CreatePlayer("Alice");
            OpenLobby();
            Other bob = Join("Bob");
            Other carl = Join("Carl");
            Join("Dave", busy: true);
            Assert.Equal(new[] { "Bob:Online", "Carl:Online", "Dave:Busy" }, Enumerable.Range(0, 3).Select(Shows));
            Assert.False(PlayerButton(2).Clickable);

            // Bob challenges us: only he can be played, and anyone else hears that we are busy.
            Send(bob, "CHALLENGE", bob.Id, Me, "Bob");
            Run(2f);
            Assert.Contains("Message CHALLENGE_RECEIVED(\"" + Me + "\", \"" + bob.Id + "\")", bob.Heard);
            Assert.True(Listed("LobbyChallengeWindow") && Listed("LobbyWindow"));
            Assert.Equal("Bob challenges you", Text("LobbyChallengeWindowText"));
            Assert.Equal(new[] { true, false }, new[] { PlayerButton(0).Clickable, PlayerButton(1).Clickable });
            Assert.Contains("Message PLAYER_INFO(\"" + Me + "\", \"Alice\", True, True)", carl.Heard);
            Send(carl, "CHALLENGE", carl.Id, Me, "Carl");
            Assert.Contains("Message BUSY(\"" + Me + "\", \"" + carl.Id + "\")", carl.Heard);

            // We deny it: he hears so and we are back in the lobby.
            Step("LobbyDenyButton");
            Assert.Contains("Message CANCEL(\"" + Me + "\", \"" + bob.Id + "\")", bob.Heard);
            Assert.True(Listed("LobbyChatWindow") && Listed("LobbyWindow"));

            // He challenges again and withdraws it.
            Send(bob, "CHALLENGE", bob.Id, Me, "Bob");
            Run(2f);
            Send(bob, "CANCEL", bob.Id, Me);
            Run(2f);
            Assert.True(Listed("LobbyChatWindow") && !Listed("LobbyChallengeWindow"));

            // We challenge Carl and withdraw it; then Carl is busy elsewhere and refuses.
            Step("LobbyPlayerButton1");
            Send(carl, "CHALLENGE_RECEIVED", carl.Id, Me);
            Run(2f);
            Step("LobbyCancelChallengeButton");
            Assert.Contains("Message CANCEL(\"" + Me + "\", \"" + carl.Id + "\")", carl.Heard);
            Assert.True(Listed("LobbyChatWindow"));
            Step("LobbyPlayerButton1");
            Send(carl, "BUSY", carl.Id, Me);
            Run(2f);
            Assert.Equal("try again later", Text("LobbyInviteInfoWindowText"));
            Step("LobbyCancelChallengeButton");

            // Bob's third challenge we take by clicking him: he hears START and we join his match room as player 1.
            Send(bob, "CHALLENGE", bob.Id, Me, "Bob");
            Run(2f);
            Step("LobbyPlayerButton0");
            Assert.Contains("Message START(\"" + Me + "\", \"" + bob.Id + "\")", bob.Heard);
            Other match = Listen(bob.Client, bob.Id + Me, "Tournament");
            Run(1f);
            Assert.Contains(match.Heard, h => h.StartsWith("Message READY("));
            AssertNoExceptions();
        }

        [Fact]
        public void AnOfflinePlayerGetsAnInviteThenOurTurnsOneAtATimeAndSavesTellTheOtherToRefresh()
        {
            CreatePlayer("Alice");
            Friendlist.AddFriend("simple0000", "Eve");
            OpenLobby();
            Other bob = Join("Bob");
            Assert.Equal("Eve:Friend,Offline", Shows(0));
            Step("LobbyPlayerButton0");
            Assert.True(Listed("LobbyInviteInfoWindow"));
            Assert.Equal("You sent a challenge to " + System.Environment.NewLine + "Eve", Text("LobbyInviteInfoWindowText"));
            // The saved invite tells Eve to refresh her list; it is her turn now.
            Assert.Contains("Message UPDATE_MATCHLIST(\"simple0000\")", bob.Heard);
            Step("LobbyCancelChallengeButton");
            Step("OnlineFriendlyButton");
            Assert.Equal("Eve:Friend,Offline,OtherTurn", Shows(0));
            Assert.False(PlayerButton(0).Clickable);

            // Eve takes her turn elsewhere and her save tells us (through Bob's connection here) to refresh.
            Client eve = NewClient("0000");
            SaveableGame game = null;
            SaveableGame.LoadAllGamesWithPlayer(eve, eve.ConnectUserId, 10, list => game = list[0]);
            Run(0.1f);
            game.SetInvitedData("Eve", Soldier.GetDataOfAllSoldiersAsString().Replace("Alice", "Eve"), null);
            game.Update(Me, 0, 0, 0, 0, "invalid", "invalid", "invalid", Action.none, "", null);
            Run(0.1f);
            Send(bob, "UPDATE_MATCHLIST", Me);
            Assert.StartsWith("Eve:Timer,Friend,Offline", Shows(0));
            Click("LobbyPlayerButton0");
            Run(6f);
            Assert.Equal((int)SceneID.OnlineMultiplayerScene, Application.loadedLevel);
            Assert.Equal("Eve", ((OnlineGameLogic)GameLogic.Instance).GetEnemyName());
            AssertNoExceptions();
        }

        [Fact]
        public void IsMatchPlayableFollowsTheChallengeTheOnlineStateAndTheTurn()
        {
            CreatePlayer("Alice");
            OpenLobby();
            Other bob = Join("Bob");
            Join("Carl", busy: true);
            LobbyPlayer online = Lobby.GetPlayerlist()[0], busy = Lobby.GetPlayerlist()[1];
            LobbyPlayer offline = new LobbyPlayer("simple0000", "Eve", false);
            SaveableGame game = Game("Eve", "simple0000");
            Assert.False(Lobby.IsMatchPlayable(null, null));
            Assert.True(Lobby.IsMatchPlayable(online, null));
            Assert.False(Lobby.IsMatchPlayable(busy, null));
            Assert.True(Lobby.IsMatchPlayable(offline, null));
            Assert.False(Lobby.IsMatchPlayable(offline, game));
            game.Update(Me, 0, 0, 0, 0, "i", "s", "f", Action.none, "", null);
            Assert.True(Lobby.IsMatchPlayable(offline, game));
            // His turn is ours to end once its time ran out.
            game.Update("simple0000", 0, 0, 0, 0, "i", "s", "f", Action.none, "", null);
            Assert.False(Lobby.IsMatchPlayable(offline, game));
            game.LastSave = System.DateTime.UtcNow.AddHours(-73);
            Assert.True(Lobby.IsMatchPlayable(offline, game));
            // A finished match opens while we have not seen its end, and again once both have (a rematch).
            game.SaveFinishedGame("simple0000", false, true, null);
            Assert.True(Lobby.IsMatchPlayable(offline, game));
            game.SaveFinishedGame("simple0000", true, false, null);
            Assert.True(Lobby.IsMatchPlayable(offline, game));
            SaveableGame ended = Game("Eve", "simple0000");
            ended.SaveFinishedGame(Me, true, false, null);
            Assert.False(Lobby.IsMatchPlayable(offline, ended));

            // A game on his turn is played live while he is online, and waits for him while he is invisible.
            SaveableGame his = Game("Bob", bob.Id);
            Assert.True(Lobby.IsMatchPlayable(online, his));
            Send(bob, "PLAYER_INFO", bob.Id, "Bob", false, false);
            Assert.False(Lobby.IsMatchPlayable(online, his));
            Send(bob, "PLAYER_INFO", bob.Id, "Bob", true, false);

            // While we wait for an answer nobody is playable.
            Lobby.StartMatchWithPlayer(online);
            Assert.False(Lobby.IsMatchPlayable(offline, null));
            AssertNoExceptions();
        }

        [Fact]
        public void TheOnlineEntriesWarnOnceThenGoOnAndTheirCancelAndLeaveButtonsGoBack()
        {
            CreatePlayer("Alice");
            Step("OnlineFriendlyButton");
            Assert.True(Listed("LobbyFriendlyWarningWindow"));
            Step("ShowLobbyButton");
            Assert.True(Listed("LobbyWindow"));
            Join("Dave", busy: true);
            Step("LobbyLeaveButton");
            Assert.True(Listed("MainMenuWindow"));
            Step("OnlineFriendlyButton");
            Assert.True(Listed("LobbyWindow"));
            Step("LobbyLeaveButton");

            // Nobody is free, so matchmaking only waits.
            Step("OnlineTournamentButton");
            Assert.True(Listed("LobbyTournamentWarningWindow"));
            Step("TournamentMatchmakingButton");
            Assert.True(Listed("LobbyMatchWindow"));
            Assert.Equal("Seeking Opponent... please wait", Text("LobbyMatchWindowText"));
            Step("LobbyCancelMatchButton");
            Assert.True(Listed("LobbyChatWindow"));
            Assert.False(MatchMaker.Instance.IsMatchMaking());
            Step("LobbyLeaveButton");
            Step("OnlineTournamentButton");
            Assert.True(Listed("LobbyMatchWindow"));
            AssertNoExceptions();
        }

        [Fact]
        public void TheChatSendsTheTypedLineToTheRoomAndShowsTheNewestLinesAndThePlayerCount()
        {
            CreatePlayer("Alice");
            OpenLobby();
            TextMesh count = Get<ChatLobbyWindow>("LobbyChatWindow").numConnectedPlayers;
            Assert.Equal("1", count.text);
            Other bob = Join("Bob");
            Join("Carl", visible: false);
            Assert.Equal("2", count.text);

            Click("LobbyChatButton");
            Type("hello all");
            Run(0.5f);
            Send(bob, "CHAT", "Bob: hi Alice");
            Assert.Contains("Message CHAT(\"Alice: hello all\")", bob.Heard);
            TextMesh[] lines = Get<ChatLobbyWindow>("LobbyChatWindow").lines;
            Assert.Equal(new[] { "Bob: hi Alice", "Alice: hello all", "" }, lines.Take(3).Select(l => l.text));

            // Empty text sends nothing.
            Click("LobbyChatButton");
            Type("");
            Run(0.5f);
            Assert.Single(bob.Heard, h => h.StartsWith("Message CHAT"));
            AssertNoExceptions();
        }
    }
}
