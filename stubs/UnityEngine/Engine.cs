// Stand-in for the game engine (UnityEngine): the frame loop that the host and the tests drive. It sends the
// scripts' messages by name at the engine's times (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnGUI, OnDisable, OnDestroy, OnApplicationFocus at start and on focus changes), runs Invoke and coroutines,
// destroys at the end of the frame and loads levels through the scene builders that the host registers. Time,
// Debug, Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class Invocation { public MonoBehaviour target; public string method; public float time; public float repeat; }

        private static List<GameObject> scene = new List<GameObject>();
        private static List<Action> posted = new List<Action>();
        private static List<Invocation> invokes = new List<Invocation>();
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static List<Object> toDestroy = new List<Object>();
        private static Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static int loadingDepth;
        private static int pendingLevel = -1;
        private static float fixedAccumulator;

        /// <summary>Raised by Reset, so that the service stand-ins drop their in-memory state.</summary>
        public static event Action Resetting;
        /// <summary>While true, new GameObjects are assets (prefabs): outside the scene and sent no messages.</summary>
        public static bool CreatingAssets;

        /// <summary>A fresh engine: no objects, time 0, no input, prefs read again from their file.</summary>
        public static void Reset()
        {
            scene = new List<GameObject>();
            posted = new List<Action>();
            invokes = new List<Invocation>();
            coroutines = new List<Coroutine>();
            toDestroy = new List<Object>();
            sceneBuilders = new Dictionary<int, Action>();
            loadingDepth = 0;
            pendingLevel = -1;
            fixedAccumulator = 0f;
            CreatingAssets = false;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Reload();
            Physics2D.Reset();
            AudioSource.PlayedAtPoint.Clear();
            Screen.width = 1280;
            Screen.height = 720;
            if (Resetting != null) Resetting();
        }

        /// <summary>The host registers what each level holds; LoadLevel(i) runs builder i.</summary>
        public static void RegisterScene(int level, Action builder) { sceneBuilders[level] = builder; }

        /// <summary>Runs the action at the start of the next frame (service callbacks arrive this way).</summary>
        public static void Post(Action action) { lock (posted) posted.Add(action); }

        /// <summary>Loads a level at once, as the engine does with the first scene at start, and gives the application
        /// the focus (OnApplicationFocus(true)) as it starts.</summary>
        public static void LoadFirstLevel(int level)
        {
            pendingLevel = level;
            DoLoadLevel();
            SetFocus(true);
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += dt) Step(dt);
        }

        public static void Step(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            List<Action> actions;
            lock (posted) { actions = posted; posted = new List<Action>(); }
            foreach (Action a in actions) Guard(a);

            float frameDelta = Time.deltaTime;
            fixedAccumulator += frameDelta;
            // No cap on fixed steps per frame: a long dt runs every due FixedUpdate (dt 1 with
            // fixedDeltaTime 0.02 gives about 50 steps), where Unity stops at
            // Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            RunStarts();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");
            GUI.Shown.Clear();
            GUI.ShownBy.Clear();
            // OnGUI is sent once per frame here; Unity calls it several times a frame, once for
            // each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>Sends OnApplicationFocus to every script, as when the host's window gains or loses focus.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (MonoBehaviour mb in Behaviours(true)) Send(mb, "OnApplicationFocus", new object[] { focus });
        }

        internal static IEnumerable<GameObject> SceneObjects() { return scene.FindAll(g => !g.destroyed).ToArray(); }

        internal static void Register(GameObject go)
        {
            scene.Add(go);
            if (loadingDepth == 0) go.awakened = true;
        }

        internal static bool IsLoading { get { return loadingDepth > 0; } }
        internal static bool BeginLoading() { loadingDepth++; return true; }
        internal static void EndLoading(bool unused)
        {
            loadingDepth--;
            if (loadingDepth > 0) return;
            foreach (GameObject go in SceneObjects())
            {
                if (!go.awakened && go.activeInHierarchy) Activated(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go.isAsset || loadingDepth > 0 || !go.awakened || !go.activeInHierarchy) return;
            AwakeComponent(c);
        }

        private static void AwakeComponent(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                Send(mb, "Awake", null);
                if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null);
            }
            else if (c is AudioSource source && source.playOnAwake && source.clip != null && source.enabled) source.Play();
        }

        internal static void Activated(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            bool first = !go.awakened;
            go.awakened = true;
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken) AwakeComponent(c);
                else if (!first && c is MonoBehaviour mb && mb.enabled) Send(mb, "OnEnable", null);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Activated(child.gameObject);
            }
        }

        internal static List<Behaviour> EnabledBehavioursIn(GameObject go)
        {
            List<Behaviour> list = new List<Behaviour>();
            if (!go.activeInHierarchy || !go.awakened) return list;
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>()) if (b.enabled && b.awoken) list.Add(b);
            return list;
        }

        internal static void Enabled(Behaviour b) { if (b is MonoBehaviour mb && b.awoken) Send(mb, "OnEnable", null); }
        internal static void Disabled(Behaviour b) { if (b is MonoBehaviour mb && b.awoken) Send(mb, "OnDisable", null); }

        private static List<MonoBehaviour> Behaviours(bool includeDisabled)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy || !go.awakened) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && (includeDisabled || mb.enabled)) list.Add(mb);
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 5; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours(false))
                {
                    if (mb.started) continue;
                    mb.started = true;
                    any = true;
                    if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Send(mb, "Start", null);
                }
                if (!any) break;
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours(false))
            {
                if (!mb.started || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                GUI.drawing = mb.name;
                Send(mb, message, null);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a script's message by name, private ones too; an exception is logged, as the engine does.</summary>
        internal static void Send(MonoBehaviour target, string message, object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args == null ? 0 : args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, args);
                // Any message that returns IEnumerator runs as a coroutine here; Unity does this
                // only for Start and some event messages, not for Awake or Update.
                if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator)) StartCoroutine(target, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }
        private static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.time > Time.time + 1e-5f) continue;
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0f) inv.time += inv.repeat; else invokes.Remove(inv);
                Send(inv.target, inv.method, null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner) c.done = true;
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.waitUntil > Time.time + 1e-5f) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void Advance(Coroutine co)
        {
            co.waitFor = null;
            co.waitUntil = 0f;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                else if (y is Coroutine other) co.waitFor = other;
                else if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                return;
            }
            co.done = true;
        }

        internal static void Destroy(Object o)
        {
            if (!ReferenceEquals(o, null) && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, go.activeInHierarchy);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                scene.Remove(go);
            }
            else if (o is Component c)
            {
                // Destroying a Transform destroys its whole GameObject here; Unity refuses and
                // logs an error.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active && mb.enabled) Send(mb, "OnDisable", null);
                Send(mb, "OnDestroy", null);
                CancelInvoke(mb, null);
                StopCoroutines(mb);
            }
            c.destroyed = true;
        }

        private static void EndOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            if (pendingLevel >= 0) DoLoadLevel();
        }

        internal static void RequestLevel(int level) { pendingLevel = level; }

        private static void DoLoadLevel()
        {
            int level = pendingLevel;
            pendingLevel = -1;
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            Application.loadedLevel = level;
            Action builder;
            if (!sceneBuilders.TryGetValue(level, out builder))
            {
                // By this point the scene's root objects are already destroyed and loadedLevel is
                // set; Unity keeps the current scene when the level is not in the build.
                Debug.LogError("Level " + level + " is not in the build (no scene builder registered)");
                return;
            }
            BeginLoading();
            try { builder(); }
            finally { EndLoading(true); }
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup;
        public static int frameCount;

        internal static void Reset()
        {
            deltaTime = 0f; time = 0f; timeScale = 1f; fixedDeltaTime = 0.02f;
            realtimeSinceStartup = 0f; frameCount = 0;
        }
        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            // Real time follows the stepped dt, not the wall clock as in Unity.
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public static class Debug
    {
        /// <summary>Every line logged since the last engine reset, with its level, for the host and the tests.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo = true;

        private static void Write(string level, object message)
        {
            string line = level + (message == null ? "Null" : message.ToString());
            lock (Lines) Lines.Add(line);
            if (Echo) Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public static class Application
    {
        public static int loadedLevel;
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested;

        internal static void Reset() { loadedLevel = 0; OpenedURLs.Clear(); QuitRequested = false; Debug.Lines.Clear(); }

        public static void LoadLevel(int index) { Engine.RequestLevel(index); }
        public static float GetStreamProgressForLevel(int levelIndex) { return 1f; }
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL(" + url + ") - no browser here");
        }
        public static void Quit()
        {
            // Only sets the flag and logs; the frame loop goes on, while Unity ends the player
            // outside the editor.
            QuitRequested = true;
            Debug.Log("Application.Quit()");
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "PC";
    }
}
