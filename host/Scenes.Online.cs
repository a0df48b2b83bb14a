// The online part of the scenes: the title's MatchMaker (which the lobby, friends and level buttons also use)
// and the event feed window with its chat button.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void TitleOnline(TitleScreenWindow title, Window mainMenu)
        {
            MatchMaker matchMaker = Kit.Obj("MatchMaker").AddComponent<MatchMaker>();
            matchMaker.onlineLevel = SceneID.OnlineMultiplayerScene;
            matchMaker.friendlyLevel = SceneID.OnlineMultiplayerScene;
            matchMaker.localMultiPlayerLevel1 = SceneID.LocalMultiplayerScene1;
            matchMaker.localMultiPlayerLevel3 = SceneID.LocalMultiplayerScene3;
            matchMaker.localMultiPlayerLevel6 = SceneID.LocalMultiplayerScene6;
            matchMaker.localSinglePlayerLevel1 = SceneID.LocalSingleplayerScene1;
            matchMaker.localSinglePlayerLevel2 = SceneID.LocalSingleplayerScene2;
            matchMaker.localSinglePlayerLevel3 = SceneID.LocalSingleplayerScene3;
            matchMaker.localSinglePlayerLevel4 = SceneID.LocalSingleplayerScene4;
            matchMaker.localSinglePlayerLevel5 = SceneID.LocalSingleplayerScene5;
            matchMaker.localSinglePlayerLevel6 = SceneID.LocalSingleplayerScene6;
            matchMaker.matchmakingFailedWindows = new Window[] { title, mainMenu };
            matchMaker.connectionTimeout = 20f;
            matchMaker.showDebugLog = true;

            EventLobbyWindow feed = Kit.Window<EventLobbyWindow>("EventLobbyWindow", 6f, 0f);
            feed.matchMaker = matchMaker;
            feed.lines = Enumerable.Range(0, 10).Select(i => Kit.Text("EventLine" + i, feed, 0f, 4f - 0.8f * i)).ToArray();
            feed.numConnectedPlayers = Kit.Text("NumConnectedPlayers", feed, 0f, 5f);
            Window chatWindow = Kit.Window<Window>("EventLobbyChatWindow", 6f, -5f);
            TextField field = Kit.Add<TextField>("EventLobbyTextField", chatWindow.transform);
            field.cursors = new string[] { "_", " " };
            field.minChar = 0;
            field.maxChar = 60;
            field.textMesh = field.gameObject.AddComponent<TextMesh>();
            EventLobbyChatButton chat = Kit.Button<EventLobbyChatButton>("EventLobbyChatButton", feed, 0f, -4f);
            chat.chatTextWindow = chatWindow;
            chat.textField = field;
            title.titleWindows = title.titleWindows.Append(feed).ToArray();
            title.playerlistWindows = title.playerlistWindows.Append(feed).ToArray();
        }
    }
}
