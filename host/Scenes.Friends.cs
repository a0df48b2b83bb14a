// The friends' part of the scenes: the launch URL's test screen (init), and on the title the friends window
// (own friend code, typing a friend's code, sharing an invite per service), the invite reader and its windows.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void InitFriends()
        {
            // It keeps itself across level loads, as the managers of the init scene.
            Kit.Obj("CustomUrlSchemeAndroidTest").AddComponent<CustomUrlSchemeAndroidTest>();
        }

        static partial void TitleFriends(TitleScreenWindow title, Window mainMenu)
        {
            Window friends = Kit.Window<Window>("FriendsWindow");
            SwitchButton("FriendsButton", mainMenu, 14f, -8f, friends);
            SwitchButton("FriendsBackButton", friends, 0f, -7f, title, mainMenu);

            TextMesh code = Kit.Text("InviteCodeText", friends, 0f, 7f);
            code.gameObject.AddComponent<InviteCodeText>().textMesh = code;

            InsertFriendCodeButton insert = Kit.Button<InsertFriendCodeButton>("InsertFriendCodeButton", friends, 0f, 4f);
            insert.chatTextWindow = Kit.Window<Window>("FriendCodeWindow", 0f, 4f);
            insert.textField = Kit.Add<TextField>("FriendCodeField", insert.chatTextWindow.transform);
            insert.textField.allowedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            insert.textField.cursors = new string[] { "_", " " };
            insert.textField.textMesh = insert.textField.gameObject.AddComponent<TextMesh>();
            insert.textField.gameObject.AddComponent<MeshRenderer>();
            insert.invitedWindow = TextWindow("InvitedWindow", friends);

            string[] names = { "InviteSMSButton", "InviteWhatsAppButton", "InviteMailButton", "InviteMessengerButton", "InviteSkypeButton" };
            Material normal = new Material((Shader)null) { name = "InviteIcon" };
            Material ghosted = new Material((Shader)null) { name = "InviteIconGhosted" };
            for (int i = 0; i < names.Length; i++)
            {
                InviteFriendsButton share = Kit.Button<InviteFriendsButton>(names[i], friends, -12f + 6f * i, 0f);
                share.service = (ShareService)i;
                share.iconRenderer = Kit.Add<MeshRenderer>("Icon", share.transform);
                share.iconRenderer.material = share.iconNormal = normal;
                share.iconGhosted = ghosted;
            }

            // InviteReader refreshes the MatchMaker's list. The MatchMaker is the online part's; one is added
            // here only while the title holds none.
            if (Object.FindObjectOfType<MatchMaker>() == null) Kit.Obj("MatchMaker").AddComponent<MatchMaker>();
            InviteReader reader = Kit.Add<InviteReader>("InviteReader");
            reader.showFriendAddedWindowOnlyIfThisWindowIsStillVisible = mainMenu;
            reader.notificationWindow = TextWindow("FriendAddedWindow", title, mainMenu);
            reader.text = "/name\nis now your friend";
        }

        /// <summary>A window with one text, at the top right, and an OK button that opens the given windows.</summary>
        static TextWindow TextWindow(string name, params Window[] back)
        {
            TextWindow window = Kit.Window<TextWindow>(name, 12f, 6f);
            window.textMesh = Kit.Text(name + "Text", window, 0f, 0f);
            SwitchButton(name + "OkButton", window, 0f, -2f, back);
            return window;
        }

        static void SwitchButton(string name, Window window, float x, float y, params Window[] windows)
        {
            Kit.Button<SwitchScreenButton>(name, window, x, y).windows = windows;
        }
    }
}
