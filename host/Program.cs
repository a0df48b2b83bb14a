// The start: a console program that does the engine's part. It registers the scene builders, loads the
// init scene (or the scene that its argument names: mayhem, urltest) and runs frames, printing every Debug line.
// Standard input stands in for the touch screen and the keyboard: click NAME, tap X Y, drag NAME DX DY, type TEXT,
// wait SECONDS, focus on|off, dpad left|right|up|down, button NAME, quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public const float FrameTime = 1f / 60f;

        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            SystemInfo.deviceModel = Environment.GetEnvironmentVariable("GAME_DEVICE_MODEL") ?? SystemInfo.deviceModel;
            Boot();
            LoadFirstScene(args.Length > 0 ? args[0] : null);
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            while (!lines.IsCompleted)
            {
                string line;
                if (lines.TryTake(out line, TimeSpan.FromMilliseconds(FrameTime * 1000f)))
                {
                    if (!Commands.Run(line)) break;
                }
                else
                {
                    Engine.Step(FrameTime);
                }
                if (Application.QuitRequested) break;
            }
            return 0;
        }

        /// <summary>A fresh engine with the game's scenes registered and the gamepads that GAME_JOYSTICKS names
        /// plugged in, as on a device: before any script reads them.</summary>
        public static void Boot()
        {
            Engine.Reset();
            string pads = Environment.GetEnvironmentVariable("GAME_JOYSTICKS");
            if (!string.IsNullOrEmpty(pads)) Input.SetJoystickNames(pads.Split(','));
            Scenes.RegisterAll();
        }

        /// <summary>The init scene loaded, as the engine starts; or the scene of that name (mayhem or urltest, which no
        /// SceneID names), as the engine opens one scene by itself.</summary>
        public static void LoadFirstScene(string scene = null)
        {
            Engine.LoadFirstLevel(scene == "mayhem" ? Scenes.MayhemLevel : scene == "urltest" ? Scenes.UrlTestLevel : (int)SceneID.InitScene);
        }
    }
}
