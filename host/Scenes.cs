// What the game's scenes hold, created in code (scene files are the engine's and are not written here).
// Each level that the scripts load has a builder registered with the engine stand-in.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            Engine.RegisterScene((int)SceneID.InitScene, BuildInit);
            Engine.RegisterScene((int)SceneID.TitleScene, BuildTitle);
            RegisterMatchScenes();
            RegisterOnlineScene();
            RegisterUrlTestScene();
        }

        // Each area of the game adds its part of the scenes in a file of its own.
        static partial void RegisterMatchScenes();
        static partial void RegisterOnlineScene();
        static partial void RegisterUrlTestScene();
        static partial void TitleLevels(TitleScreenWindow title, Window mainMenu);
        static partial void TitleShop(TitleScreenWindow title, Window mainMenu);
        static partial void TitleOnline(TitleScreenWindow title, Window mainMenu);
        static partial void TitleLobby(TitleScreenWindow title, Window mainMenu);
        static partial void TitleFriends(TitleScreenWindow title, Window mainMenu);
        static partial void TitleSocial(TitleScreenWindow title, Window mainMenu);
        static partial void TitleMenus(TitleScreenWindow title, Window mainMenu);

        /// <summary>The init scene: the loader, the managers that live across scenes, and the name entry of a new player.</summary>
        public static void BuildInit()
        {
            Camera cam = Kit.GuiCamera(true);

            SceneLoader loader = Kit.Manager<SceneLoader>();
            loader.fader = loader.gameObject.AddComponent<Fader>();
            loader.gameObject.AddComponent<GUITexture>();

            Kit.Manager<GameStarter>();
            Kit.Manager<LocalPlayer>();
            Kit.Obj("PlayerIOManager").AddComponent<PlayerIOManager>();
            Kit.Obj("UnibillManager").AddComponent<UnibillManager>();
            Kit.Manager<LumosManager>();
            Kit.Obj("AchievementsManager").AddComponent<AchievementsManager>();
            Kit.Manager<Friendlist>();
            SoldierHead heads = Kit.Obj("SoldierHead").AddComponent<SoldierHead>();
            heads.friendlySoldierHeadMaterials = new Material[6];
            for (int i = 0; i < 6; i++) heads.friendlySoldierHeadMaterials[i] = Kit.Material("FriendlyHead" + i);
            heads.enemySoldierHeadMaterials = new Material[] { Kit.Material("EnemyHead") };
            Kit.Manager<BackgroundMusic>().GetComponent<AudioSource>().clip = Kit.Clip("music");
            Kit.Obj("QuitOnLoseFocus").AddComponent<QuitOnLoseFocus>();
            Kit.Obj("CustomUrlSchemeAndroid").AddComponent<CustomUrlSchemeAndroid>();

            Window nameWindow = Kit.Window<Window>("NameWindow");
            TextField field = Kit.Field("TextField", nameWindow, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 ", y: 2f);
            Kit.Button<TextFieldToggle>("TextFieldToggle", nameWindow, 0f, 2f).textField = field;
            Kit.Button<SaveNameButton>("SaveNameButton", nameWindow, 0f, -2f).textField = field;
        }

        /// <summary>The title scene: the title screen and the menus that it opens.</summary>
        public static void BuildTitle()
        {
            Kit.GuiCamera(true);
            TitleScreenWindow title = Kit.Window<TitleScreenWindow>("TitleScreenWindow");
            Window mainMenu = Kit.Window<Window>("MainMenuWindow", 0f, 0f);
            title.titleWindows = new Window[] { title, mainMenu };
            // The event feed joins the title's windows first: every way back to the main menu (title.titleWindows) shows it.
            TitleOnline(title, mainMenu);
            title.rescuedKnightWindows = title.titleWindows;
            title.highscoreWindows = title.titleWindows;
            title.playerlistWindows = title.titleWindows;
            TitleLevels(title, mainMenu);
            TitleShop(title, mainMenu);
            TitleLobby(title, mainMenu);
            TitleFriends(title, mainMenu);
            TitleSocial(title, mainMenu);
            TitleMenus(title, mainMenu);
        }
    }
}
