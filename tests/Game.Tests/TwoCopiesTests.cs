// Two copies of the game, as two players run them: two host processes (the built host, fed commands on standard
// input) with their own prefs files and one server folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    public class TwoCopiesTests : GameTest
    {
        /// <summary>A new player's host process, on its way into the lobby; what it prints is kept.</summary>
        private class Copy : IDisposable
        {
            private readonly Process process;
            private readonly List<string> lines = new List<string>();

            public Copy(string dir, string name)
            {
                ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir };
                start.ArgumentList.Add(typeof(Host.Program).Assembly.Location);
                start.Environment["GAME_PREFS_FILE"] = Path.Combine(dir, name + ".json");
                start.Environment["GAME_SERVER_DIR"] = Path.Combine(dir, "server");
                process = Process.Start(start);
                process.OutputDataReceived += (sender, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
                process.BeginOutputReadLine();
                Send("wait 1", "click TextFieldToggle", "type " + name, "wait 0.5", "click SaveNameButton", "wait 10", "click OnlineFriendlyButton", "wait 2", "click ShowLobbyButton", "wait 2");
            }

            public void Send(params string[] commands)
            {
                foreach (string command in commands) process.StandardInput.WriteLine(command);
                process.StandardInput.Flush();
            }

            /// <summary>Whether it prints a line that starts with that text within a minute.</summary>
            public bool Prints(string text)
            {
                for (DateTime giveUp = DateTime.UtcNow.AddMinutes(1); DateTime.UtcNow < giveUp; Thread.Sleep(100))
                {
                    lock (lines) if (lines.Exists(l => l.StartsWith(text))) return true;
                }
                return false;
            }

            public void Dispose()
            {
                Send("quit");
                if (!process.WaitForExit(10000)) process.Kill();
                process.Dispose();
            }
        }

        [Fact]
        public void TwoHostProcessesOnOneServerFolderMeetInTheLobbyAndChat()
        {
            using (Copy alice = new Copy(Dir, "Alice"))
            using (Copy bob = new Copy(Dir, "Bob"))
            {
                Assert.True(alice.Prints("Lobby connected") && bob.Prints("Lobby connected"));
                alice.Send("wait 2", "click LobbyChatButton", "type Hello Bob");
                Assert.True(bob.Prints("Lobby chat: Alice: Hello Bob"));
                // Bob's lobby lists Alice: his first entry challenges her, and she hears it.
                bob.Send("wait 1", "click LobbyPlayerButton0");
                Assert.True(bob.Prints("Lobby: challenging Alice") && alice.Prints("Lobby: challenged by Bob"));
            }
        }
    }
}
