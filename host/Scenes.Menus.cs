// The title's own menus: the warnings before the levels and the two-player matches, the options with music,
// credits, help and links, and a gamepad cursor (ButtonRotation) over the title's buttons; the match's gamepad cursors.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void TitleMenus(TitleScreenWindow title, Window mainMenu)
        {
            Warning<ShowSinglePlayerWarningButton>("SinglePlayer", mainMenu, 3f, "LevelsButton", "Your knights and gems are kept on this device only.");
            Warning<ShowMultiPlayerWarningButton>("MultiPlayer", mainMenu, 1.5f, "TwoPlayersButton", "Two players take turns on this device.");

            TextMesh titleText = Kit.Text("TitleText", title, 0f, 7f, "Knights");
            TextShadow shadow = Kit.Text("TitleTextShadow", title, 0f, 7f).gameObject.AddComponent<TextShadow>();
            shadow.textMesh = titleText;
            shadow.offset = new Vector3(0.15f, -0.15f, 0.1f);

            Window options = Kit.Window<Window>("OptionsWindow");
            Kit.Switch("OptionsButton", mainMenu, -6f, 0f, title, options);
            Kit.Button<ReturnButton>("OptionsBackButton", options, 0f, -6f);
            Kit.Button<MuteSingleSourceButton>("MusicButton", options, -6f, 4f).audioSource =
                Object.FindObjectOfType<BackgroundMusic>().GetComponent<AudioSource>();
            OpenURLButton website = Kit.Button<OpenURLButton>("WebsiteButton", options, 0f, 4f);
            website.url = "https://example.org/knights";
            website.gameObject.AddComponent<DisableOnFireTV>();
            AppstoreButton rate = Kit.Button<AppstoreButton>("RateButton", options, 0f, 2f);
            rate.urlAndroid = "market://details?id=org.example.knights";
            rate.gameObject.AddComponent<DisableOnFireTV>();

            Window credits = Kit.Window<Window>("CreditsWindow", 8f, 0f);
            Kit.Text("CreditsText", credits, 0f, 2f, "Made by the knights' friends - thanks for playing!").gameObject.AddComponent<Scrolltext2>();
            // The names roll up the credits window.
            Kit.Text("CreditsRoll", credits, 0f, -2f, "Knights, squires and the castle cook").gameObject.AddComponent<Scrolltext>().delta = new Vector3(0f, -0.5f, 0f);
            ShowHideWindowButton showCredits = Kit.Button<ShowHideWindowButton>("CreditsButton", options, -6f, 2f);
            showCredits.window = credits;
            ShowHideWindowButton hideCredits = Kit.Button<ShowHideWindowButton>("CreditsCloseButton", credits, 0f, -4f);
            hideCredits.window = credits;
            hideCredits.action = ShowHideWindowButton.VisibleAction.Hide;

            Window help = Kit.Window<Window>("HelpWindow");
            Slots slides = Kit.Add<Slots>("HelpSlots", help.transform, 0f, 2f);
            for (int i = 0; i <= slides.highestSlotIndex; i++) Kit.Text("HelpSlide" + i, slides, i * slides.slotSize, 0f, "Help " + (i + 1));
            HelpSlotOnFireTV fireTV = slides.gameObject.AddComponent<HelpSlotOnFireTV>();
            fireTV.slots = slides;
            fireTV.deactivatedSlot = slides.transform.GetChild(slides.highestSlotIndex).gameObject;
            ShowHideWindowsButton showHelp = Kit.Button<ShowHideWindowsButton>("HelpButton", options, -6f, 0f);
            showHelp.hideWindows = new Window[] { options };
            showHelp.showWindows = new Window[] { help };
            ShowHideWindowsButton helpBack = Kit.Button<ShowHideWindowsButton>("HelpBackButton", help, 6f, -4f);
            helpBack.hideWindows = showHelp.showWindows;
            helpBack.showWindows = showHelp.hideWindows;
            Kit.Button<LoadSceneButton>("IntroButton", help, -6f, -4f).sceneID = SceneID.Intro;
            LoadSceneAndHideWindowsButton tutorial = Kit.Button<LoadSceneAndHideWindowsButton>("TutorialAgainButton", help, 0f, -4f);
            tutorial.sceneID = SceneID.Tutorial;
            tutorial.windowsToHide = new Window[] { help };

            Rotation<ButtonRotation>(Kit.Gui.transform, SceneButtons());
        }

        /// <summary>A main-menu entry that shows its warning the first time and afterwards clicks the menu's own button
        /// of that name (the levels, the two-player matches) at once; the warning's OK button, of the same kind, does
        /// the same.</summary>
        static void Warning<T>(string name, Window mainMenu, float y, string target, string text) where T : SwitchScreenButton
        {
            Button button = Commands.Find(target).GetComponent<Button>();
            Window warning = Kit.Notice(name + "WarningWindow", text);
            T ok = Kit.Button<T>(name + "WarningOkButton", warning, 0f, -3f);
            T entry = Kit.Button<T>(name + "Button", mainMenu, -6f, y);
            foreach (T b in new[] { ok, entry })
            {
                typeof(T).GetField("warningWindows").SetValue(b, new Window[] { warning });
                typeof(T).GetField("button").SetValue(b, button);
            }
        }

        /// <summary>A match's gamepad cursors: one in each dialog, and one over the in-match buttons and the knights that
        /// the game logic hands over, the buttons lying under the knights.</summary>
        public static void MatchGamepad(Match m)
        {
            foreach (Window w in m.turnEndWindows.Concat(new Window[] { m.timeOver, m.gameOver, m.knightRescued }))
                Rotation<ButtonRotation>(w.transform, WindowButtons(w));
            ButtonRotationIngame rotation = Rotation<ButtonRotationIngame>(m.gameUI.transform, WindowButtons(m.gameUI));
            rotation.underKnights = rotation.buttons;
        }

        /// <summary>A window's own buttons (not those of windows inside it).</summary>
        static List<Button> WindowButtons(Window window)
        {
            return window.GetComponentsInChildren<Button>(true).Where(b => Owner(b.transform) == window.transform).ToList();
        }

        static Transform Owner(Transform t)
        {
            while (t.GetComponent<Window>() == null) t = t.parent;
            return t;
        }

        /// <summary>Every button of the scene, those of the windows that start hidden too (found through the scripts
        /// that show them): one cursor for the whole scene, since windows shown together would each yield to the other.</summary>
        static List<Button> SceneButtons()
        {
            List<Window> windows = Object.FindObjectsOfType<Window>().ToList();
            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object value = f.GetValue(script);
                    windows.AddRange(value as Window[] ?? new Window[] { value as Window });
                }
            }
            return windows.Where(w => w != null).SelectMany(w => w.GetComponentsInChildren<Button>(true)).Distinct().ToList();
        }

        /// <summary>A gamepad cursor over these buttons, each button's neighbours in a direction being the buttons that
        /// lie that way, nearest first.</summary>
        public static T Rotation<T>(Transform parent, List<Button> buttons) where T : ButtonRotation
        {
            foreach (Button b in buttons)
            {
                b.right = Neighbours(b, buttons, Vector3.right);
                b.left = Neighbours(b, buttons, Vector3.left);
                b.up = Neighbours(b, buttons, Vector3.up);
                b.down = Neighbours(b, buttons, Vector3.down);
            }
            T rotation = Kit.Add<T>(typeof(T).Name, parent);
            rotation.buttons = buttons.ToArray();
            rotation.cursor = Kit.Obj("Cursor", rotation.transform);
            rotation.cursor.AddComponent<MeshRenderer>();
            return rotation;
        }

        static Button[] Neighbours(Button b, List<Button> buttons, Vector3 direction)
        {
            List<Button> found = buttons.FindAll(o => Vector3.Dot(o.transform.position - b.transform.position, direction) > 0.5f);
            found.Sort((p, q) => (p.transform.position - b.transform.position).sqrMagnitude.CompareTo((q.transform.position - b.transform.position).sqrMagnitude));
            return found.ToArray();
        }
    }
}
