// The title scene's lobby: the online entries of the main menu, the lobby (player list, chat) and the windows
// that ConnectingToLobbyWindow switches to (challenges, match start, connection problems).
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the lobby windows and wires them to the title's main menu. Every
        /// matchmaking-related button built here gets the MatchMaker returned by TitleMatchMaker.
        /// </summary>
        static partial void TitleLobby(TitleScreenWindow title, Window mainMenu)
        {
            MatchMaker matchMaker = TitleMatchMaker();
            // The title's own window set. Back buttons of the notices and LeaveRoomButton switch
            // here, so leaving the lobby returns to the title screen.
            Window[] menu = title.titleWindows;
            // One notice serves two kinds of button: the matchmaking buttons (as
            // photonNotConnectedWindows) and the three online entries (as serverNotReadyWindow).
            Window notReady = Kit.Notice("LobbyServerNotReadyWindow", "The server is not ready, try again later", "BackButton", menu);

            // Created inactive: it connects when it is shown, not when the scene loads.
            ConnectingToLobbyWindow connecting = Kit.Window<ConnectingToLobbyWindow>("LobbyConnectingWindow");
            connecting.gameObject.SetActive(false);
            Kit.Text("Text", connecting, 0f, 0f, "Connecting...");
            // This single array is shared by title.playerlistWindows, cancelMatch.windows and
            // showLobby.lobbyWindows. All three therefore lead to the connecting window, and
            // changing an element changes what each of them shows.
            Window[] lobbyWindows = { connecting };
            title.playerlistWindows = lobbyWindows;

            // No button name is passed, so Notice adds no switch button. The cancel button below
            // is the window's only way back to the lobby.
            TextWindow matchWindow = Kit.Notice("LobbyMatchWindow", "Starting match...");
            CancelMatchmakingButton cancelMatch = Kit.Button<CancelMatchmakingButton>("LobbyCancelMatchButton", matchWindow, 0f, -3f);
            cancelMatch.matchmaker = matchMaker;
            cancelMatch.windows = lobbyWindows;

            // Created inactive too: shown, it makes the player visible in the lobby and loads the match list (after the
            // invite reader's scan, see TitleOnline).
            LobbyWindow lobby = Kit.Window<LobbyWindow>("LobbyWindow", -8f, 0f);
            lobby.gameObject.SetActive(false);
            // Four player rows, at y = 6 - 3i: 6, 3, 0 and -3. Each row's friend toggle sits at x
            // 4 on the same row and points at that row's LobbyButton.
            lobby.lobbyButtons = new LobbyButton[4];
            for (int i = 0; i < lobby.lobbyButtons.Length; i++)
            {
                LobbyButton button = lobby.lobbyButtons[i] = Kit.Button<LobbyButton>("LobbyPlayerButton" + i, lobby, 0f, 6f - 3f * i);
                button.lobby = lobby;
                button.nameTextMesh = Kit.Text("Name", button, 0f, 0f);
                // Gives the name text a renderer. ScreenLines hides a text whose renderer is
                // disabled, so this lets an off name drop out of the screen listing.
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
            // The true argument includes inactive children. The lobby was set inactive above, so
            // without it the two paging buttons would not be found and their lobbyWindow would
            // stay unset.
            foreach (ChangeLobbyNamesButton paging in lobby.GetComponentsInChildren<ChangeLobbyNamesButton>(true))
            {
                paging.lobbyWindow = lobby;
            }
            // Built by the Matchmaking helper below, sharing matchWindow and notReady with the
            // tournament's matchmaking button.
            Matchmaking("LobbyMatchmakingButton", lobby, 0f, -6.5f, matchMaker, matchWindow, notReady);
            // Two buttons of the same type differ only in this flag: this one makes the player
            // visible in the lobby, the next one invisible.
            Kit.Button<SetVisibilityInLobbyButton>("LobbyVisibleButton", lobby, 6f, -5f).visible = true;
            Kit.Button<SetVisibilityInLobbyButton>("LobbyInvisibleButton", lobby, 6f, -6.5f).visible = false;
            LeaveRoomButton leave = Kit.Button<LeaveRoomButton>("LobbyLeaveButton", lobby, 6f, 8f);
            leave.lobby = lobby;
            leave.windows = menu;

            ChatLobbyWindow chat = Kit.Window<ChatLobbyWindow>("LobbyChatWindow", 8f, 0f);
            chat.numConnectedPlayers = Kit.Text("NumPlayers", chat, 0f, 8f);
            // Six chat lines stacked downward from y 6 to y 1, one unit apart.
            chat.lines = new TextMesh[6];
            for (int i = 0; i < chat.lines.Length; i++)
            {
                chat.lines[i] = Kit.Text("Line" + i, chat, 0f, 6f - i);
            }
            Window chatText = Kit.Window<Window>("LobbyChatTextWindow", 8f, -8f);
            // Unlike the friend code field, this allows space and punctuation. minChar 0 lets an
            // empty line through, and maxChar is 40 rather than the default 12.
            TextField field = Kit.Field("LobbyChatTextField", chatText, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 .,!?:;'-()", 0, 40);
            ChatLobbyChatButton chatButton = Kit.Button<ChatLobbyChatButton>("LobbyChatButton", chat, 0f, -5f);
            chatButton.textField = field;
            chatButton.chatTextWindow = chatText;

            TextWindow challenge = Kit.Notice("LobbyChallengeWindow", "");
            Kit.Button<LobbyDenieChallangeButton>("LobbyDenyButton", challenge, 0f, -3f);
            TextWindow inviteInfo = Kit.Notice("LobbyInviteInfoWindow", "");
            Kit.Button<LobbyCancelChallangeButton>("LobbyCancelChallengeButton", inviteInfo, 0f, -3f);
            // Both notices are placed exactly over the chat window. In challangedWindows the
            // challenge notice is shown with the lobby in place of the chat.
            challenge.transform.localPosition = inviteInfo.transform.localPosition = chat.transform.localPosition;

            // ConnectingToLobbyWindow switches among these sets as the connection changes. The
            // chat and lobby shown together form the normal lobby view.
            connecting.chatWindows = new Window[] { chat, lobby };
            connecting.challangeWindow = challenge;
            connecting.challangedWindows = new Window[] { challenge, lobby };
            connecting.inviteInfoWindow = inviteInfo;
            connecting.challangingWindows = new Window[] { inviteInfo };
            connecting.matchStartedWindows = new Window[] { matchWindow };
            connecting.connectionFailedWindows = new Window[] { Kit.Notice("LobbyConnectionFailedWindow", "Could not connect to the lobby", "BackButton", menu) };
            connecting.disconnectWindows = new Window[] { Kit.Notice("LobbyDisconnectedWindow", "Disconnected from the lobby", "BackButton", menu) };
            connecting.waitForServerWindows = new Window[] { Kit.Notice("LobbyWaitForServerWindow", "Waiting for the server...", "BackButton", menu) };

            // The main menu's online entries: each warns once, then does what its button does.
            ShowLobbyButton showLobby = Kit.Button<ShowLobbyButton>("ShowLobbyButton", Kit.Notice("LobbyFriendlyWarningWindow", "Friendly matches: challenge the players in the lobby"), 0f, -3f);
            showLobby.matchmaker = matchMaker;
            showLobby.overrideLastWindows = false;
            showLobby.lobbyWindows = lobbyWindows;
            showLobby.serverNotReadyWindow = new Window[] { notReady };
            ShowFriendlyWarningButton friendly = Kit.Button<ShowFriendlyWarningButton>("OnlineFriendlyButton", mainMenu, 0f, -3f);
            friendly.matchmaker = matchMaker;
            friendly.button = showLobby;
            // The warning notice was not kept in a variable, so it is recovered as the parent of
            // the ShowLobbyButton created inside it.
            friendly.warningWindows = new Window[] { showLobby.transform.parent.GetComponent<Window>() };
            friendly.serverNotReadyWindow = showLobby.serverNotReadyWindow;

            TextWindow tournamentWarning = Kit.Notice("LobbyTournamentWarningWindow", "Tournament: you play the first player who is free", "BackButton", menu);
            ShowTournamentWarningButton tournament = Kit.Button<ShowTournamentWarningButton>("OnlineTournamentButton", mainMenu, 0f, -4.5f);
            tournament.matchmaker = matchMaker;
            // The button behind the tournament warning is a MatchmakingButton rather than a lobby
            // entry. Confirming that warning starts matchmaking straight away, with the same match
            // and not-ready windows.
            tournament.button = Matchmaking("TournamentMatchmakingButton", tournamentWarning, 0f, -5f, matchMaker, matchWindow, notReady);
            tournament.warningWindows = new Window[] { tournamentWarning };
            tournament.serverNotReadyWindow = showLobby.serverNotReadyWindow;
        }

        /// <summary>
        /// matchWindow is used twice: as the set the button switches to and as its searching
        /// window. notReady becomes the only window shown when the connection is missing.
        /// </summary>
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
