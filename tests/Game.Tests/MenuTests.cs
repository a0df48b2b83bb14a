/*
 * Drives the title screen and its windows through the host: clicking buttons, waiting for windows
 * to slide, then checking which of the eight title menus are visible. The tests cover the one-time
 * warnings and window switching, the menu chosen by the static TitleScreenWindow.showOnMenu, the
 * single BackgroundMusic and its play, pause and stop states, and focus loss that quits the
 * application. Gamepad tests set GAME_JOYSTICKS before a restart and send pad commands such as
 * dpad moves and button A; a ButtonRotation moves its cursor between buttons by their neighbour
 * lists and yields to a ButtonRotationIngame. The closing class checks the in-match gamepad cursor
 * over knights and how the match camera follows it.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// The title menus that Shows checks; a window not listed here is never checked.
        /// </summary>
        static readonly string[] Menus = { "MainMenuWindow", "SinglePlayerWarningWindow", "LevelsWindow", "MultiPlayerWarningWindow",
            "TwoPlayersWindow", "OptionsWindow", "CreditsWindow", "HelpWindow" };

        /// <summary>Lets the windows slide, then checks which of the title's menus are up.</summary>
        static void Shows(params string[] windows)
        {
            Run(4f);
            // Each listed menu must be shown exactly when it is named; the window's name is the
            // failure message.
            foreach (string w in Menus) Assert.True(windows.Contains(w) == Shown(w), w);
        }

        /// <summary>
        /// Sends a host command such as "dpad down", "button A" or "focus off".
        /// </summary>
        static void Pad(string command) { Commands.Run(command); }


        [Fact]
        public void TitleOpensTheMenuThatShowOnMenuNamesOnce()
        {
            CreatePlayer("Alice");
            string[] own = { "MainMenuWindow", "OptionsWindow", "CreditsWindow", "HelpWindow" };
            // The title screen reads the static menu when it loads, so it is set before each load
            // of the title scene.
            foreach (showOnMenu menu in new[] { showOnMenu.rescuedKnight, showOnMenu.highscore, showOnMenu.playerlist, showOnMenu.title })
            {
                TitleScreenWindow.showOnMenu = menu;
                Application.LoadLevel((int)SceneID.TitleScene);
                // One step lets the title scene create its TitleScreenWindow before its lists are
                // replaced.
                Engine.Step();
                TitleScreenWindow title = Object.FindObjectOfType<TitleScreenWindow>();
                // Each menu list gets one distinct window; indexing own by the enum value pairs
                // title with own[0], rescuedKnight with own[1] and so on.
                title.titleWindows = new[] { Get<Window>(own[0]) };
                title.rescuedKnightWindows = new[] { Get<Window>(own[1]) };
                title.highscoreWindows = new[] { Get<Window>(own[2]) };
                title.playerlistWindows = new[] { Get<Window>(own[3]) };
                Shows(own[(int)menu]);
                // After showing its menu the title screen sets the static back to title, so the
                // menu shows only once.
                Assert.Equal(showOnMenu.title, TitleScreenWindow.showOnMenu);
            }
        }

        [Fact]
        public void MenuButtonsWarnOnceSwitchShowHideReturnOpenLinksAndLoadScenes()
        {
            CreatePlayer("Alice");
            Shows("MainMenuWindow");
            // No gamepad cursor is set up on this title.
            Assert.Empty(Object.FindObjectsOfType<ButtonRotation>());
            // Set after the first title: the first click of each mode shows its warning, and the
            // second goes straight to the mode's window.
            LocalPlayer.HasSeenIntro = true;
            LocalPlayer.HasPlayedTutorial = true;
            foreach (string[] entry in new[] { new[] { "SinglePlayer", "Levels" }, new[] { "MultiPlayer", "TwoPlayers" } })
            {
                Click(entry[0] + "Button");
                Shows(entry[0] + "WarningWindow");
                Click(entry[0] + "WarningOkButton");
                Shows(entry[1] + "Window");
                Click(entry[1] + "BackButton");
                Shows("MainMenuWindow");
                Click(entry[0] + "Button");
                Shows(entry[1] + "Window");
                Click(entry[1] + "BackButton");
                Shows("MainMenuWindow");
            }

            Click("OptionsButton");
            Shows("OptionsWindow");
            Click("CreditsButton");
            // Credits opens over Options, which stays shown, while Help replaces Options.
            Shows("OptionsWindow", "CreditsWindow");
            Click("CreditsCloseButton");
            Shows("OptionsWindow");
            Click("HelpButton");
            Shows("HelpWindow");
            Click("HelpBackButton");
            Shows("OptionsWindow");
            Click("WebsiteButton");
            Click("RateButton");
            // The opened links are recorded in the order the buttons were clicked.
            Assert.Equal(new[] { "https://example.org/knights", "market://details?id=org.example.knights" }, Application.OpenedURLs);
            Click("OptionsBackButton");
            Shows("MainMenuWindow");

            foreach (string load in new[] { "TutorialAgainButton", "IntroButton" })
            {
                Click("OptionsButton");
                Shows("OptionsWindow");
                Click("HelpButton");
                Shows("HelpWindow");
                Click(load);
                Run(3f);
                // Tutorial and Intro load their own scenes; the title is then loaded directly to
                // reset the menus.
                Assert.Equal(load == "IntroButton" ? SceneID.Intro : SceneID.Tutorial, (SceneID)Application.loadedLevel);
                Application.LoadLevel((int)SceneID.TitleScene);
                Shows("MainMenuWindow");
            }
            AssertNoExceptions();
        }

        [Fact]
        public void EveryWayBackToTheMainMenuShowsTheEventFeed()
        {
            CreatePlayer("Alice");
            foreach (string way in new[] { "Friends", "TwoPlayers", "Profile" })
            {
                Open(way + "Button");
                // Each of these windows hides the event feed, and its back button brings it back.
                Assert.False(Shown("EventLobbyWindow"));
                Open(way + "BackButton");
                Assert.True(Shown("EventLobbyWindow"), way);
            }
        }

        [Fact]
        public void AClosedWindowStaysClosedWhenTheMenuGoesBack()
        {
            CreatePlayer("Alice");
            Run(1f);
            Click("EventLobbyChatButton");
            Type("hi");
            Run(1f);
            Open("OptionsButton");
            Open("OptionsBackButton");
            Assert.True(Shown("MainMenuWindow"));
            // After the round trip through Options the main menu is shown but the chat window is
            // not.
            Assert.False(Shown("EventLobbyChatWindow"));
        }

        [Fact]
        public void MusicPlaysFromTheStartStaysOneSourceAndTheMusicButtonMutesIt()
        {
            CreatePlayer("Alice");
            AudioSource music = Object.FindObjectOfType<BackgroundMusic>().audio;
            Assert.Equal(MusicState.playing, BackgroundMusic.GetMusicState());

            // A second BackgroundMusic logs an error and its object is gone after one step,
            // leaving one source.
            new GameObject("MoreMusic").AddComponent<BackgroundMusic>();
            Engine.Step();
            Assert.True(Logged("Multiple instances of BackgroundMusic!"));
            Assert.Null(Commands.Find("MoreMusic"));
            // The static Pause acts on the remaining first source.
            BackgroundMusic.Pause();
            Assert.False(music.isPlaying);

            Click("OptionsButton");
            Shows("OptionsWindow");
            // The music button toggles the source's mute flag.
            Click("MusicButton");
            Assert.True(music.mute);
            Click("MusicButton");
            Assert.False(music.mute);
        }

        [Fact]
        public void MusicPausesResumesAndStopsForGood()
        {
            Run(1f);
            BackgroundMusic.Pause();
            Assert.Equal(MusicState.paused, BackgroundMusic.GetMusicState());
            BackgroundMusic.Play();
            Assert.Equal(MusicState.playing, BackgroundMusic.GetMusicState());
            BackgroundMusic.Stop();
            Assert.Equal(MusicState.stopped, BackgroundMusic.GetMusicState());
            // Play after Stop does nothing: stopped is final.
            BackgroundMusic.Play();
            Assert.Equal(MusicState.stopped, BackgroundMusic.GetMusicState());
        }

        [Fact]
        public void GamepadMovesTheCursorOverTheMenuAndClicksWithA()
        {
            // The variable is read at startup, so it is set before the restart.
            System.Environment.SetEnvironmentVariable("GAME_JOYSTICKS", "Pad");
            Restart();
            CreatePlayer("Alice");
            Shows("MainMenuWindow");
            ButtonRotation pad = Object.FindObjectOfType<ButtonRotation>();
            // Starts on the single-player button; down moves to the multi-player one.
            pad.SetActiveButton(Get<Button>("SinglePlayerButton"));
            Pad("dpad down");
            Run(2f);
            // The cursor rests at the button's position plus the rotation's cursor offset, within
            // 0.1.
            Assert.True(Vector3.Distance(Commands.Find("MultiPlayerButton").transform.position + pad.cursorOffset, pad.cursor.transform.position) < 0.1f);

            // A clicks the active button each time: the warning, its OK, then the two-player
            // window's back button.
            Pad("button A");
            Shows("MultiPlayerWarningWindow");
            Pad("button A");
            Shows("TwoPlayersWindow");
            Pad("button A");
            Shows("MainMenuWindow");
            AssertNoExceptions();
        }

        [Fact]
        public void CursorTakesTheFirstVisibleNeighbourStaysWithoutOneFollowsItsWindowWrapsOverKnightsAndYields()
        {
            System.Environment.SetEnvironmentVariable("GAME_JOYSTICKS", "Pad");
            Restart();
            Window w = Kit.Window<Window>("PadWindow", 0f, -6f);
            OpenURLButton[] b = new OpenURLButton[3];
            for (int i = 0; i < 3; i++)
            {
                // Three buttons at x = -8, 0 and 8, each with its own URL so the clicked one shows
                // in the opened links.
                b[i] = Kit.Button<OpenURLButton>("Pad" + i, w, 8f * i - 8f, 0f);
                b[i].url = "pad" + i;
            }
            // Neighbour lists are in order of preference: right of Pad0 tries Pad1 first, then
            // Pad2.
            b[0].right = new Button[] { b[1], b[2] };
            b[2].left = new Button[] { b[1], b[0] };
            ButtonRotation plain = Kit.Add<ButtonRotation>("Rotation", w.transform);
            plain.buttons = b;
            plain.cursor = Kit.Obj("Cursor", plain.transform);
            Run(4f);
            // With Pad1 hidden, right from Pad0 lands on Pad2; Pad2 has no right or up neighbour
            // and stays; left skips Pad1 to Pad0.
            b[1].gameObject.SetActive(false);
            foreach (string step in new[] { "dpad right", "dpad right", "dpad up", "dpad left" })
            {
                Pad(step);
                Pad("button A");
            }
            Assert.Equal(new[] { "pad2", "pad2", "pad2", "pad0" }, Application.OpenedURLs);
            w.Hide();
            Engine.Step();
            // The cursor hides with its window and comes back once it is shown again.
            Assert.False(plain.cursor.activeSelf);
            w.Show();
            Run(4f);
            Assert.True(plain.cursor.activeSelf);

            Window knights = Kit.Window<Window>("KnightsWindow", 0f, 4f);
            Button[] k = { Kit.Button<OpenURLButton>("K0", knights, -4f, 0f), Kit.Button<OpenURLButton>("K1", knights, 0f, 0f), Kit.Button<OpenURLButton>("K2", knights, 4f, 0f) };
            ButtonRotationIngame ingame = Kit.Add<ButtonRotationIngame>("Ingame", knights.transform);
            ingame.cursor = Kit.Obj("IngameCursor", ingame.transform);
            ingame.SetButtons(k);
            // Adding the in-match rotation disables the plain one.
            Assert.False(plain.IsEnabled());
            Run(4f);
            ingame.SetActiveButton(k[2]);
            // From the last knight, right wraps to the first, and left wraps back to the last.
            Pad("dpad right");
            Run(2f);
            Assert.True(Vector3.Distance(k[0].transform.position + ingame.cursorOffset, ingame.cursor.transform.position) < 0.1f);
            Pad("dpad left");
            Run(2f);
            Assert.True(Vector3.Distance(k[2].transform.position + ingame.cursorOffset, ingame.cursor.transform.position) < 0.1f);

            knights.gameObject.SetActive(false);
            // Deactivating the knights window hands control back to the plain rotation.
            Assert.True(plain.IsEnabled());
        }

        [Fact]
        public void FireTvHidesLinksAndTheTouchHelpAndNeverQuitsOnFocusLoss()
        {
            // The device model is reset in finally so the following tests run as a PC.
            SystemInfo.deviceModel = "Amazon AFTB";
            try
            {
                Restart();
                // The focus that the application gets at start counts, so the first loss is survived too.
                Run(1f);
                Pad("focus off");
                Assert.False(Application.QuitRequested);
                CreatePlayer("Alice");
                // On this device a gamepad cursor is present even without the joystick variable
                // set in this test.
                Assert.NotNull(Object.FindObjectOfType<ButtonRotation>());
                Click("OptionsButton");
                Shows("OptionsWindow");
                // The website and rate buttons are removed.
                Assert.Null(Commands.Find("WebsiteButton"));
                Assert.Null(Commands.Find("RateButton"));
                Click("HelpButton");
                Shows("HelpWindow");
                // The help holds only two slides, indices 0 and 1, and slide 2 is gone.
                Assert.Equal(1, Get<Slots>("HelpSlots").highestSlotIndex);
                Assert.Null(Commands.Find("HelpSlide2"));
                // Repeated focus losses still do not quit on this device.
                Pad("focus off");
                Pad("focus off");
                Assert.False(Application.QuitRequested);
            }
            finally
            {
                SystemInfo.deviceModel = "PC";
            }
        }

        [Fact]
        public void LosingFocusQuitsUnlessOneLossWasAllowed()
        {
            Run(1f);
            // The allowance covers one loss only: after focus returns, the next loss quits.
            QuitOnLoseFocus.AllowOneLoseFocusWithoutQuit();
            Pad("focus off");
            Assert.False(Application.QuitRequested);
            Pad("focus on");
            Pad("focus off");
            Assert.True(Application.QuitRequested);
        }
    }

    public class MatchGamepadTests : MatchTest
    {
        /// <summary>Where the cursor goes over a knight: its screen point through the match camera, in the GUI camera's world.</summary>
        static Vector3 Over(Soldier knight, ButtonRotation pad)
        {
            // Projects the knight to the screen with the match camera, then back into the GUI
            // camera's world, where the cursor lives.
            Vector3 p = GuiCamera.Instance.camera.ScreenToWorldPoint(MatchCamera.Instance.attachedCamera.WorldToScreenPoint(knight.transform.position));
            // Takes the cursor's own z so the distance checks compare only x and y.
            p.z = pad.cursor.transform.position.z;
            return p;
        }

        [Fact]
        public void GamepadChoosesAKnightAboveTheButtonsAndTheMatchCameraGoesThere()
        {
            System.Environment.SetEnvironmentVariable("GAME_JOYSTICKS", "Pad");
            // Level 2 fields two player knights, both of which must be cursor buttons.
            PlayLevel(2);
            ButtonRotationIngame pad = Object.FindObjectOfType<ButtonRotationIngame>();
            Assert.Contains(Knight(0, 0).GetComponent<Button>(), pad.buttons);
            Assert.Contains(Knight(0, 1).GetComponent<Button>(), pad.buttons);
            Camera cam = MatchCamera.Instance.attachedCamera;
            // Down moves the cursor off the knights to the in-match buttons.
            Commands.Run("dpad down");
            Run(1f);
            Assert.False(pad.IsOverSoldier());
            // Holding the right stick for 0.3 seconds pans the camera more than eight units right
            // of the first knight.
            Input.SetAxis("Right Stick Horizontal", 1f);
            Run(0.3f);
            Input.SetAxis("Right Stick Horizontal", 0f);
            Run(1f);
            float x = cam.transform.position.x;
            Assert.True(x > Knight(0, 0).transform.position.x + 8f);
            // Up returns the cursor to the first knight, and the camera comes back to within five
            // units of it.
            Commands.Run("dpad up");
            Run(2f);
            Assert.True(pad.IsOverSoldier());
            Assert.InRange(cam.transform.position.x, Knight(0, 0).transform.position.x - 5f, Knight(0, 0).transform.position.x + 5f);
            Assert.True(Vector3.Distance(Over(Knight(0, 0), pad), pad.cursor.transform.position) < 0.1f);
            // Right moves the cursor to the second knight.
            Commands.Run("dpad right");
            Run(2f);
            Assert.True(Vector3.Distance(Over(Knight(0, 1), pad), pad.cursor.transform.position) < 0.1f);
            // The knight before it dies: A aims with the knight that the cursor stays over.
            Knight(0, 0).Die(null);
            Run(0.5f);
            // With the first knight dead, A starts aiming and the cursor stays over the second
            // knight.
            Commands.Run("button A");
            Run(0.2f);
            Assert.Equal(UsingState.AIMING, MatchCamera.Instance.state);
            Assert.True(Vector3.Distance(Over(Knight(0, 1), pad), pad.cursor.transform.position) < 0.1f);
            AssertNoExceptions();
        }
    }
}
