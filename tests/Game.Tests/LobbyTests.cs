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

        private static Client NewClient(string name, string password = "pw", bool register = true)
        {
            Client client = null;
            if (register) PlayerIO.QuickConnect.SimpleRegister("game", name, password, null, c => client = c, e => Assert.Fail(e.Message));
            else PlayerIO.QuickConnect.SimpleConnect("game", name, password, c => client = c, e => Assert.Fail(e.Message));
            Run(0.1f);
            return client;
        }

        private static Connection Enter(Client client, string roomId = "Lobby", string roomType = "Lobby")
        {
            Connection con = null;
            client.Multiplayer.CreateJoinRoom(roomId, roomType, true, null, null, c => con = c, e => Assert.Fail(e.Message));
            Run(0.1f);
            return con;
        }

        /// <summary>A player who joins the lobby and tells the others who he is, as Lobby does.</summary>
        private static Other Join(string name, bool visible = true, bool busy = false)
        {
            Other other = new Other { Client = NewClient(name) };
            other.Con = Enter(other.Client);
            other.Con.OnMessage += (s, m) => other.Heard.Add(m.ToString());
            other.Con.Send("PLAYER_INFO", other.Id, name, visible, busy);
            Run(0.5f);
            return other;
        }

        private static void Send(Other other, string type, params object[] values)
        {
            other.Con.Send(type, values);
            Run(0.2f);
        }

        private static bool Shown(string window) { return Window.ShownWindows.Any(w => w.name == window); }

        private static T Get<T>(string name) { return Host.Commands.Find(name).GetComponent<T>(); }

        private static string Text(string window) { return Get<TextWindow>(window).textMesh.text; }

        private static LobbyButton PlayerButton(int i) { return Get<LobbyButton>("LobbyPlayerButton" + i); }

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
            Assert.True(Shown("LobbyChatWindow") && Shown("LobbyWindow"));
            Assert.False(Shown("LobbyConnectingWindow"));

            // The same player joins from another device: the server drops this connection.
            Connection second = Enter(NewClient(LocalPlayer.ID, LocalPlayer.Password, false));
            Run(2f);
            Assert.Equal(ConnectionState.disconnected, Lobby.GetConnectionState());
            Assert.True(Shown("LobbyDisconnectedWindow"));

            // A room of that name that takes nobody more: joining it fails.
            second.Disconnect();
            Enter(NewClient("Bob"), "Lobby", "Tournament");
            Enter(NewClient("Carl"), "Lobby", "Tournament");
            Step("LobbyDisconnectedBackButton");
            Step("OnlineFriendlyButton");
            Assert.True(Shown("LobbyConnectionFailedWindow"));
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
            Assert.True(Shown("LobbyWaitForServerWindow"));
            Assert.Equal(ConnectionState.connecting, Lobby.GetConnectionState());

            Step("LobbyWaitForServerBackButton");
            Step("OnlineFriendlyButton");
            Assert.True(Shown("LobbyServerNotReadyWindow"));
            Step("LobbyServerNotReadyBackButton");
            Step("OnlineTournamentButton");
            Assert.True(Shown("LobbyServerNotReadyWindow"));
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
