/*
 * Checks how the game starts. A new player is named through the init scene's text field and save
 * button, and the profile and server registrations follow. Later starts are checked with an intact
 * prefs file, with one where every checked value is altered, and with one where a single value is
 * altered. CreatePlayer and Restart from the shared base carry the state between steps. Restart
 * keeps the prefs file, so a second start reads what the first one wrote.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void NewPlayerIsNamedRegisteredAndReachesTheTitle()
        {
            CreatePlayer("Alice");

            Assert.True(LocalPlayer.ExistsPlayerData);
            Assert.Equal("Alice", LocalPlayer.Name);
            // A new player starts with only knight 0 alive, named after the player; slots 1 to 5
            // are dead.
            Assert.Equal("Alice", Soldier.GetName(0));
            Assert.False(Soldier.GetDead(0));
            for (int i = 1; i < 6; i++) Assert.True(Soldier.GetDead(i));
            Assert.False(LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene1));
            Assert.True(LocalPlayer.IsLevelUnlocked(SceneID.LocalMultiplayerScene1));
            // The ID is four uppercase letters or digits, and the PlayerIO connect id is "simple"
            // followed by that ID.
            Assert.Matches(new Regex("^[A-Z0-9]{4}$"), LocalPlayer.ID);
            Assert.True(LocalPlayer.PlayerIORegistered);
            Assert.Equal("simple" + LocalPlayer.ID, PlayerIOManager.client.ConnectUserId);
            Assert.Equal((int)SceneID.TitleScene, Application.loadedLevel);
            Assert.NotNull(Object.FindObjectOfType<TitleScreenWindow>());
            AssertNoExceptions();
        }

        [Fact]
        public void ShortNameKeepsSaveUnclickableAndCreatesNothing()
        {
            // Gives the init scene time to come up before any input.
            Run(1f);
            Click("TextFieldToggle");
            // Two letters are too few: the save button stays unclickable, and a click creates no
            // data and leaves the init scene loaded.
            Type("Al");
            Run(0.5f);
            Assert.False(Get<SaveNameButton>("SaveNameButton").Clickable);
            Click("SaveNameButton");
            Run(3f);
            Assert.False(LocalPlayer.ExistsPlayerData);
            Assert.Equal((int)SceneID.InitScene, Application.loadedLevel);
        }

        [Fact]
        public void DeleteTextEmptiesTheNameFieldEmptyOrNot()
        {
            Run(1f);
            TextField field = Get<TextField>("TextField");
            // DeleteText on an already empty field must not throw; AssertNoExceptions at the end
            // covers this.
            field.DeleteText();
            Click("TextFieldToggle");
            Type("Alice");
            Run(0.5f);
            field.DeleteText();
            Run(0.5f);
            Assert.Equal("", field.GetValue());
            Assert.Equal("", Text("TextField"));
            Assert.False(Clickable("SaveNameButton"));
            AssertNoExceptions();
        }

        [Fact]
        public void TheNameFieldShowsItsCursorWhileTypingAndDropsDeletedText()
        {
            Run(1f);
            Click("TextFieldToggle");
            // While typing, the shown text carries a trailing "_" as the cursor, which the stored
            // value does not have.
            Assert.True(TouchScreenKeyboard.Edit("Alice"));
            Run(0.1f);
            Assert.Equal("Alice_", Text("TextField"));
            // Clearing through the keyboard and then typing nothing must leave both the value and
            // the shown text empty, with no cursor left over.
            TouchScreenKeyboard.Edit("");
            Run(0.1f);
            Type("");
            Run(0.5f);
            Assert.Equal("", Get<TextField>("TextField").GetValue());
            Assert.Equal("", Text("TextField"));
        }

        [Fact]
        public void ExistingPlayerGoesToTheTitleConnectedAndSignedIn()
        {
            CreatePlayer("Alice");
            string id = LocalPlayer.ID;

            Restart();
            Run(6f);

            Assert.Equal((int)SceneID.TitleScene, Application.loadedLevel);
            Assert.True(PlayerIOManager.IsReady());
            Assert.Equal("simple" + id, PlayerIOManager.client.ConnectUserId);
            Assert.True(LocalPlayer.LumosRegistered);
            Assert.True(LumosManager.IsReady());
            Assert.Equal(id, Social.localUser.id);
            // No name entry is built for an existing player.
            Assert.Null(Host.Commands.Find("SaveNameButton"));
            AssertNoExceptions();
        }

        [Fact]
        public void CorruptedPrefsAreDeletedAndTheInitSceneLoadsAgain()
        {
            CreatePlayer("Alice");
            // Every value that IsDataCorrupted checks is changed in the file, its check left as it was;
            // a number keeps its meaning ("1" -> "01").
            string[] keys = { "score", "matches", "boughtFullGame", "won_matches", "coins", "name", "welcomeGift", "existsplayerdata",
                "PlayerColorB", "PlayerColorG", "PlayerColorR", "password", "playerID", "unibillpayments" };
            string text = File.ReadAllText(PrefsFile);
            foreach (string key in keys)
            {
                // The type letter before the colon is kept and a 0 is put after the colon, so
                // "s:Alice" becomes "s:0Alice".
                text = Regex.Replace(text, "\"" + key + "\": \"(.):([^\"]*)\"", m => "\"" + key + "\": \"" + m.Groups[1].Value + ":0" + m.Groups[2].Value + "\"");
            }
            File.WriteAllText(PrefsFile, text);

            Restart();
            // Checked before running, because corruption is detected while the restart is still
            // starting up.
            Assert.True(Logged("Data has been corrupted"));
            Run(6f);

            Assert.False(LocalPlayer.ExistsPlayerData);
            Assert.False(PlayerPrefs.HasKey("name"));
            Assert.Equal((int)SceneID.InitScene, Application.loadedLevel);
            Assert.NotNull(Host.Commands.Find("SaveNameButton"));
        }

        [Fact]
        public void OneChangedValueAloneIsNotCorruption()
        {
            CreatePlayer("Alice");
            // Only the name is altered, so a single mismatch must not count as corruption.
            File.WriteAllText(PrefsFile, File.ReadAllText(PrefsFile).Replace("\"name\": \"s:Alice\"", "\"name\": \"s:Mallory\""));

            Restart();
            Run(6f);

            Assert.True(LocalPlayer.ExistsPlayerData);
            Assert.Equal((int)SceneID.TitleScene, Application.loadedLevel);
        }
    }
}
