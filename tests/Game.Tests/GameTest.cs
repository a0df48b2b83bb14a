// The base of the tests: each test starts from a fresh engine, fresh static state of the scripts, and its own
// prefs file and server folder in a temporary directory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using PlayerIOClient;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string Dir;

        protected GameTest()
        {
            Dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            UsePrefs("prefs.json");
            Environment.SetEnvironmentVariable("GAME_SERVER_DIR", Path.Combine(Dir, "server"));
            Environment.SetEnvironmentVariable("GAME_JOYSTICKS", null);
            Debug.Echo = Environment.GetEnvironmentVariable("GAME_TEST_ECHO") == "1";
            Restart();
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>Points PlayerPrefs at another file in this test's folder (another player on this machine).</summary>
        protected void UsePrefs(string file)
        {
            Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(Dir, file));
        }

        protected string PrefsFile { get { return PlayerPrefs.FilePath; } }

        /// <summary>A new run of the program: a fresh engine as the host boots it, the scripts' static state as at
        /// start (their static initializers run once the device is up, as on first use), the init scene (or the
        /// scene of that name, as the host is started with it).</summary>
        protected void Restart(string scene = null)
        {
            Host.Program.Boot();
            ResetStatics(typeof(LocalPlayer).Assembly);
            foreach (Type t in typeof(Engine).Assembly.GetTypes().Where(t => t.Namespace == null))
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
                }
            }
            Host.Program.LoadFirstScene(scene);
        }

        private static void ResetStatics(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
                if (t.TypeInitializer != null) RunTypeInitializer(t);
            }
        }

        /// <summary>Runs a type's static initializer again (reflection's Invoke does not), through a call in IL.</summary>
        private static void RunTypeInitializer(Type t)
        {
            DynamicMethod method = new DynamicMethod("init_" + t.Name, null, System.Type.EmptyTypes, t.Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Call, t.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((System.Action)method.CreateDelegate(typeof(System.Action)))();
        }

        protected static void Run(float seconds) { Engine.Run(seconds, Host.Program.FrameTime); }

        /// <summary>Steps frames until done (at most the given seconds); whether it got done.</summary>
        protected static bool RunUntil(Func<bool> done, float seconds = 30f)
        {
            for (float t = 0f; t < seconds && !done(); t += Host.Program.FrameTime) Engine.Step(Host.Program.FrameTime);
            return done();
        }

        /// <summary>Starts a call of the server and runs frames until its callback answers.</summary>
        protected static T Answer<T>(Action<Action<T>> call)
        {
            T got = default(T);
            bool done = false;
            call(value => { got = value; done = true; });
            for (int i = 0; i < 120 && !done; i++) Engine.Step(Host.Program.FrameTime);
            Assert.True(done, "no answer");
            return got;
        }

        /// <summary>The test's own client: a user registered (or signed in) straight with the server stand-in.</summary>
        protected static Client NewClient(string name, string password = "pw", bool register = true)
        {
            if (!register) return Answer<Client>(cb => PlayerIO.QuickConnect.SimpleConnect("game", name, password, cb, e => Assert.Fail(e.Message)));
            return Answer<Client>(cb => PlayerIO.QuickConnect.SimpleRegister("game", name, password, null, cb, e => Assert.Fail(e.Message)));
        }

        protected static List<SaveableGame> GamesBetween(string one, string other)
        {
            return Answer<List<SaveableGame>>(cb => SaveableGame.LoadAllGamesWithPlayers(PlayerIOManager.client, one, other, cb));
        }

        protected static T Get<T>(string name) where T : Component { return Host.Commands.Find(name).GetComponent<T>(); }

        protected static string Text(string name) { return Get<TextMesh>(name).text; }

        protected static bool Clickable(string name) { return Get<Button>(name).Clickable; }

        protected static void Click(string name)
        {
            Assert.True(Host.Commands.Click(name), "nothing named " + name);
        }

        protected static void Type(string text)
        {
            Assert.True(TouchScreenKeyboard.Type(text), "no keyboard open");
            Engine.Step(Host.Program.FrameTime);
        }

        /// <summary>Whether the named window is shown or on its way in.</summary>
        protected static bool Shown(string name)
        {
            GameObject go = Host.Commands.Find(name);
            return go != null && (go.GetComponent<Window>().IsVisible() || go.GetComponent<Window>().IsBecomingVisible());
        }

        /// <summary>Clicks a button and waits until the windows that it opens are in.</summary>
        protected static void Open(string button)
        {
            Click(button);
            Run(3f);
        }

        protected static bool Logged(string part) { return Debug.Lines.Any(l => l.Contains(part)); }

        protected static void AssertNoExceptions()
        {
            Assert.Empty(Debug.Lines.Where(l => l.StartsWith("Exception: ")));
        }

        /// <summary>A new player through the name window, as a person does it, until the title scene is there.</summary>
        protected void CreatePlayer(string name)
        {
            Run(1f);
            Click("TextFieldToggle");
            Type(name);
            Run(0.5f);
            Click("SaveNameButton");
            Run(6f);
        }
    }
}
