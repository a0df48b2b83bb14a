// The host's part of the engine's scenes: small builders for the objects that a scene holds (cameras,
// windows, buttons, texts), with the components and inspector values that the scripts read.
using UnityEngine;

namespace Host
{
    public static class Kit
    {
        /// <summary>The camera that the GUI of the scene being built is seen through.</summary>
        public static Camera Gui;

        public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, float x = 0f, float y = 0f) where T : Component
        {
            return Obj(name, parent, x, y).AddComponent<T>();
        }

        /// <summary>An object named after its script, kept across level loads like the init scene's managers.</summary>
        public static T Manager<T>() where T : Component
        {
            GameObject go = Obj(typeof(T).Name);
            go.AddComponent<Persistent>();
            return go.AddComponent<T>();
        }

        public static Camera Camera(string name, float x, float y, float size, bool main)
        {
            GameObject go = Obj(name, null, x, y);
            go.transform.localPosition = new Vector3(x, y, -10f);
            if (main) go.tag = "MainCamera";
            Camera cam = go.AddComponent<Camera>();
            cam.orthographicSize = size;
            return cam;
        }

        /// <summary>A GUI camera far from the level, so that the GUI and the level never overlap.</summary>
        public static Camera GuiCamera(bool main)
        {
            Gui = Camera("GuiCamera", 1000f, 0f, 10f, main);
            return Gui;
        }

        public static T Window<T>(string name, float x = 0f, float y = 0f) where T : Window
        {
            GameObject go = Obj(name, null, Gui.transform.position.x + x, y);
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<T>();
        }

        /// <summary>A button seen through the GUI camera: a renderer to colour and a box collider to click.</summary>
        public static T Button<T>(string name, Component window, float x, float y) where T : Button
        {
            GameObject go = Obj(name, window == null ? null : window.transform, x, y);
            if (window == null) go.transform.localPosition = new Vector3(Gui.transform.position.x + x, y, 0f);
            go.AddComponent<MeshRenderer>();
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(3f, 1f, 1f);
            T button = go.AddComponent<T>();
            button.cam = Gui;
            return button;
        }

        public static TextMesh Text(string name, Component parent, float x, float y, string text = "")
        {
            TextMesh mesh = Add<TextMesh>(name, parent == null ? null : parent.transform, x, y);
            mesh.text = text;
            return mesh;
        }

        /// <summary>A SwitchScreenButton that switches to the given windows.</summary>
        public static SwitchScreenButton Switch(string name, Component window, float x, float y, params Window[] windows)
        {
            SwitchScreenButton button = Button<SwitchScreenButton>(name, window, x, y);
            button.windows = windows;
            return button;
        }

        /// <summary>A window with one text and, given a button name, a button (the window's name and that) that
        /// switches to the given windows.</summary>
        public static TextWindow Notice(string name, string text, string button = null, Window[] to = null, float x = 0f, float y = 0f)
        {
            TextWindow window = Window<TextWindow>(name, x, y);
            window.textMesh = Text(name + "Text", window, 0f, 0f, text);
            if (button != null) Switch(name + button, window, 4f, -3f, to);
            return window;
        }

        /// <summary>A text field with its text mesh and renderer and a blinking cursor; empty allowedChars take every character.</summary>
        public static TextField Field(string name, Component parent, string allowedChars, int minChar = 3, int maxChar = 12, float y = 0f)
        {
            TextField field = Add<TextField>(name, parent.transform, 0f, y);
            field.allowedChars = allowedChars;
            field.cursors = new string[] { "_", " " };
            field.minChar = minChar;
            field.maxChar = maxChar;
            field.textMesh = field.gameObject.AddComponent<TextMesh>();
            field.gameObject.AddComponent<MeshRenderer>();
            return field;
        }

        public static Material Material(string name)
        {
            return new Material((Shader)null) { name = name };
        }

        public static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }

        public static Effect Effect(string name)
        {
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            Effect effect = new GameObject(name).AddComponent<global::Effect>();
            effect.gameObject.AddComponent<DestroyAfterTime>().lifeTimeInSeconds = 1f;
            Engine.CreatingAssets = was;
            return effect;
        }
    }
}
