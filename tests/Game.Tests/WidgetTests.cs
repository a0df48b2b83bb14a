using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WidgetTests : GameTest
    {
        const int WidgetScene = 50;

        /// <summary>A small scene of its own with a GUI camera, built like the host's scenes, loaded and started.</summary>
        static void Scene(System.Action build)
        {
            Engine.RegisterScene(WidgetScene, () => { Kit.GuiCamera(true); build(); });
            Application.LoadLevel(WidgetScene);
            Engine.Step();
            Engine.Step();
        }

        internal static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.05f, expected + 0.05f); }

        [Fact]
        public void TextWidgetsCountShadowScrollAndTick()
        {
            Counter counter = null;
            TextMesh source = null, shadow = null, ticker = null;
            Scrolltext scroll = null;
            Scene(() =>
            {
                counter = Kit.Add<Counter>("Counter");
                counter.tm = counter.gameObject.AddComponent<TextMesh>();
                counter.tm.text = "000";
                source = Kit.Text("Source", null, 2f, 3f, "Hi");
                source.fontSize = 12;
                TextShadow s = Kit.Add<TextShadow>("Shadow");
                s.textMesh = source;
                s.offset = new Vector3(0.1f, -0.1f, 0f);
                shadow = s.GetComponent<TextMesh>();
                scroll = Kit.Add<Scrolltext>("Scroll", null, 5f, 0f);
                ticker = Kit.Text("Ticker", null, 0f, 0f, "ABCDEFGHIJKL");
                ticker.gameObject.AddComponent<Scrolltext2>();
            });

            counter.SetCounter(5);
            Assert.Equal("005", counter.tm.text);
            counter.CountTo(8);
            Engine.Step();
            Assert.Equal("006", counter.tm.text);
            Engine.Step();
            Engine.Step();
            Engine.Step();
            Assert.Equal("008", counter.tm.text);

            Assert.Equal("Hi", shadow.text);
            Assert.Equal(12, shadow.fontSize);
            Assert.Equal(source.transform.position + new Vector3(0.1f, -0.1f, 0f), shadow.transform.position);

            Assert.Equal("ABCDEFGHIJKL", ticker.text);
            Run(1.5f);
            Assert.Equal("DEFGHIJKLA", ticker.text);
            ticker.GetComponent<Scrolltext2>().ScrollingEnabled = false;
            Run(1f);
            Assert.Equal("DEFGHIJKLA", ticker.text);

            float x = scroll.transform.position.x;
            Run(1f);
            Near(x - 10f, scroll.transform.position.x);
            scroll.Reset();
            Assert.Equal(5f, scroll.transform.position.x);
        }

        [Fact]
        public void ShapeWidgetsGaugeAlignFadeDrawAndCut()
        {
            Gauge gauge = null;
            Aligner aligner = null;
            Renderer faded = null;
            Circle circle = null;
            Texture2D atlas = new Texture2D(4, 4);
            for (int i = 0; i < 16; i++) atlas.SetPixel(i % 4, i / 4, new Color(i / 16f, 0f, 0f));
            TextureAtlassUser cut = null;
            Scene(() =>
            {
                gauge = Kit.Add<Gauge>("Gauge", null, 4f, 0f);
                gauge.transform.localScale = new Vector3(2f, 1f, 1f);
                aligner = Kit.Add<Aligner>("Aligner");
                aligner.cam = Kit.Gui;
                aligner.XAlign = Aligner.XA.Left;
                aligner.YAlign = Aligner.YA.Top;
                aligner.XOffset = 10f;
                aligner.YOffset = -10f;
                OscilatingTransparence fade = Kit.Add<OscilatingTransparence>("Fade");
                fade.gameObject.AddComponent<MeshRenderer>();
                faded = Kit.Add<MeshRenderer>("Faded");
                fade.oscilationRenderers = new Renderer[] { faded };
                circle = Kit.Add<Circle>("Circle");
                cut = Kit.Add<TextureAtlassUser>("Cut");
                cut.gameObject.AddComponent<MeshRenderer>();
                cut.textureAtlas = atlas;
                cut.x = 1;
                cut.width = 2;
            });

            gauge.SetGauge(0.5f);
            Assert.Equal(1f, gauge.transform.localScale.x);
            Assert.Equal(3.5f, gauge.transform.localPosition.x);
            Assert.Equal(0.5f, gauge.GetGauge());
            gauge.SetGauge(-1f);
            Assert.Equal(0f, gauge.GetGauge());

            Vector3 screen = Kit.Gui.WorldToScreenPoint(aligner.transform.position);
            Near(10f, screen.x);
            Near(Screen.height - 10f, screen.y);

            Run(0.4f);
            Near(0.6f, faded.material.color.a);
            Run(0.6f);
            Near(0.5f, faded.material.color.a);

            circle.Segments = 4;
            circle.Radius = 2f;
            LineRenderer line = circle.GetComponent<LineRenderer>();
            Assert.Equal(5, line.positions.Length);
            Near(2f, line.positions[1].x);
            Near(-2f, line.positions[2].y);
            circle.SetColor(Color.red);
            Assert.Equal(Color.red, line.material.color);

            Texture2D part = (Texture2D)cut.GetComponent<Renderer>().material.mainTexture;
            Assert.Equal(2, part.height);
            Assert.Equal(atlas.GetPixel(1, 2), part.GetPixel(0, 0));
            Assert.Equal(atlas.GetPixel(2, 3), part.GetPixel(1, 1));
        }

        [Fact]
        public void TimedWidgetsDestroyPlayAndSwipe()
        {
            GameObject afterTime = null, onTrigger = null, onlyTitle = null, here = null;
            AudioClip first = Kit.Clip("first"), second = Kit.Clip("second");
            OpenURLButton button = null;
            Scene(() =>
            {
                afterTime = Kit.Add<DestroyAfterTime>("AfterTime").gameObject;
                afterTime.GetComponent<DestroyAfterTime>().lifeTimeInSeconds = 1f;
                onTrigger = Kit.Add<DestroyOnTriggerEnter>("OnTrigger").gameObject;
                onTrigger.GetComponent<DestroyOnTriggerEnter>().SetTime(0.5f);
                AnimationSound sound = Kit.Add<AnimationSound>("Sound");
                sound.clips = new[] { first, second };
                sound.times = new[] { 0.3f, 0.8f };
                onlyTitle = Kit.Add<DisableInScenes>("OnlyTitle").gameObject;
                onlyTitle.GetComponent<DisableInScenes>().enabledInScenes = new[] { SceneID.TitleScene };
                here = Kit.Add<DisableInScenes>("Here").gameObject;
                here.GetComponent<DisableInScenes>().enabledInScenes = new[] { SceneID.TitleScene, (SceneID)WidgetScene };
                button = Kit.Button<OpenURLButton>("Swiped", null, 0f, 0f);
                button.url = "swiped";
                button.gameObject.AddComponent<Swipe>().usedDirection = SwipeDirection.up;
            });
            Assert.False(onlyTitle.activeSelf);
            Assert.True(here.activeSelf);

            Run(0.4f);
            Assert.Contains(first, AudioSource.PlayedAtPoint);
            Assert.DoesNotContain(second, AudioSource.PlayedAtPoint);
            Assert.True(onTrigger != null);
            Run(0.2f);
            Assert.True(onTrigger == null);
            Assert.True(afterTime != null);
            Run(0.5f);
            Assert.Contains(second, AudioSource.PlayedAtPoint);
            Assert.True(afterTime == null);

            foreach (float dy in new[] { 100f, 200f })
            {
                Input.mousePosition = new Vector3(100f, 100f, 0f);
                Input.PressMouse(0);
                Engine.Step();
                Input.mousePosition += new Vector3(0f, dy, 0f);
                Input.ReleaseMouse(0);
                Engine.Step();
            }
            Assert.Equal(new[] { "swiped" }, Application.OpenedURLs);
            Assert.True(button.IsClicked());
            Run(0.5f);
            Assert.False(button.IsClicked());
        }

        [Fact]
        public void CollisionWidgetsListAndReportContacts()
        {
            GameObject floor = null, box = null;
            Scene(() =>
            {
                floor = Kit.Obj("Floor");
                floor.AddComponent<BoxCollider2D>().size = new Vector2(10f, 1f);
                floor.AddComponent<CollisionList2D>();
                floor.AddComponent<CollisionReporter>();
                box = Kit.Obj("Box", null, 0f, 2f);
                box.AddComponent<BoxCollider2D>();
                box.AddComponent<Rigidbody2D>();
            });
            Run(1f);
            CollisionList2D list = floor.GetComponent<CollisionList2D>();
            Assert.Equal(new[] { box }, list.GetCollidingObjects());
            Assert.True(Logged("CollisionEnter between Floor and Box"));
            Assert.True(Logged("CollisionStay between Floor and Box"));

            box.rigidbody2D.WakeUp();
            box.rigidbody2D.velocity = new Vector2(0f, 10f);
            Run(0.2f);
            Assert.Equal(0, list.CountCollisions());
            Assert.True(Logged("CollisionExit between Floor and Box"));
        }
    }

    public class MatchWidgetTests : MatchTest
    {
        [Fact]
        public void BlastsDamageAndPushExplodeAndKillKnightsInAMatch()
        {
            PlayLevel(1);
            Vase vase = Object.FindObjectOfType<Vase>();
            int left = -1;
            vase.OnDamage += (o, by, hitpoints) => left = hitpoints;
            AreaDamage blast = Kit.Add<AreaDamage>("Blast", null, vase.transform.position.x - 1f, vase.transform.position.y);
            blast.ExplosionRadius = 3f;
            blast.Damage = 10f;
            blast.ExplosionForce = 3000f;
            Explosion ring = blast.gameObject.AddComponent<Explosion>();
            blast.gameObject.AddComponent<ParticleSystem>();
            ring.autoStart = true;
            ring.resolution = 8;
            ring.speed = 10f;
            ring.maxRadius = 1f;
            ring.particleSize = 0.5f;
            Run(0.05f);
            Assert.Equal(vase.initialhitpoints - 6, left);
            Assert.True(vase.rigidbody2D.velocity.x > 0f);
            ParticleSystem.Particle[] points = new ParticleSystem.Particle[8];
            Assert.Equal(8, blast.particleSystem.GetParticles(points));
            WidgetTests.Near(points[0].position.x * 0.5f, 0.5f - points[0].size);
            Run(0.2f);
            Assert.True(blast == null);

            Soldier enemy = Knight(1);
            GameObject rock = Kit.Obj("Rock", null, enemy.transform.position.x, enemy.transform.position.y + 3f);
            rock.AddComponent<BoxCollider2D>();
            rock.AddComponent<Rigidbody2D>();
            rock.AddComponent<KillKnightsOnCollision>();
            Run(1f);
            Assert.True(enemy == null);
        }
    }
}
