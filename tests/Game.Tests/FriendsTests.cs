/*
 * Drives the friend list and invites end to end through GameTest. A second player on the same
 * machine is simulated by pointing PlayerPrefs at bob.json while the server folder stays shared.
 * Each Restart resets the scripts' static state, so anything that survives it came from prefs or
 * the server. Checks read Friendlist, games loaded from the server, window texts, Debug log lines
 * and the URLs the game opened.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FriendsTests : GameTest
    {
        /// <summary>The launch URL as the Android plugin keeps it in the prefs.</summary>
        private static void LaunchWith(string url)
        {
            PlayerPrefs.SetString("UrlStr", url);
            // Keeps the text after the first '?' as the query, so "knights:invite?abc" gives
            // "abc"; a URL without '?' makes the index throw.
            PlayerPrefs.SetString("UrlQuery", url.Split('?')[1]);
        }

        /// <summary>
        /// Flattens each friend to "name|id" in list order, so assertions check order as well as
        /// names; a friend added without a name shows as "%noname%".
        /// </summary>
        private static string[] Friends() { return Friendlist.GetFriendlist().Select(f => f.name + "|" + f.id).ToArray(); }

        /// <summary>From the title (its menu sliding in) to the friends window, there to be clicked.</summary>
        private static void OpenFriends()
        {
            Run(2f);
            Click("FriendsButton");
            Run(2f);
        }

        private static string ShareByMail()
        {
            OpenFriends();
            Click("InviteMailButton");
            // OpenedURLs keeps every URL opened during the run, so its last entry is the one the
            // mail button just opened.
            return Application.OpenedURLs.Last();
        }

        /// <summary>Alice (prefs.json) and then Bob (bob.json), who is the player at the title; Alice's code.</summary>
        private string AliceThenBob()
        {
            CreatePlayer("Alice");
            string alice = LocalPlayer.ID;
            UsePrefs("bob.json");
            // The new run is expected to use bob.json, while GAME_SERVER_DIR, set once in the
            // constructor, still holds Alice's account for Bob to reach.
            Restart();
            CreatePlayer("Bob");
            return alice;
        }

        private static void ToggleFriend(LobbyPlayer player)
        {
            // Wires a toggle button to a lobby button showing the given player, then clicks it;
            // the first test shows that one click adds a non-friend and a later click removes that
            // friend.
            LobbyButton lobby = Kit.Button<LobbyButton>("LobbyButton", null, -12f, -9f);
            lobby.enabled = false;
            lobby.nameTextMesh = Kit.Text("Name", lobby, 0f, 0f);
            lobby.SetPlayer(player, null);
            ToggleFriendStateButton toggle = Kit.Button<ToggleFriendStateButton>("ToggleFriendButton", null, -14f, -9f);
            toggle.transform.position += new Vector3(0f, 0f, -1f);
            toggle.lobbyButton = lobby;
            Click("ToggleFriendButton");
        }

        [Fact]
        public void FriendsAreKeptAcrossRunsAndToggledOnALobbyButton()
        {
            CreatePlayer("Alice");
            int added = 0;
            // Counts OnAddedNewFriend events: Bob twice, Carl without a name and Dora by toggle
            // give 3 only if the repeated Bob add raises nothing.
            Friendlist.OnAddedNewFriend += f => added++;
            Friendlist.AddFriend("simpleBOB2", "Bob");
            Friendlist.AddFriend("simpleBOB2", "Bob");
            Friendlist.AddFriend("simpleCARL");
            ToggleFriend(new LobbyPlayer("simpleDORA", "Dora", true));
            Assert.Equal(3, added);

            // Restart clears the list and its handler along with the other static state, so the
            // three friends below must come back from the prefs file.
            Restart();
            Run(6f);
            Assert.Equal(new[] { "Bob|simpleBOB2", "%noname%|simpleCARL", "Dora|simpleDORA" }, Friends());
            ToggleFriend(new LobbyPlayer("simpleDORA", "Dora", true));
            Assert.False(Friendlist.IsFriend("simpleDORA"));
            AssertNoExceptions();
        }

        [Fact]
        public void RemovingMovesTheLaterFriendsDownAndClearEmptiesTheList()
        {
            CreatePlayer("Alice");
            foreach (string id in new[] { "A", "B", "C", "D" }) Friendlist.AddFriend(id, "n" + id);
            Assert.True(Friendlist.RemoveFriend("B"));
            Assert.False(Friendlist.RemoveFriend("B"));
            // After B is removed the list is A, C, D, so index 2 is D, and removing that entry
            // leaves A and C.
            Friendlist.GetFriendlist()[2].Remove();

            Restart();
            Run(1f);
            Assert.Equal(new[] { "nA|A", "nC|C" }, Friends());
            // The stored count follows the removals: 4 added, minus B and D, gives 2.
            Assert.Equal(2, PlayerPrefs.GetInt("friendlist_numFriends"));

            // Clear must also empty the stored list, since after the restart only E, added
            // afterwards, comes back.
            Friendlist.Clear();
            Friendlist.AddFriend("E", "nE");
            Restart();
            Run(1f);
            Assert.Equal(new[] { "nE|E" }, Friends());
        }

        [Fact]
        public void TypedFriendCodeInvitesThatPlayer()
        {
            string alice = AliceThenBob();
            string bob = LocalPlayer.ID;
            OpenFriends();
            Assert.Equal("My Code: " + bob, Text("InviteCodeText"));

            Click("InsertFriendCodeButton");
            // The code is typed in lower case, yet the invite must still reach Alice.
            Type(alice.ToLowerInvariant());
            Run(2f);

            // Server accounts are named "simple" plus the player ID; exactly one friendly game
            // joins the two, with Player1Name still "<pending>".
            SaveableGame game = Assert.Single(GamesBetween("simple" + bob, "simple" + alice));
            Assert.True(game.Friends);
            Assert.Equal("<pending>", game.Player1Name);
            Assert.Equal(SceneID.OnlineMultiplayerScene, game.Scene);
            Assert.True(Shown("InvitedWindow"));
            Assert.Equal("Player\n" + alice + "\nhas been invited", Text("InvitedWindowText"));
            AssertNoExceptions();
        }

        [Fact]
        public void APlayerWhoTypedOurCodeIsAnnouncedAsFriendAtOurNextStart()
        {
            string alice = AliceThenBob();
            OpenFriends();
            Click("InsertFriendCodeButton");
            Type(alice);
            Run(2f);

            // Switching back to prefs.json and restarting makes Alice the local player again; the
            // longer run gives the notice naming Bob time to appear.
            UsePrefs("prefs.json");
            Restart();
            Run(10f);
            Assert.True(Shown("FriendAddedWindow"));
            Assert.Equal("Bob\nis now your friend", Text("FriendAddedWindowText"));
        }

        [Fact]
        public void SecondInviteToTheSamePlayerIsRefusedAndOtherLengthsOnlyLog()
        {
            string alice = AliceThenBob();
            OpenFriends();
            // Two identical invites: the first creates the game, and the second must log both
            // refusals and leave a single game.
            for (int i = 0; i < 2; i++)
            {
                Click("InsertFriendCodeButton");
                Type(alice);
                Run(2f);
                Click("InvitedWindowOkButton");
                Run(2f);
            }
            Assert.True(Logged("Could not create invite, a game allready exists"));
            Assert.True(Logged("Error, could not create invite"));
            Assert.Single(GamesBetween("simple" + LocalPlayer.ID, "simple" + alice));

            Click("InsertFriendCodeButton");
            Type("ABC");
            Run(1f);
            Assert.True(Logged("Invalid length of friend code \"ABC\""));
        }

        [Fact]
        public void InviteIsMailedWithTheEncryptedLinkAndMissingAppsAreGreyed()
        {
            // The variable is process-wide, so the finally block clears it for later tests; with
            // only WhatsApp listed, the SMS, Messenger and Skype buttons are ghosted.
            Environment.SetEnvironmentVariable("GAME_INSTALLED_APPS", "com.whatsapp");
            try
            {
                CreatePlayer("Alice");
                string url = ShareByMail();
                // Group 1 captures the link's query, a run of letters, digits, '_' and '-'; the
                // body also carries Alice's current gems and points.
                System.Text.RegularExpressions.Match m = Regex.Match(url, "^mailto:\\?subject=[^&]+&body=Alice invites you to a match: "
                    + "http://invite\\.example/customurl\\.html\\?([A-Za-z0-9_-]+)\nAlice has " + LocalPlayer.Coins + " gems and "
                    + LocalPlayer.TotalScore + " points\\.");
                Assert.True(m.Success, url);
                // The decrypted query has the same "id=...;name=..." form that the malformed cases
                // of OwnForeignOrIncompleteInviteQueriesAddNobody vary.
                Assert.Equal("id=simple" + LocalPlayer.ID + ";name=Alice", AESEncryptor.Decrypt(m.Groups[1].Value));

                foreach (string name in new[] { "InviteSMSButton", "InviteMessengerButton", "InviteSkypeButton" })
                {
                    Assert.False(Get<InviteFriendsButton>(name).Clickable);
                    Assert.Equal("InviteIconGhosted", Get<InviteFriendsButton>(name).iconRenderer.material.name);
                    Click(name);
                }
                Assert.True(Get<InviteFriendsButton>("InviteWhatsAppButton").Clickable);
                Click("InviteWhatsAppButton");
                // Mail plus WhatsApp make 2, so the three clicks on ghosted buttons added no URL.
                Assert.Equal(2, Application.OpenedURLs.Count);
                Assert.StartsWith("whatsapp://send?text=Alice invites you", Application.OpenedURLs[1]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_INSTALLED_APPS", null);
            }
        }

        [Fact]
        public void LaunchWithAnInviteMakesTheInviterAFriendWithAFriendlyGame()
        {
            CreatePlayer("Alice");
            string alice = LocalPlayer.ID;
            // Takes the text after the first ": " up to the newline, which is the invite link
            // without the gems line.
            string link = ShareByMail().Split(": ")[1].Split('\n')[0];

            UsePrefs("bob.json");
            Restart();
            // The link is stored after the restart but before Bob is created; his game with Alice
            // then carries her name rather than "<pending>".
            LaunchWith(link);
            CreatePlayer("Bob");
            string bob = LocalPlayer.ID;

            Assert.Equal(new[] { "Alice|simple" + alice }, Friends());
            SaveableGame game = Assert.Single(GamesBetween("simple" + bob, "simple" + alice));
            Assert.True(game.Friends);
            Assert.Equal("Alice", game.Player1Name);
            Assert.True(Get<TextWindow>("FriendAddedWindow").IsVisible());
            Assert.Equal("Alice\nis now your friend", Text("FriendAddedWindowText"));

            // Alice's next start finds the friendly game and adds Bob.
            UsePrefs("prefs.json");
            Restart();
            Run(6f);
            Assert.Equal(new[] { "Bob|simple" + bob }, Friends());
            AssertNoExceptions();
        }

        [Fact]
        public void AnInviteDeliveredWhileAwayIsReadWhenTheFocusReturns()
        {
            CreatePlayer("Alice");
            string alice = LocalPlayer.ID;
            string link = ShareByMail().Split(": ")[1].Split('\n')[0];
            UsePrefs("bob.json");
            Restart();
            CreatePlayer("Bob");
            // Here the link arrives while focus is off and no Restart follows; the friend must be
            // in the list once focus returns and frames run.
            Commands.Run("focus off");
            LaunchWith(link);
            Commands.Run("focus on");
            Run(2f);
            Assert.Equal(new[] { "Alice|simple" + alice }, Friends());
            AssertNoExceptions();
        }

        [Fact]
        public void OwnForeignOrIncompleteInviteQueriesAddNobody()
        {
            CreatePlayer("Alice");
            // Each case pairs a launch query with the log line it must produce, or null where none
            // is checked: the player's own invite, text that does not decrypt, and queries lacking
            // the ID, the name or their values.
            var cases = new (string query, string log)[] {
                (AESEncryptor.Encrypt("id=simple" + LocalPlayer.ID + ";name=Alice"), null),
                ("not-an-invite", null),
                (AESEncryptor.Encrypt("name=Bob"), "ID parameter in URL is not available"),
                (AESEncryptor.Encrypt("id=simpleBOB2"), "Name parameter in URL is not available"),
                (AESEncryptor.Encrypt("id=simpleBOB2;name="), "Name parameter in URL is not available"),
                (AESEncryptor.Encrypt("id=;name=Bob"), "ID parameter in URL is not available"),
            };
            foreach (var c in cases)
            {
                // Every case is a fresh start with the link in prefs; the start must log the raw
                // query, and the list must stay empty.
                LaunchWith("http://invite.example/customurl.html?" + c.query);
                Restart();
                Run(6f);
                Assert.True(Logged("Started with query \"" + c.query + "\""));
                Assert.Empty(Friends());
                if (c.log != null) Assert.True(Logged(c.log), c.log);
                AssertNoExceptions();
            }
        }

        [Fact]
        public void UrlTestScreenShowsTheLaunchUrlAndLogsTheChecks()
        {
            Environment.SetEnvironmentVariable("GAME_INSTALLED_APPS", "net.whatsapp.WhatsApp");
            try
            {
                LaunchWith("knights:invite?abc");
                // Given a scene name, Restart loads that scene instead of the init scene.
                Restart("urltest");
                Run(0.5f);
                Assert.Contains("knights:invite?abc", GUI.Shown);
                // After the two taps, the log must show SMS as unavailable and WhatsApp as
                // installed, the latter following the id set in GAME_INSTALLED_APPS.
                Commands.Tap(new Vector3(100f, Screen.height - 55f, 0f));
                Commands.Tap(new Vector3(100f, Screen.height - 105f, 0f));
                Assert.True(Logged("Sms available: False"));
                Assert.True(Logged("Whatsapp installed: True"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_INSTALLED_APPS", null);
            }
        }
    }
}
