// The title scene's lobby: the online entries of the main menu, the lobby (player list, chat) and the windows
// that ConnectingToLobbyWindow switches to (challenges, match start, connection problems).
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void TitleLobby(TitleScreenWindow title, Window mainMenu)
        {
            MatchMaker matchMaker = TitleMatchMaker();
            Window[] menu = { title, mainMenu };
            Window notReady = Notice("LobbyServerNotReady", "The server is not ready, try again later", menu);

            // Created inactive: it connects when it is shown, not when the scene loads.
            ConnectingToLobbyWindow connecting = Kit.Window<ConnectingToLobbyWindow>("LobbyConnectingWindow");
            connecting.gameObject.SetActive(false);
            Kit.Text("Text", connecting, 0f, 0f, "Connecting...");
            Window[] lobbyWindows = { connecting };
            title.playerlistWindows = lobbyWindows;

            TextWindow matchWindow = Notice("LobbyMatch", "Starting match...", null);
            CancelMatchmakingButton cancelMatch = Kit.Button<CancelMatchmakingButton>("LobbyCancelMatchButton", matchWindow, 0f, -3f);
            cancelMatch.matchmaker = matchMaker;
            cancelMatch.windows = lobbyWindows;
            if (matchMaker.matchmakingFailedWindows.Length == 0)
            {
                matchMaker.matchmakingFailedWindows = new Window[] { Notice("LobbyMatchFailed", "No match, try again later", lobbyWindows) };
            }

            LobbyWindow lobby = Kit.Window<LobbyWindow>("LobbyWindow", -8f, 0f);
            lobby.lobbyButtons = new LobbyButton[4];
            for (int i = 0; i < lobby.lobbyButtons.Length; i++)
            {
                LobbyButton button = lobby.lobbyButtons[i] = Kit.Button<LobbyButton>("LobbyPlayerButton" + i, lobby, 0f, 6f - 3f * i);
                button.lobby = lobby;
                button.nameTextMesh = Kit.Text("Name", button, 0f, 0f);
                button.nameTextMesh.gameObject.AddComponent<MeshRenderer>();
                button.timer = Kit.Text("Timer", button, 0f, -1f);
                button.friendSymbol = Kit.Obj("Friend", button.transform);
                button.onlineSymbol = Kit.Obj("Online", button.transform);
                button.offlineSymbol = Kit.Obj("Offline", button.transform);
                button.busySymbol = Kit.Obj("Busy", button.transform);
                button.myTurnSymbol = Kit.Obj("MyTurn", button.transform);
                button.otherTurnSymbol = Kit.Obj("OtherTurn", button.transform);
                button.lostSymbol = Kit.Obj("Lost", button.transform);
                button.wonSymbol = Kit.Obj("Won", button.transform);
                Kit.Button<ToggleFriendStateButton>("LobbyFriendButton" + i, lobby, 4f, 6f - 3f * i).lobbyButton = button;
            }
            Kit.Button<ChangeLobbyNamesButton>("LobbyPreviousButton", lobby, -2f, -5f).direction = BrowseDirection.backward;
            Kit.Button<ChangeLobbyNamesButton>("LobbyNextButton", lobby, 2f, -5f).direction = BrowseDirection.forward;
            foreach (ChangeLobbyNamesButton paging in lobby.GetComponentsInChildren<ChangeLobbyNamesButton>())
            {
                paging.lobbyWindow = lobby;
            }
            Matchmaking("LobbyMatchmakingButton", lobby, 0f, -6.5f, matchMaker, matchWindow, notReady);
            Kit.Button<SetVisibilityInLobbyButton>("LobbyVisibleButton", lobby, 6f, -5f).visible = true;
            Kit.Button<SetVisibilityInLobbyButton>("LobbyInvisibleButton", lobby, 6f, -6.5f).visible = false;
            LeaveRoomButton leave = Kit.Button<LeaveRoomButton>("LobbyLeaveButton", lobby, 6f, 8f);
            leave.lobby = lobby;
            leave.windows = menu;

            ChatLobbyWindow chat = Kit.Window<ChatLobbyWindow>("LobbyChatWindow", 8f, 0f);
            chat.numConnectedPlayers = Kit.Text("NumPlayers", chat, 0f, 8f);
            chat.lines = new TextMesh[6];
            for (int i = 0; i < chat.lines.Length; i++)
            {
                chat.lines[i] = Kit.Text("Line" + i, chat, 0f, 6f - i);
            }
            Window chatText = Kit.Window<Window>("LobbyChatTextWindow", 8f, -8f);
            TextField field = Kit.Add<TextField>("LobbyChatTextField", chatText.transform);
            field.gameObject.AddComponent<MeshRenderer>();
            field.textMesh = field.gameObject.AddComponent<TextMesh>();
            field.allowedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 .,!?:;'-()";
            field.cursors = new string[] { "_", " " };
            field.minChar = 0;
            field.maxChar = 40;
            ChatLobbyChatButton chatButton = Kit.Button<ChatLobbyChatButton>("LobbyChatButton", chat, 0f, -5f);
            chatButton.textField = field;
            chatButton.chatTextWindow = chatText;

            TextWindow challenge = Notice("LobbyChallenge", "", null);
            Kit.Button<LobbyDenieChallangeButton>("LobbyDenyButton", challenge, 0f, -3f);
            TextWindow inviteInfo = Notice("LobbyInviteInfo", "", null);
            Kit.Button<LobbyCancelChallangeButton>("LobbyCancelChallengeButton", inviteInfo, 0f, -3f);
            challenge.transform.localPosition = inviteInfo.transform.localPosition = chat.transform.localPosition;

            connecting.chatWindows = new Window[] { chat, lobby };
            connecting.challangeWindow = challenge;
            connecting.challangedWindows = new Window[] { challenge, lobby };
            connecting.inviteInfoWindow = inviteInfo;
            connecting.challangingWindows = new Window[] { inviteInfo };
            connecting.matchStartedWindows = new Window[] { matchWindow };
            connecting.connectionFailedWindows = new Window[] { Notice("LobbyConnectionFailed", "Could not connect to the lobby", menu) };
            connecting.disconnectWindows = new Window[] { Notice("LobbyDisconnected", "Disconnected from the lobby", menu) };
            connecting.waitForServerWindows = new Window[] { Notice("LobbyWaitForServer", "Waiting for the server...", menu) };

            // The main menu's online entries: each warns once, then does what its button does.
            ShowLobbyButton showLobby = Kit.Button<ShowLobbyButton>("ShowLobbyButton", Notice("LobbyFriendlyWarning", "Friendly matches: challenge the players in the lobby", null), 0f, -3f);
            showLobby.matchmaker = matchMaker;
            showLobby.overrideLastWindows = false;
            showLobby.lobbyWindows = lobbyWindows;
            showLobby.serverNotReadyWindow = new Window[] { notReady };
            ShowFriendlyWarningButton friendly = Kit.Button<ShowFriendlyWarningButton>("OnlineFriendlyButton", mainMenu, 0f, -3f);
            friendly.matchmaker = matchMaker;
            friendly.button = showLobby;
            friendly.warningWindows = new Window[] { showLobby.transform.parent.GetComponent<Window>() };
            friendly.serverNotReadyWindow = showLobby.serverNotReadyWindow;

            TextWindow tournamentWarning = Notice("LobbyTournamentWarning", "Tournament: you play the first player who is free", menu);
            ShowTournamentWarningButton tournament = Kit.Button<ShowTournamentWarningButton>("OnlineTournamentButton", mainMenu, 0f, -4.5f);
            tournament.matchmaker = matchMaker;
            tournament.button = Matchmaking("TournamentMatchmakingButton", tournamentWarning, 0f, -5f, matchMaker, matchWindow, notReady);
            tournament.warningWindows = new Window[] { tournamentWarning };
            tournament.serverNotReadyWindow = showLobby.serverNotReadyWindow;
        }

        /// <summary>A window with one text and, given where to go back to, a button that goes there.</summary>
        private static TextWindow Notice(string name, string text, Window[] back)
        {
            TextWindow window = Kit.Window<TextWindow>(name + "Window");
            window.textMesh = Kit.Text("Text", window, 0f, 0f, text);
            if (back != null)
            {
                Kit.Button<SwitchScreenButton>(name + "BackButton", window, 4f, -3f).windows = back;
            }
            return window;
        }

        private static MatchmakingButton Matchmaking(string name, Window window, float x, float y, MatchMaker matchMaker, TextWindow matchWindow, Window notReady)
        {
            MatchmakingButton button = Kit.Button<MatchmakingButton>(name, window, x, y);
            button.matchmaker = matchMaker;
            button.windows = new Window[] { matchWindow };
            button.searchingMatchWindow = matchWindow;
            button.photonNotConnectedWindows = new Window[] { notReady };
            return button;
        }
    }
}
