// The friends' part of the scenes: the launch URL's test screen (a scene of its own, UrlTestLevel), and on the title
// the friends window (own friend code, typing a friend's code, sharing an invite per service), the invite reader and
// its windows.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The level number of the launch URL's test screen, after the mayhem match; nothing in the game loads it.</summary>
        public const int UrlTestLevel = MayhemLevel + 1;

        static partial void RegisterUrlTestScene()
        {
            Engine.RegisterScene(UrlTestLevel, BuildUrlTest);
        }

        /// <summary>The launch URL's test screen alone: its OnGUI buttons at the top left would catch the clicks meant
        /// for the buttons there in any other scene, and it keeps itself across level loads.</summary>
        public static void BuildUrlTest()
        {
            Kit.GuiCamera(true);
            Kit.Obj("CustomUrlSchemeAndroidTest").AddComponent<CustomUrlSchemeAndroidTest>();
        }

        static partial void TitleFriends(TitleScreenWindow title, Window mainMenu)
        {
            Window friends = Kit.Window<Window>("FriendsWindow");
            Kit.Switch("FriendsButton", mainMenu, 14f, -8f, friends);
            Kit.Switch("FriendsBackButton", friends, 0f, -7f, title.titleWindows);

            TextMesh code = Kit.Text("InviteCodeText", friends, 0f, 7f);
            code.gameObject.AddComponent<InviteCodeText>().textMesh = code;

            InsertFriendCodeButton insert = Kit.Button<InsertFriendCodeButton>("InsertFriendCodeButton", friends, 0f, 4f);
            insert.chatTextWindow = Kit.Window<Window>("FriendCodeWindow", 0f, 4f);
            insert.textField = Kit.Field("FriendCodeField", insert.chatTextWindow, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
            insert.invitedWindow = Kit.Notice("InvitedWindow", "", "OkButton", new Window[] { friends }, 12f, 6f);

            string[] names = { "InviteSMSButton", "InviteWhatsAppButton", "InviteMailButton", "InviteMessengerButton", "InviteSkypeButton" };
            Material normal = Kit.Material("InviteIcon");
            Material ghosted = Kit.Material("InviteIconGhosted");
            for (int i = 0; i < names.Length; i++)
            {
                InviteFriendsButton share = Kit.Button<InviteFriendsButton>(names[i], friends, -12f + 6f * i, 0f);
                share.service = (ShareService)i;
                share.iconRenderer = Kit.Add<MeshRenderer>("Icon", share.transform);
                share.iconRenderer.material = share.iconNormal = normal;
                share.iconGhosted = ghosted;
            }

            // InviteReader refreshes the MatchMaker's list: the title's one.
            TitleMatchMaker();
            InviteReader reader = Kit.Add<InviteReader>("InviteReader");
            reader.showFriendAddedWindowOnlyIfThisWindowIsStillVisible = mainMenu;
            reader.notificationWindow = Kit.Notice("FriendAddedWindow", "", "OkButton", title.titleWindows, 12f, 6f);
            reader.text = "/name\nis now your friend";
        }
    }
}
