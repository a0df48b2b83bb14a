// The match scenes: the single-player levels against the computer (SceneID.LocalSingleplayerScene1..6) and the
// title's buttons that start them (the intro, the tutorial and the local matches are in Scenes.Local.cs).
//
// The match builder, for every scene that plays a match:
//   Match m = Scenes.BuildMatch<TLogic>(enemyBaseHitpoints);   // TLogic : GameLogic
// builds what a match scene holds - the GUI camera with GuiCamera, the scene's TLogic (m.logic), MatchCamera with
// Camera, ClampOrthographicCamera, AimingRenderer and Circle, the level (ground, walls, the abyss below, the two HomeBases with
// Bars, six SoldierSpawns a side, a few obstacles), GameObjectManager with its timers, Cover and CoverWindow,
// ValueText, message windows and the knight prefabs, SleepTimer, TurnArrow, the in-match GUI window (m.gameUI)
// with its buttons and dialogs, GameOverWindow, KnightRescuedWindow, TimeOverWindow - and returns the parts that
// the logic's inspector values point at (windows, name texts, bonus gems text and symbol). The caller then sets
// the logic's own values on m.logic, still inside its scene builder (before Awake).
// Scenes.TitleMatchMaker() is the title scene's one MatchMaker (found or made), for every area that starts matches.
using UnityEngine;

namespace Host
{
    /// <summary>The parts of a built match scene that a game logic's inspector values point at.</summary>
    public sealed class Match
    {
        public GameLogic logic;
        public GameObjectManager manager;
        public Window gameUI, gameOver, timeOver;
        public KnightRescuedWindow knightRescued;
        public Window[] turnEndWindows;
        public TextMesh[] playerNames, enemyNames;
        public TextMesh bonusGems;
        public GameObject gemSymbol;
        public HomeBase playerBase, enemyBase;
    }

    public static partial class Scenes
    {
        static partial void RegisterMatchScenes()
        {
            for (int level = 1; level <= 6; level++)
            {
                int l = level;
                Engine.RegisterScene((int)SceneID.LocalSingleplayerScene1 + level - 1, () => BuildLevel(l));
            }
            RegisterMoreMatchScenes();
        }

        // The intro, the tutorial and the matches of two players on one device.
        static partial void RegisterMoreMatchScenes();

        /// <summary>Single-player level 1..6: level n is played with n knights a side and unlocks level n+1.</summary>
        public static void BuildLevel(int level)
        {
            Match m = BuildMatch<LocalSingleplayerGameLogic>(50 + 25 * level);
            LocalSingleplayerGameLogic logic = (LocalSingleplayerGameLogic)m.logic;
            logic.WindowsToHideOnTurnEnd = m.turnEndWindows;
            logic.playerNameTextMeshs = m.playerNames;
            logic.enemyNameTextMeshs = m.enemyNames;
            logic.enemyReactionTime = 1f;
            logic.waitForPhysicsBeforeGameStart = true;
            logic.gameUIWindow = m.gameUI;
            logic.rescuedKnightWindows = new Window[] { m.knightRescued };
            logic.unlockedSceneIfVictory = SceneID.LocalSingleplayerScene1 + System.Math.Min(level, 5);
            logic.bonusGems = 10 * level;
            logic.bonusGemsTextMesh = m.bonusGems;
            logic.gemSymbol = m.gemSymbol;
            // Outside the windows, so that it is there after the match too; a loss hides it (only the levels do).
            Kit.Button<LoadLastUnlockedLevelButton>("LoadLastUnlockedLevelButton", null, 14f, -4f);
            // The computer's knights get better items level by level.
            ItemLabels[] weapons = { ItemLabels.weaponFist, ItemLabels.weapon0, ItemLabels.weapon1, ItemLabels.weapon2, ItemLabels.weapon3, ItemLabels.weapon4 };
            ItemLabels[] shields = { ItemLabels.shieldFist, ItemLabels.shieldFist, ItemLabels.shield0, ItemLabels.shield1, ItemLabels.shield2, ItemLabels.shield3 };
            ItemLabels[] boots = { ItemLabels.bareFeet, ItemLabels.bareFeet, ItemLabels.bareFeet, ItemLabels.boots0, ItemLabels.boots1, ItemLabels.boots2 };
            logic.weaponsCPU = new ItemLabels[6];
            logic.shieldsCPU = new ItemLabels[6];
            logic.bootsCPU = new ItemLabels[6];
            for (int i = 0; i < 6; i++)
            {
                logic.weaponsCPU[i] = weapons[level - 1];
                logic.shieldsCPU[i] = shields[level - 1];
                logic.bootsCPU[i] = boots[level - 1];
            }
        }

        public static Match BuildMatch<TLogic>(int enemyBaseHitpoints = 100) where TLogic : GameLogic
        {
            Match m = new Match();
            Camera guiCam = Kit.GuiCamera(false);
            GuiCamera gui = guiCam.gameObject.AddComponent<GuiCamera>();
            gui.leftPlayerText = Kit.Text("LeftPlayerName", guiCam, -14f, 9f);
            gui.rightPlayerText = Kit.Text("RightPlayerName", guiCam, 14f, 9f);
            m.logic = Kit.Add<TLogic>("GameLogic");

            Camera cam = Kit.Camera("MatchCamera", -12f, 6f, 10f, true);
            ClampOrthographicCamera clamp = cam.gameObject.AddComponent<ClampOrthographicCamera>();
            clamp.minX = -34f; clamp.maxX = 34f; clamp.minY = -4f; clamp.maxY = 32f;
            MatchCamera matchCamera = cam.gameObject.AddComponent<MatchCamera>();
            matchCamera.attachedCamera = cam;
            matchCamera.minZoom = 5f; matchCamera.maxZoom = 16f; matchCamera.zoomSpeed = 2f; matchCamera.pinchzoomspeed = 0.05f;
            matchCamera.moveSpeed = 5f;
            matchCamera.maxDrawDistance = 0.25f;
            matchCamera.debug = true;   // logs each shot's force
            matchCamera.invalidOptionNotification = Kit.Effect("InvalidOptionNotification");
            matchCamera.startedAimingNotification = Kit.Effect("StartedAimingNotification");
            matchCamera.aimingLineRenderer = Kit.Add<AimingRenderer>("AimingLine");
            matchCamera.aimingLineRenderer.gameObject.AddComponent<LineRenderer>();
            matchCamera.aimingLineRenderer.matchCamera = matchCamera;
            matchCamera.aimingLineRenderer.lineWidth = 0.1f;
            matchCamera.circle = Kit.Add<Circle>("AimCircle");
            matchCamera.circle.Segments = 32;

            // The level: ground from x -32 to 32 at y 0, walls at both ends, the bases and knights on the ground.
            Static<BoxCollider2D>("Ground", 0f, -1f).size = new Vector2(64f, 2f);
            Static<BoxCollider2D>("LeftWall", -33f, 15f).size = new Vector2(2f, 34f);
            Static<BoxCollider2D>("RightWall", 33f, 15f).size = new Vector2(2f, 34f);
            // Below the level: a knight that flies over a wall and falls out of the world is gone.
            BoxCollider2D abyss = Static<BoxCollider2D>("Abyss", 0f, -30f);
            abyss.size = new Vector2(400f, 2f);
            abyss.gameObject.AddComponent<KillKnightsOnCollision>();
            // The enemy's base first: the tutorial's logic reads homeBases[0] as the base to destroy.
            m.enemyBase = Base("EnemyHomeBase", 1, 26f, enemyBaseHitpoints);
            m.playerBase = Base("PlayerHomeBase", 0, -26f, 100);
            for (int i = 0; i < 6; i++)
            {
                Spawn(0, -20f + 1.5f * i);
                Spawn(1, 20f - 1.5f * i);
            }
            Obstacles();

            GameObjectManager manager = Kit.Add<GameObjectManager>("GameObjectManager");
            m.manager = manager;
            manager.soldierPrefab = Prefabs.Soldier().GetComponent<Soldier>();
            manager.mirroredSoldierPrefab = Prefabs.Soldier(true).GetComponent<Soldier>();
            // The bomb's blast, set on the bomb's prefab here, as its text prefab cannot point at an effect.
            ((GameObject)Resources.Load("weapon/bomb")).GetComponent<SimpleWeapon>().attackEffect = Prefabs.Blast();
            manager.CollisionEffect = Kit.Effect("CollisionEffect");
            manager.ValueText = Kit.Text("ValueText", guiCam, 0f, 6f);
            manager.timer0 = MakeTimer("Timer0", -15f);
            manager.timer1 = MakeTimer("Timer1", 15f);
            manager.Cover = Kit.Obj("Cover", null, guiCam.transform.position.x, 0f);
            manager.Cover.AddComponent<MeshRenderer>();
            manager.CoverWindow = Kit.Notice("CoverWindow", "Get ready!");
            manager.leftMessageWindow = Message("LeftMessageWindow", -10f);
            manager.rightMessageWindow = Message("RightMessageWindow", 10f);
            Kit.Add<SleepTimer>("SleepTimer").time = 8f;
            TurnArrow arrow = Kit.Add<TurnArrow>("TurnArrow");
            arrow.cam = gui;
            arrow.switchSideSound = Kit.Effect("SwitchSideSound");
            arrow.gameObject.AddComponent<MeshRenderer>();
            arrow.gameObject.AddComponent<OscilatingTransparence>().oscilationRenderers = new Renderer[] { arrow.renderer };

            m.playerNames = new TextMesh[] { Kit.Text("PlayerNameText", guiCam, -14f, 7.5f) };
            m.enemyNames = new TextMesh[] { Kit.Text("EnemyNameText", guiCam, 14f, 7.5f) };
            m.bonusGems = Kit.Text("BonusGemsText", guiCam, 4f, -7f);
            m.gemSymbol = Kit.Obj("GemSymbol", guiCam.transform, 5f, -7f);
            m.gemSymbol.AddComponent<MeshRenderer>();
            m.gemSymbol.SetActive(false);

            // The in-match GUI: skip turn, surrender, replay, back to the title, mute, the gems collected.
            m.gameUI = Kit.Window<Window>("GameUIWindow");
            // The gems collected count only where the logic pays them: the single-player levels, the tutorial, online.
            Kit.Add<GemBarInGame>("GemBar", m.gameUI.transform, 0f, 8.5f).gameObject.AddComponent<DisableInScenes>().enabledInScenes = new SceneID[] {
                SceneID.LocalSingleplayerScene1, SceneID.LocalSingleplayerScene2, SceneID.LocalSingleplayerScene3, SceneID.LocalSingleplayerScene4,
                SceneID.LocalSingleplayerScene5, SceneID.LocalSingleplayerScene6, SceneID.Tutorial, SceneID.OnlineMultiplayerScene };
            OpenSkipTurnDialogButton openSkip = Kit.Button<OpenSkipTurnDialogButton>("OpenSkipTurnDialogButton", m.gameUI, -14f, -8.5f);
            OpenSurrenderDialogButton openSurrender = Kit.Button<OpenSurrenderDialogButton>("OpenSurrenderDialogButton", m.gameUI, -10f, -8.5f);
            ShowSurrenderDialogButton showSurrender = Kit.Button<ShowSurrenderDialogButton>("ShowSurrenderDialogButton", m.gameUI, -6f, -8.5f);
            Kit.Button<ReplayButton>("ReplayButton", m.gameUI, -2f, -8.5f);
            Kit.Button<BackToTitleScreenButton>("BackToTitleScreenButton", m.gameUI, 2f, -8.5f).sceneID = SceneID.TitleScene;
            Kit.Button<MuteButton>("MuteButton", m.gameUI, 6f, -8.5f).mute = false;
            openSkip.skippingPossibleWindow = Dialog("SkipTurnWindow", "Skip this turn?");
            SkipTurnButton skip = Kit.Button<SkipTurnButton>("SkipTurnButton", openSkip.skippingPossibleWindow, -3f, -2f);
            skip.hideWindowOnClick = openSkip.skippingPossibleWindow;
            openSkip.skippingNotPossibleWindow = Dialog("SkipTurnNotPossibleWindow", "You cannot skip now");
            openSurrender.surrenderPossibleWindow = Dialog("SurrenderWindow", "Surrender?");
            showSurrender.window = openSurrender.surrenderPossibleWindow;
            SurrenderButton surrender = Kit.Button<SurrenderButton>("SurrenderButton", openSurrender.surrenderPossibleWindow, -3f, -2f);
            surrender.surrenderWindow = openSurrender.surrenderPossibleWindow;
            surrender.openSurrenderWindowButton = openSurrender;
            openSurrender.surrenderNotPossibleWindow = Dialog("SurrenderNotPossibleWindow", "You cannot surrender now");
            m.turnEndWindows = new Window[] { openSkip.skippingPossibleWindow, openSkip.skippingNotPossibleWindow,
                openSurrender.surrenderPossibleWindow, openSurrender.surrenderNotPossibleWindow };
            m.timeOver = Dialog("TimeOverWindow", "Time is over!");

            GameOverWindow gameOver = Kit.Window<GameOverWindow>("GameOverWindow");
            m.gameOver = gameOver;
            manager.GameOverWindow = gameOver;
            gameOver.textMesh = Kit.Text("GameOverText", gameOver, 0f, 4f);
            gameOver.bonusPointsTextMesh = Kit.Text("BonusPointsText", gameOver, 0f, 2f);
            gameOver.star = Kit.Add<MeshRenderer>("Star", gameOver.transform, -4f, 4f).gameObject;
            gameOver.skull = Kit.Add<MeshRenderer>("Skull", gameOver.transform, 4f, 4f).gameObject;
            gameOver.gameWonEffect = Kit.Effect("GameWonEffect");
            gameOver.gameLostEffect = Kit.Effect("GameLostEffect");
            AfterMatchButtons(gameOver);
            gameOver.gameObject.SetActive(false);

            m.knightRescued = Kit.Window<KnightRescuedWindow>("KnightRescuedWindow");
            m.knightRescued.textMesh = Kit.Text("KnightRescuedText", m.knightRescued, 0f, 4f);
            m.knightRescued.spawn = Kit.Obj("KnightSpawn", m.knightRescued.transform, 0f, 1f).transform;
            m.knightRescued.soldierPrefab = Prefabs.Soldier().GetComponent<Soldier>();
            AfterMatchButtons(m.knightRescued);
            m.knightRescued.gameObject.SetActive(false);
            MatchGamepad(m);
            return m;
        }

        private static T Static<T>(string name, float x, float y) where T : Collider2D
        {
            GameObject go = Kit.Obj(name, null, x, y);
            go.layer = Prefabs.AIObstacle;
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<T>();
        }

        /// <summary>An obstacle of the level on the AI's layer: a body (kinematic unless told) with a circle of that
        /// radius, or with radius 0 a box of that size.</summary>
        private static T Thing<T>(string name, float x, float y, int hitpoints, float radius, Vector2 size = default(Vector2), bool kinematic = true) where T : Obstacle
        {
            GameObject go = Kit.Obj(name, null, x, y);
            go.layer = Prefabs.AIObstacle;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<Rigidbody2D>().isKinematic = kinematic;
            if (radius > 0f) go.AddComponent<CircleCollider2D>().radius = radius;
            else go.AddComponent<BoxCollider2D>().size = size;
            T obstacle = go.AddComponent<T>();
            obstacle.initialhitpoints = hitpoints;
            obstacle.deathEffect = Kit.Effect(name + "DeathEffect");
            return obstacle;
        }

        private static void Obstacles()
        {
            Spikes spikes = Thing<Spikes>("Spikes", -3f, 0.2f, 1, 0f, new Vector2(1f, 0.4f));
            spikes.damage = 10; spikes.attacking = true; spikes.isIndestructible = true;
            Fire fire = Thing<Fire>("Fire", 3f, 0.2f, 1, 0f, new Vector2(1f, 0.4f));
            fire.damage = 5; fire.attacking = true; fire.isIndestructible = true;
            Saw saw = Thing<Saw>("Saw", 0f, 6f, 1, 0.8f);
            saw.damage = 15; saw.attacking = true; saw.isIndestructible = true; saw.spawnChance = 1f;
            Coin coin = Thing<Coin>("Coin", -6f, 3f, 1, 0.3f);
            coin.gems = 5; coin.attacking = true; coin.spawnChance = 1f;
            HealPotion potion = Thing<HealPotion>("HealPotion", 6f, 3f, 1, 0.3f);
            potion.healAmount = 30; potion.attacking = true; potion.spawnChance = 1f;
            Vase vase = Thing<Vase>("Vase", 0f, 0.4f, 20, 0.4f, default(Vector2), false);
            vase.spawnChance = 1f;
            vase.explosion = Kit.Effect("VaseExplosion");
            vase.gems = new Coin[3];
            for (int i = 0; i < 3; i++)
            {
                // Out of the way until the vase breaks and scatters them (Vase.Start hides them).
                Coin gem = Thing<Coin>("VaseGem" + i, 0f, 20f + i, 1, 0.3f);
                gem.gems = 3; gem.attacking = true; gem.spawnChance = 1f;
                vase.gems[i] = gem;
            }
            CollectableItem chest = Thing<CollectableItem>("Chest", -8f, 0.4f, 1, 0f, new Vector2(1f, 0.8f));
            chest.item = ((GameObject)Resources.Load("weapon/weapon2")).GetComponent<Item>();
            chest.collectEffect = Kit.Effect("CollectEffect");
            chest.attacking = true; chest.spawnChance = 1f;
        }

        private static HomeBase Base(string name, int index, float x, int hitpoints)
        {
            HomeBase homeBase = Thing<HomeBase>(name, x, 1.5f, hitpoints, 0f, new Vector2(3f, 3f));
            homeBase.homeBaseIndex = index;
            homeBase.points = 200;
            homeBase.descriptionTextMesh = Kit.Text(name + "Text", homeBase, 0f, 3f);
            homeBase.lifeBar = Kit.Add<Bar>(name + "Bar", homeBase.transform, 0f, 2.2f);
            homeBase.lifeBar.fill = Kit.Obj("Fill", homeBase.lifeBar.transform).transform;
            homeBase.flagRenderer = Kit.Add<MeshRenderer>(name + "Flag", homeBase.transform, 0f, 2f);
            homeBase.friendlyflag = Kit.Material("FriendlyFlag");
            homeBase.enemyflag = Kit.Material("EnemyFlag");
            homeBase.damagedEffect = Kit.Effect(name + "DamagedEffect");
            return homeBase;
        }

        private static void Spawn(int player, float x)
        {
            SoldierSpawn spawn = Kit.Add<SoldierSpawn>("SoldierSpawn" + player, null, x, 0.5f);
            spawn.playerIndex = player;
            spawn.icon = Kit.Obj("Icon", spawn.transform);
        }

        private static Timer MakeTimer(string name, float x)
        {
            // At the top corner of its side of the screen.
            Timer timer = Kit.Add<Timer>(name, null, Kit.Gui.transform.position.x + x, 6f);
            Aligner aligner = timer.gameObject.AddComponent<Aligner>();
            aligner.cam = Kit.Gui;
            aligner.XAlign = x < 0f ? Aligner.XA.Left : Aligner.XA.Right;
            aligner.XOffset = x < 0f ? 80f : -80f;
            aligner.YAlign = Aligner.YA.Top;
            aligner.YOffset = -140f;
            timer.timerText = Kit.Text(name + "Text", timer, 0f, 1f);
            timer.timeBar = Kit.Obj(name + "Bar", timer.transform).transform;
            timer.timeBar.localScale = new Vector3(0.5f, 3f, 1f);
            return timer;
        }

        private static MessageWindow Message(string name, float x)
        {
            MessageWindow window = Kit.Window<MessageWindow>(name, x, 3f);
            window.messageMesh = Kit.Text(name + "Text", window, 0f, 0f);
            window.cameraForOnClick = Kit.Gui;
            window.shownTime = 3f;
            window.hideOnClick = true;
            window.gameObject.AddComponent<BoxCollider>().size = new Vector3(8f, 2f, 1f);
            window.gameObject.SetActive(false);
            return window;
        }

        /// <summary>A window that starts hidden, with a text and a button that closes it.</summary>
        private static Window Dialog(string name, string text)
        {
            Window window = Kit.Notice(name, text);
            ShowHideWindowButton close = Kit.Button<ShowHideWindowButton>(name + "CloseButton", window, 3f, -2f);
            close.window = window;
            close.action = ShowHideWindowButton.VisibleAction.Hide;
            window.gameObject.SetActive(false);
            return window;
        }

        private static void AfterMatchButtons(Window window)
        {
            Kit.Button<ReplayButton>("GameOverReplayButton", window, -8f, -4f);
            Kit.Button<LoadSceneButton>("LoadSceneButton", window, -3f, -4f).sceneID = SceneID.TitleScene;
            Kit.Button<PlayNextLevelButton>("PlayNextLevelButton", window, 2f, -4f);
            // To the knights in the title's shop, leaving a live online match's connection.
            Kit.Button<OpenShopButton>("OpenShopButton", window, 7f, -4f).sceneID = SceneID.TitleScene;
        }

        /// <summary>The title scene's MatchMaker, made with the scenes it loads the first time an area asks for it.</summary>
        public static MatchMaker TitleMatchMaker()
        {
            MatchMaker matchMaker = Object.FindObjectOfType<MatchMaker>();
            if (matchMaker != null) return matchMaker;
            matchMaker = Kit.Add<MatchMaker>("MatchMaker");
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
            matchMaker.connectionTimeout = 30f;
            return matchMaker;
        }

        /// <summary>The title's way to the levels: a levels window with one StartGameButton a level, the team selector
        /// and the notice for locked levels.</summary>
        static partial void TitleLevels(TitleScreenWindow title, Window mainMenu)
        {
            Window[] menu = title.titleWindows;
            MatchMaker matchMaker = TitleMatchMaker();
            Window levels = Kit.Window<Window>("LevelsWindow");
            TeamSelectorWindow team = Kit.Window<TeamSelectorWindow>("TeamSelectorWindow");
            Kit.Text("TeamSelectorText", team, 0f, 2f, "Your knights are ready");
            StartSingeplayerButton start = Kit.Button<StartSingeplayerButton>("StartSingeplayerButton", team, 0f, -2f);
            start.teamSelector = team;
            start.matchType = MatchType.offlineSinglePlayer;
            start.matchMaker = matchMaker;
            Window locked = Kit.Notice("UnlockMoreSoldiersWindow", "Win the level before to rescue more knights", "BackButton", new Window[] { levels });
            Kit.Switch("TeamSelectorBackButton", team, 12f, -6f, levels);
            Kit.Switch("LevelsBackButton", levels, 12f, -6f, menu);
            for (int level = 1; level <= 6; level++)
            {
                StartGameButton button = StartButton("Level" + level + "Button", levels, -12.5f + 5f * (level - 1), matchMaker,
                    MatchType.offlineSinglePlayer, level, SceneID.LocalSingleplayerScene1 + level - 1, true);
                button.soldierSelectorWindows = new Window[] { team };
                button.unlockMoreSoldiersWindows = new Window[] { locked };
            }
            // The way to the levels leads a new player through the intro and the tutorial first.
            Kit.Button<TutorialButton>("LevelsButton", mainMenu, -13f, 3f).windows = new Window[] { levels };
            TitleTwoPlayers(mainMenu, menu, matchMaker);
        }

        /// <summary>A button that starts a match of that many knights a side in that scene, with a lock icon.</summary>
        private static StartGameButton StartButton(string name, Window window, float x, MatchMaker matchMaker, MatchType type, int knights, SceneID scene, bool checkIfUnlocked)
        {
            StartGameButton button = Kit.Button<StartGameButton>(name, window, x, 2f);
            button.matchMaker = matchMaker;
            button.matchType = type;
            button.numSoldiers = knights;
            button.sceneID = scene;
            button.checkIfUnlocked = checkIfUnlocked;
            button.lockIcon = Kit.Obj("LockIcon", button.transform);
            button.lockIcon.SetActive(false);
            return button;
        }
    }
}
