// The host's input commands, the stand-in for the touch screen and the keyboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; false at quit.</summary>
        public static bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            string rest = words.Length > 1 ? words[1] : "";
            Debug.Log("> " + line.Trim());
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture), Program.FrameTime);
                    break;
                case "click":
                    if (!Click(rest)) Debug.LogWarning("host: nothing named " + rest + " to click");
                    break;
                case "tap":
                    string[] t = rest.Split(' ');
                    Tap(new Vector3(float.Parse(t[0], CultureInfo.InvariantCulture), float.Parse(t[1], CultureInfo.InvariantCulture), 0f));
                    break;
                case "drag":
                    string[] d = rest.Split(' ');
                    if (!Drag(d[0], float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture)))
                        Debug.LogWarning("host: nothing named " + d[0] + " to drag");
                    break;
                case "type":
                    if (!TouchScreenKeyboard.Type(rest)) Debug.LogWarning("host: no keyboard is open");
                    Engine.Step(Program.FrameTime);
                    break;
                case "dpad":
                    string axis = rest == "left" || rest == "right" ? "D-Pad Horizontal" : "D-Pad Vertical";
                    Input.SetAxis(axis, rest == "right" || rest == "up" ? 1f : -1f);
                    Engine.Step(Program.FrameTime);
                    Input.SetAxis(axis, 0f);
                    Engine.Step(Program.FrameTime);
                    break;
                case "button":
                    Input.ReleaseButton(rest);
                    Engine.Step(Program.FrameTime);
                    break;
                case "screen":
                    foreach (string shown in ScreenLines()) Debug.Log("screen: " + shown);
                    break;
                case "focus":
                    Engine.SetFocus(rest == "on");
                    Engine.Step(Program.FrameTime);
                    break;
                default:
                    Debug.LogWarning("host: unknown command " + words[0]);
                    break;
            }
            return true;
        }

        /// <summary>What is on the screen now, one line each: the shown windows, the visible texts (text meshes, and
        /// the texts that OnGUI code drew in the last frame), the shown buttons (ghosted where a click does nothing)
        /// and the music.</summary>
        public static List<string> ScreenLines()
        {
            List<string> lines = new List<string>();
            foreach (Window w in UnityEngine.Object.FindObjectsOfType<Window>())
            {
                if (Shown(w.transform)) lines.Add("window " + w.name);
            }
            foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            {
                Renderer r = t.GetComponent<Renderer>();
                if (t.text.Trim().Length == 0 || !Shown(t.transform) || !InView(t.transform.position) || (r != null && !r.enabled)) continue;
                Transform parent = t.transform.parent;
                string owner = parent == null || parent.GetComponent<Window>() != null ? "" : parent.name + "/";
                lines.Add("text " + owner + t.name + ": " + t.text.Replace("\n", "\\n"));
            }
            for (int i = 0; i < GUI.Shown.Count; i++)
            {
                if (GUI.Shown[i].Length > 0) lines.Add("text " + GUI.ShownBy[i] + " (OnGUI): " + GUI.Shown[i]);
            }
            foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                // Ghosted: there, but a click does nothing (not clickable, its face hidden or the script off).
                if (Shown(b.transform) && InView(b.transform.position))
                    lines.Add("button " + b.name + (b.Clickable && b.IsVisible() ? " clickable" : " ghosted"));
            }
            BackgroundMusic music = UnityEngine.Object.FindObjectOfType<BackgroundMusic>();
            if (music != null)
            {
                AudioSource source = music.GetComponent<AudioSource>();
                lines.Add("music " + (source.clip == null ? "none" : source.clip.name) + ", "
                    + (source.isPlaying ? "playing" : source.time > 0f ? "paused" : "stopped") + ", "
                    + (source.mute ? "muted" : "not muted") + ", master volume " + AudioListener.volume);
            }
            return lines;
        }

        /// <summary>Whether every window that the object lies in is shown or on its way in.</summary>
        private static bool Shown(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Window w = t.GetComponent<Window>();
                if (w != null && !w.IsVisible() && !w.IsBecomingVisible()) return false;
            }
            return true;
        }

        /// <summary>Whether a camera sees that point.</summary>
        private static bool InView(Vector3 point)
        {
            foreach (Camera c in Camera.allCameras)
            {
                Vector3 s = c.WorldToScreenPoint(point);
                if (s.x >= 0f && s.y >= 0f && s.x <= UnityEngine.Screen.width && s.y <= UnityEngine.Screen.height) return true;
            }
            return false;
        }

        /// <summary>The first active object of that name, else the knight of that name, else the alive knight of the side
        /// that the player of that name plays (mayhem's Left and Right).</summary>
        public static GameObject Find(string name)
        {
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            {
                if (o.name == name) return (GameObject)o;
            }
            foreach (Soldier s in UnityEngine.Object.FindObjectsOfType<Soldier>())
            {
                if (s.Description == name) return s.gameObject;
            }
            foreach (Soldier s in UnityEngine.Object.FindObjectsOfType<Soldier>())
            {
                if (s.IsAlive() && GameLogic.Instance != null && name == (GameLogic.Instance.IsSoldierLocalPlayersSoldier(s) ? GameLogic.Instance.GetPlayerName() : GameLogic.Instance.GetEnemyName())) return s.gameObject;
            }
            return null;
        }

        /// <summary>The screen point of an object, through the camera that shows it (a button's own camera).</summary>
        public static Vector3 ScreenPoint(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            Camera cam = button != null && button.cam != null ? button.cam : Camera.main;
            Collider c = go.GetComponent<Collider>();
            return cam.WorldToScreenPoint(c != null ? c.bounds.center : go.transform.position);
        }

        /// <summary>Presses and releases the mouse at the named object's screen point.</summary>
        public static bool Click(string name)
        {
            GameObject go = Find(name);
            if (go == null) return false;
            Tap(ScreenPoint(go));
            return true;
        }

        /// <summary>Presses and releases the mouse at a screen point (pixels from the bottom left).</summary>
        public static void Tap(Vector3 point)
        {
            Input.mousePosition = point;
            Input.PressMouse(0);
            Engine.Step(Program.FrameTime);
            Input.ReleaseMouse(0);
            Engine.Step(Program.FrameTime);
        }

        /// <summary>Presses on the named object, holds, moves by dx,dy screen pixels over some frames and releases:
        /// the way a player aims and shoots.</summary>
        public static bool Drag(string name, float dx, float dy)
        {
            GameObject go = Find(name);
            if (go == null) return false;
            Vector3 start = ScreenPoint(go);
            Input.mousePosition = start;
            Input.PressMouse(0);
            Engine.Step(Program.FrameTime);
            float hold = MatchCamera.Instance != null ? MatchCamera.Instance.soldierActivationTime + 0.1f : 0.5f;
            Engine.Run(hold, Program.FrameTime);
            const int steps = 20;
            for (int i = 1; i <= steps; i++)
            {
                Input.mousePosition = start + new Vector3(dx, dy, 0f) * i / steps;
                Engine.Step(Program.FrameTime);
            }
            Input.ReleaseMouse(0);
            Engine.Step(Program.FrameTime);
            return true;
        }
    }
}
