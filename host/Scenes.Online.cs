// The online part of the scenes: the title's event feed window with its chat button, and what the title's
// MatchMaker needs for online matches.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void TitleOnline(TitleScreenWindow title, Window mainMenu)
        {
            MatchMaker matchMaker = TitleMatchMaker();
            matchMaker.showDebugLog = true;

            EventLobbyWindow feed = Kit.Window<EventLobbyWindow>("EventLobbyWindow", 6f, 0f);
            feed.matchMaker = matchMaker;
            // Created inactive, as the lobby's windows: it loads the match list when the title first shows it, after the
            // invite reader's scan (its Start) has found the friends that come from matches and announced them.
            feed.gameObject.SetActive(false);
            feed.lines = Enumerable.Range(0, 10).Select(i => Kit.Text("EventLine" + i, feed, 0f, 4f - 0.8f * i)).ToArray();
            feed.numConnectedPlayers = Kit.Text("NumConnectedPlayers", feed, 0f, 5f);
            Window chatWindow = Kit.Window<Window>("EventLobbyChatWindow", 6f, -5f);
            TextField field = Kit.Field("EventLobbyTextField", chatWindow, "", 0, 60);
            EventLobbyChatButton chat = Kit.Button<EventLobbyChatButton>("EventLobbyChatButton", feed, 0f, -4f);
            chat.chatTextWindow = chatWindow;
            chat.textField = field;
            title.titleWindows = title.titleWindows.Append(feed).ToArray();
            matchMaker.matchmakingFailedWindows = title.titleWindows;
        }
    }
}

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterOnlineScene()
        {
            Engine.RegisterScene((int)SceneID.OnlineMultiplayerScene, BuildOnline);
        }

        /// <summary>The online match: the match scene with OnlineGameLogic, the window that waits for the other side's
        /// replay request, and a chat button on each side (the local player's side is the one that shows).</summary>
        public static void BuildOnline()
        {
            Match m = BuildMatch<OnlineGameLogic>();
            OnlineGameLogic logic = (OnlineGameLogic)m.logic;
            logic.collectPoints = true;
            logic.showDebugLog = true;
            logic.WindowsToHideOnTurnEnd = m.turnEndWindows;
            logic.playerNameTextMeshs = m.playerNames;
            logic.enemyNameTextMeshs = m.enemyNames;
            logic.timeOverWindow = m.timeOver;
            Window waiting = Kit.Notice("WaitForReplayWindow", "Waiting for the other player");
            waiting.gameObject.SetActive(false);
            logic.replayWindows = new Window[] { waiting };

            // The chat field waits, inactive, until a chat button takes it to its side.
            Window chatWindow = Kit.Window<Window>("ChatTextWindow", 0f, 5f);
            ChatButton chat = Kit.Button<ChatButton>("ChatButton", chatWindow, 0f, 0f);
            chat.chatTextWindow = chatWindow;
            chat.textField = Kit.Field("ChatTextField", m.gameUI, "", 0, 40);
            chat.textField.gameObject.SetActive(false);
            chatWindow.gameObject.SetActive(false);
            foreach (bool left in new[] { true, false })
            {
                ChatDisplay display = Kit.Button<ChatDisplay>(left ? "LeftChatButton" : "RightChatButton", m.gameUI, left ? -14f : 14f, -6f);
                display.leftPlayersChatbutton = left;
                display.chatTextWindow = chatWindow;
                display.chatText = chat;
                display.mWindow = left ? m.manager.leftMessageWindow : m.manager.rightMessageWindow;
            }
        }
    }
}
