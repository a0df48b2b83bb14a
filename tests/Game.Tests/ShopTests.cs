using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : GameTest
    {
        private static int Effects(string name) { return Object.FindObjectsOfType<GameObject>().Count(g => g.name == name + "(Clone)"); }

        [Fact]
        public void GemStoreOpensWhenReadyAndAnUnpaidPurchaseAddsNoGems()
        {
            CreatePlayer("Alice");
            Open("GemStoreButton");
            Assert.True(Shown("GemShopWindow"));

            ItemStore.StartOnlineShop(1);
            Run(1f);
            Assert.True(Logged("Unibiller.initiatePurchase(coinpack2): not paid"));
            Open("RedeemGemsButton");

            Assert.Equal(0, LocalPlayer.Coins);
            Assert.Equal(0, LocalPlayer.GetUnibillPayments(1));
            Assert.Equal(0, Effects("GotGemsEffect"));
            Assert.True(Shown("MainMenuWindow"));
            Assert.False(Shown("GemShopWindow"));
            AssertNoExceptions();
        }

        [Fact]
        public void CompletedPurchasesPayTheirGemsOnceAndUnlockTheGame()
        {
            CreatePlayer("Alice");
            ItemStore.UnlockGame();
            Assert.False(LocalPlayer.HasUnlockedFullGame);

            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);
            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);
            Open("GemStoreButton");
            Click("RedeemGemsButton");
            Assert.Equal(1, Effects("GotGemsEffect"));
            Run(3f);
            Assert.Equal(200, LocalPlayer.Coins);
            Assert.Equal(2, LocalPlayer.GetUnibillPayments(0));
            ItemStore.UnlockGame();
            Assert.True(LocalPlayer.HasUnlockedFullGame);

            Open("GemStoreButton");
            Open("RedeemGemsButton");
            Assert.Equal(200, LocalPlayer.Coins);
            AssertNoExceptions();
        }

        [Fact]
        public void StoreNotReadyShowsTheNoticeAndRedeemsNothing()
        {
            CreatePlayer("Alice");
            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);
            // The store reports a failure, as a store that cannot be reached does.
            ((System.Delegate)typeof(Unibiller).GetField("onBillerReady", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .GetValue(null)).DynamicInvoke(UnibillState.CRITICAL_ERROR);
            Assert.False(ItemStore.IsReady());

            Open("GemStoreButton");
            Assert.True(Shown("StoreNotReadyWindow"));
            Assert.False(Shown("GemShopWindow"));
            Open("StoreNotReadyWindowBackButton");
            Assert.True(Shown("MainMenuWindow"));
            Assert.Equal(0, LocalPlayer.Coins);
        }

        [Fact]
        public void UnibillTestLogsTheUnpaidAnswer()
        {
            CreatePlayer("Alice");
            Host.Kit.Add<UnibillTest>("UnibillTest");
            Run(0.5f);
            Assert.True(Logged("onBillerReady(state=SUCCESS"));
            Assert.True(Logged("Unibiller.initiatePurchase(coinpack1): not paid"));
            Assert.False(Logged("method 1"));
            Assert.Equal(0, LocalPlayer.Coins);
        }

        [Fact]
        public void OpenShopLeavesTheConnectionAndOpensTheShopMenu()
        {
            CreatePlayer("Alice");
            Connection connection = null;
            PlayerIOManager.client.Multiplayer.CreateJoinRoom("shoptest", "Tournament", true, null, null, c => connection = c, e => Assert.Fail(e.Message));
            Run(0.5f);
            PlayerIOManager.RegisterNewConnection(connection);
            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);

            Click("ShopButton");
            Run(6f);
            Assert.False(connection.Connected);
            Assert.Equal((int)SceneID.TitleScene, Application.loadedLevel);
            Assert.Equal(showOnMenu.title, TitleScreenWindow.showOnMenu);

            Open("GemStoreButton");
            Click("RedeemGemsButton");
            Assert.Equal(100, LocalPlayer.Coins);
            Assert.Equal(1, Effects("GotGemsEffect"));
            AssertNoExceptions();
        }
    }
}
