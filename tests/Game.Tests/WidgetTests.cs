/*
 * Exercises small display and input scripts one by one and then the match's visuals. Each script
 * is built on a bare object from Kit, the engine is stepped directly, and the test reads back
 * text, scale, position, played sounds and textures. MatchWidgetTests plays level 1 and checks the
 * pulsing arrow, the circle's line, the two-player timer layout, the shot previews, the collision
 * lists and a bomb blast. Near is the shared tolerance check for float positions in both classes.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WidgetTests : GameTest
    {
        /// <summary>
        /// Accepts values within ±0.05: an expected 2 passes anything from 1.95 to 2.05.
        /// </summary>
        internal static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.05f, expected + 0.05f); }

        [Fact]
        public void CounterAndGaugeFollowTheirCalls()
        {
            GameObject go = Kit.Obj("Counter");
            // The component is added and tm is assigned while the object is inactive, so tm is
            // already set when the object becomes active.
            go.SetActive(false);
            Counter counter = go.AddComponent<Counter>();
            counter.tm = go.AddComponent<TextMesh>();
            counter.tm.text = "000";
            go.SetActive(true);
            // SetCounter shows the value padded to three digits at once. CountTo moves one step
            // per frame: 005 becomes 006 after one step and 008 after three more.
            counter.SetCounter(5);
            Assert.Equal("005", counter.tm.text);
            counter.CountTo(8);
            Engine.Step();
            Assert.Equal("006", counter.tm.text);
            Engine.Step();
            Engine.Step();
            Engine.Step();
            Assert.Equal("008", counter.tm.text);

            GameObject bar = Kit.Obj("Gauge", null, 4f, 0f);
            bar.transform.localScale = new Vector3(2f, 1f, 1f);
            Gauge gauge = bar.AddComponent<Gauge>();
            // At full width the bar has scale 2 at x = 4, so its left edge is at 3. A value of 0.5
            // halves the scale to 1 and shifts it to 3.5, which keeps the left edge at 3. Values
            // are clamped to 0..1, and at 1 the bar returns to x = 4.
            gauge.SetGauge(0.5f);
            Assert.Equal(1f, gauge.transform.localScale.x);
            Assert.Equal(3.5f, gauge.transform.localPosition.x);
            Assert.Equal(0.5f, gauge.GetGauge());
            gauge.SetGauge(-1f);
            Assert.Equal(0f, gauge.GetGauge());
            gauge.SetGauge(50f);
            Assert.Equal(1f, gauge.GetGauge());
            Assert.Equal(4f, gauge.transform.localPosition.x);
        }

        [Fact]
        public void AnInputFieldHoldsOnlyItsLastKeyboardInputAndDeniesOnlyWhatItCuts()
        {
            InputField field = Kit.Obj("Input").AddComponent<InputField>();
            field.textMesh = field.gameObject.AddComponent<TextMesh>();
            field.maxLineLength = 5;
            field.denySound = Kit.Clip("Deny");
            // Each round starts a fresh keyboard coroutine. "abcdefg" is cut to the five-character
            // limit and denied once. "xy" then replaces the field's text instead of adding to it,
            // so the deny sound plays exactly once.
            foreach (string typed in new[] { "abcdefg", "xy" })
            {
                field.StartCoroutine(field.ProcessTouchKeyboardInput());
                Run(0.5f);
                Type(typed);
                Run(0.1f);
            }
            Assert.Equal("xy", field.GetValue());
            Assert.Equal("xy", field.textMesh.text);
            Assert.Single(AudioSource.PlayedAtPoint, field.denySound);
        }

        [Fact]
        public void TheTitleCastsAShadowAndTheCreditsRollAndTick()
        {
            CreatePlayer("Alice");
            Transform title = Get<Transform>("TitleText"), shadow = Get<Transform>("TitleTextShadow");
            Assert.Equal("Knights", Text("TitleTextShadow"));
            // The shadow sits 0.15 right, 0.15 down and 0.1 further back than the title.
            Assert.True((title.position + new Vector3(0.15f, -0.15f, 0.1f) - shadow.position).magnitude < 0.01f);

            Open("OptionsButton");
            Click("CreditsButton");
            Run(1f);
            Transform roll = Get<Transform>("CreditsRoll");
            float y = roll.localPosition.y;
            string ticker = Text("CreditsText");
            Run(1f);
            // The roll climbs about 0.5 units per second. The ticker shows a moving 10-character
            // window taken from the credits line.
            Near(y + 0.5f, roll.localPosition.y);
            Assert.Equal(10, Text("CreditsText").Length);
            Assert.NotEqual(ticker, Text("CreditsText"));
            Assert.Contains(Text("CreditsText"), "Made by the knights' friends - thanks for playing!");
        }

        [Fact]
        public void ASwipeAcrossTheShopPagesTheKnightsAndTheItemIconsAreCutFromTheirAtlas()
        {
            CreatePlayer("Alice");
            Click("ShopButton");
            Run(6f);
            // A 400-pixel left drag moves to slot 1, a 100-pixel drag is too short to change the
            // page, and a 400-pixel right drag returns to slot 0.
            Assert.True(Commands.Drag("KnightsWindow", -400f, 0f));
            Assert.Equal(1, ItemStore.chosenSoldierSlot);
            Assert.True(Commands.Drag("KnightsWindow", -100f, 0f));
            Assert.Equal(1, ItemStore.chosenSoldierSlot);
            Assert.True(Commands.Drag("KnightsWindow", 400f, 0f));
            Assert.Equal(0, ItemStore.chosenSoldierSlot);
            Assert.Same(Get<Soldier>("Knight0"), ItemStore.chosenSoldier);
            Run(3f);

            Open("Knight0");
            Click("NextweaponButton");
            Open("ItemsBackButton");
            Open("Knight0");
            // The weapon icon is a 16×16 cut from the atlas; both opposite corners must hold the
            // same colour.
            Texture2D icon = (Texture2D)Get<Renderer>("weaponIcon").material.mainTexture;
            Assert.Equal(16, icon.width);
            Assert.Equal(16, icon.height);
            Assert.Equal(new Color(0.5f, 0f, 1f), icon.GetPixel(0, 0));
            Assert.Equal(new Color(0.5f, 0f, 1f), icon.GetPixel(15, 15));
        }

        [Fact]
        public void TheIntroPlaysItsSoundsOnTime()
        {
            CreatePlayer("Alice");
            Click("LevelsButton");
            Assert.True(RunUntil(() => Application.loadedLevel == (int)SceneID.Intro));
            Run(1f);
            // PlayedAtPoint collects every sound played so far: the horn by 1 second, and the
            // swords by 3.5 seconds.
            Assert.Equal(new[] { "IntroHorn" }, AudioSource.PlayedAtPoint.Select(c => c.name));
            Run(2.5f);
            Assert.Equal(new[] { "IntroHorn", "IntroSwords" }, AudioSource.PlayedAtPoint.Select(c => c.name));
        }
    }

    public class MatchWidgetTests : MatchTest
    {
        [Fact]
        public void TheMatchPulsesItsArrowDrawsItsCircleCountsGemsWhereTheyPayAndAlignsItsTimers()
        {
            PlayLevel(1);
            Renderer arrow = Get<Renderer>("TurnArrow");
            float lowest = 1f, highest = 0f;
            // 120 frames cover at least one full pulse, so the arrow's alpha dips below 0.05 and
            // rises above 0.95.
            for (int i = 0; i < 120; i++)
            {
                Engine.Step(Program.FrameTime);
                lowest = Mathf.Min(lowest, arrow.material.color.a);
                highest = Mathf.Max(highest, arrow.material.color.a);
            }
            Assert.True(lowest < 0.05f && highest > 0.95f);

            Circle circle = MatchCamera.Instance.circle;
            // Four segments give five points, because the last point closes the loop. With radius
            // 2, point 1 lies on +x and point 2 on −y.
            circle.Segments = 4;
            circle.Radius = 2f;
            LineRenderer line = circle.GetComponent<LineRenderer>();
            Assert.Equal(5, line.positions.Length);
            WidgetTests.Near(2f, line.positions[1].x);
            WidgetTests.Near(-2f, line.positions[2].y);
            circle.SetColor(Color.red);
            Assert.Equal(Color.red, line.material.color);

            // Two players on one device: the turn timers at the top corners, and no gems to count.
            Assert.NotNull(Commands.Find("GemBar"));
            // In the two-player scene the timers sit 80 pixels in from each side and 140 pixels
            // below the top of the screen.
            Application.LoadLevel((int)SceneID.LocalMultiplayerScene1);
            Run(0.1f);
            Assert.NotNull(Commands.Find("GameUIWindow"));
            Assert.Null(Commands.Find("GemBar"));
            Camera gui = Get<Camera>("GuiCamera");
            Vector3 left = gui.WorldToScreenPoint(Get<Transform>("Timer0").position);
            Vector3 right = gui.WorldToScreenPoint(Get<Transform>("Timer1").position);
            WidgetTests.Near(80f, left.x);
            WidgetTests.Near(Screen.width - 80f, right.x);
            WidgetTests.Near(Screen.height - 140f, left.y);
        }

        [Fact]
        public void EffectsAndPreviewShotsGoInTimeAndKnightsListWhatTheyTouch()
        {
            PlayLevel(1);
            Soldier knight = Knight(0);
            knight.gameObject.AddComponent<CollisionReporter>();
            // A preview stopped and started again within its interval goes on as one chain: about two previews at once.
            knight.SimulateShot(new Vector2(5f, 5f));
            Run(0.2f);
            knight.StopSimulation();
            knight.SimulateShot(new Vector2(5f, 5f));
            // Checked every quarter second for three seconds: no more than three preview
            // projectiles exist at once.
            for (int i = 0; i < 12; i++)
            {
                Run(0.25f);
                Assert.True(UnityEngine.Object.FindObjectsOfType<DestroyOnTriggerEnter>().Length <= 3);
            }
            knight.StopSimulation();
            Run(1.1f);

            Vector3 screen = Commands.ScreenPoint(knight.gameObject);
            // A press on the knight followed by a drag down and to the left starts aiming.
            // Releasing removes both the notice and the preview within 1.1 seconds.
            Input.mousePosition = screen;
            Input.PressMouse(0);
            Run(0.3f);
            Input.mousePosition = screen + new Vector3(-300f, -100f, 0f);
            Run(0.2f);
            GameObject notice = Commands.Find("StartedAimingNotification(Clone)"), preview = Commands.Find("SimulationProjectile(Clone)");
            Assert.NotNull(notice);
            Assert.NotNull(preview);
            Input.ReleaseMouse(0);
            Run(1.1f);
            Assert.True(notice == null);
            Assert.True(preview == null);

            // The shot lands and comes to rest where the draw takes it. The knight lists just what it touches now:
            // what it entered and stays on since it last left it; what it left is gone.
            Assert.True(RunUntil(() => Logic.PlayersTurn == 1, 15f));
            string[] touching = knight.GetComponent<CollisionList2D>().GetCollidingObjects().Select(o => o.name).ToArray();
            Assert.NotEmpty(touching);
            // Log lines about the knight are grouped by the name after " and ", keeping each
            // line's first word, such as CollisionEnter, in log order.
            ILookup<string, string> contacts = Debug.Lines.Where(l => l.StartsWith("Collision") && l.Contains(" between Knight(Clone) and "))
                .ToLookup(l => l.Substring(l.IndexOf(" and ") + 5), l => l.Substring(0, l.IndexOf(' ')));
            foreach (string other in contacts.Select(c => c.Key).Union(touching))
            {
                // Only the events after the last CollisionExit count. For example, Enter, Stay,
                // Exit leaves nothing, so that object must not be listed; Enter, Stay leaves both,
                // so it must be listed.
                string[] since = contacts[other].Reverse().TakeWhile(kind => kind != "CollisionExit").ToArray();
                Assert.Equal(touching.Contains(other), since.Length > 0);
                if (since.Length > 0) Assert.Equal(new[] { "CollisionEnter", "CollisionStay" }, since.Distinct().OrderBy(kind => kind));
            }
        }

        [Fact]
        public void ABombsBlastDamagesAndPushesWhatIsNearAndTheAbyssKillsKnights()
        {
            PlayLevel(1);
            Soldier knight = Knight(0), enemy = Knight(1);
            Vase vase = Get<Vase>("Vase");
            // left starts at −1 so that a missing OnDamage call fails the hitpoint check.
            int left = -1;
            vase.OnDamage += (o, by, hitpoints) => left = hitpoints;
            knight.SetItem(ItemCategory.weapon, ItemLabels.bomb);
            enemy.transform.position = vase.transform.position + new Vector3(2f, 0f, 0f);
            knight.Attack(enemy);
            Run(0.05f);
            // The bomb goes off at the enemy, 2 units right of the vase. The vase loses 18
            // hitpoints and is pushed left, away from the blast, and the blast shows a 36-particle
            // ring that is gone within 0.5 seconds.
            Assert.Equal(vase.initialhitpoints - 18, left);
            Assert.True(vase.rigidbody2D.velocity.x < -1f);
            ParticleSystem.Particle[] ring = new ParticleSystem.Particle[36];
            Assert.Equal(36, Get<ParticleSystem>("BombBlast(Clone)").GetParticles(ring));
            Run(0.5f);
            Assert.Null(Commands.Find("BombBlast(Clone)"));

            // The enemy is placed 2 units above the abyss and woken so physics moves it; it must
            // be destroyed within a second. The further 5 seconds let any later errors surface.
            enemy.transform.position = Get<Transform>("Abyss").position + new Vector3(0f, 2f, 0f);
            enemy.rigidbody2D.WakeUp();
            Run(1f);
            Assert.True(enemy == null);
            Run(5f);
            AssertNoExceptions();
        }
    }
}
