/*
 * Drives the gem store, the item shop and knight handling through the game's windows and checks
 * coins, saved items and shop state. Purchases go through Unibiller: clicking a pack in the test
 * host only logs an unpaid attempt, while CompletePurchaseForTest records a paid one that the gem
 * store then redeems. OpenItems and Knight are shared steps for the item tests, and Effects counts
 * spawned effect objects to see how often gems were paid out.
 */
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Counts instantiated copies by their "(Clone)" name, so one payout shows as one effect.
        /// </summary>
        private static int Effects(string name) { return Object.FindObjectsOfType<GameObject>().Count(g => g.name == name + "(Clone)"); }

        [Fact]
        public void GemStoreOpensWhenReadyAndAPacksButtonBuysUnpaidAddingNoGems()
        {
            CreatePlayer("Alice");
            Open("GemStoreButton");
            Assert.True(Shown("GemShopWindow"));

            Click("GemPack2Button");
            Run(1f);
            // The host answers a pack purchase as not paid, so no coins or payment record follow.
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
            // Unlocking with no payments does nothing.
            ItemStore.UnlockGame();
            Assert.False(LocalPlayer.HasUnlockedFullGame);

            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);
            // Two completed purchases of the first item, redeemed together later.
            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);
            Open("GemStoreButton");
            Click("RedeemGemsButton");
            // Both purchases are paid in one redeem with a single effect.
            Assert.Equal(1, Effects("GotGemsEffect"));
            Run(3f);
            // 200 coins from two purchases of the first pack, 100 each, as the one-purchase test
            // confirms.
            Assert.Equal(200, LocalPlayer.Coins);
            Assert.Equal(2, LocalPlayer.GetUnibillPayments(0));
            ItemStore.UnlockGame();
            Assert.True(LocalPlayer.HasUnlockedFullGame);

            Open("GemStoreButton");
            Open("RedeemGemsButton");
            // A second redeem pays nothing, since both payments were already counted.
            Assert.Equal(200, LocalPlayer.Coins);
            AssertNoExceptions();
        }

        [Fact]
        public void UnibillTestLogsTheUnpaidAnswer()
        {
            CreatePlayer("Alice");
            Host.Kit.Add<UnibillTest>("UnibillTest");
            Run(0.5f);
            Assert.True(Logged("onBillerReady(state=SUCCESS"));
            Assert.True(Logged("Unibiller.initiatePurchase(coinpack1): not paid"));
            // The test component logs the unpaid purchase answer and no "method 1" line.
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
            // The room connection is registered as the game's live connection, so leaving for the
            // shop has one to close.
            PlayerIOManager.RegisterNewConnection(connection);
            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);

            Click("ShopButton");
            Run(6f);
            // The shop closes the connection and loads the title scene with the knights window
            // shown.
            Assert.False(connection.Connected);
            Assert.Equal((int)SceneID.TitleScene, Application.loadedLevel);
            Assert.Equal(showOnMenu.title, TitleScreenWindow.showOnMenu);
            Assert.True(Shown("KnightsWindow"));

            Open("KnightsBackButton");
            Open("GemStoreButton");
            Click("RedeemGemsButton");
            // The pending purchase is redeemed after the scene change: one pack, 100 coins.
            Assert.Equal(100, LocalPlayer.Coins);
            Assert.Equal(1, Effects("GotGemsEffect"));
            AssertNoExceptions();
        }



        /// <summary>
        /// Knights are found by object name, Knight0 to Knight5.
        /// </summary>
        private static Soldier Knight(int slot) { return Get<Soldier>("Knight" + slot); }

        /// <summary>A player with that many gems in the shop, the items of the first knight (start item shield0) open.</summary>
        private void OpenItems(int gems)
        {
            CreatePlayer("Alice");
            // Slot 0 is saved with shield0 before the shop loads, so the first knight has that
            // item.
            Soldier.SaveItem(0, ItemCategory.shield, ItemLabels.shield0);
            LocalPlayer.Coins = gems;
            Click("ShopButton");
            // Six seconds for the shop's scene to load and show the knights.
            Run(6f);
            Open("Knight0");
        }

        [Fact]
        public void BrowseKnightsAndItemsWithinTheSlots()
        {
            CreatePlayer("Alice");
            Click("ShopButton");
            Run(6f);
            Assert.True(Shown("KnightsWindow"));
            Assert.Same(Knight(0), ItemStore.chosenSoldier);
            Assert.Equal("Alice", Knight(0).Description);
            Assert.True(Knight(0).IsAlive());
            Assert.False(Knight(1).IsAlive());
            Open("Knight0");
            Assert.True(Shown("ItemsWindow"));
            // The weapon shown first, weapon0: weight 1, cost 20, effect 10%.
            Assert.Equal(new[] { "1", "20", "10%" }, new[] { Text("ItemWeightText"), Text("ItemCostText"), Text("ItemEffectText") });
            Click("NextweaponButton");
            Assert.Equal(new[] { "1.5", "40", "20" }, new[] { Text("ItemWeightText"), Text("ItemCostText"), Text("ItemEffectText") });
            Assert.Equal(ItemLabels.weapon1, ItemStore.chosenItemLabel);
            Assert.True(Clickable("PrevweaponButton"));
            Click("PrevweaponButton");
            Click("PrevweaponButton");
            Assert.Equal(ItemLabels.weapon0, ItemStore.chosenItemLabel);
            // At the first weapon the previous button stops being clickable.
            Assert.False(Clickable("PrevweaponButton"));
            for (int i = 0; i < 4; i++) Click("NextbootsButton");
            Assert.Equal(ItemLabels.boots2, ItemStore.chosenItemLabel);
            Assert.Equal("90", Text("ItemCostText"));
            // Four clicks reach boots2, costing 90, and no next boots item is left.
            Assert.False(Clickable("NextbootsButton"));
            Open("ItemsBackButton");
            Assert.False(Clickable("PrevKnightButton"));
            // Six clicks but only five moves exist; the choice stops at slot 5, and next is
            // disabled there.
            for (int i = 0; i < 6; i++) Click("NextKnightButton");
            Assert.Same(Knight(5), ItemStore.chosenSoldier);
            Assert.Equal(5, ItemStore.chosenSoldierSlot);
            Assert.False(Clickable("NextKnightButton"));
            Click("PrevKnightButton");
            Assert.Same(Knight(4), ItemStore.chosenSoldier);
            Assert.True(Clickable("NextKnightButton"));
            AssertNoExceptions();
        }

        [Fact]
        public void OnlyTheChosenKnightCanBeTapped()
        {
            CreatePlayer("Alice");
            Click("ShopButton");
            Run(6f);
            Click("NextKnightButton");
            Run(3f);
            Open("Knight0");
            // Knight 1 is chosen, so tapping knight 0 does not open its items.
            Assert.False(Shown("ItemsWindow"));
        }

        [Fact]
        public void BuyingAnItemEquipsTheKnightSavesItAndTakesTheGems()
        {
            int bought = 0;
            BuyButton.OnBoughtItem += (category, label) => bought++;
            OpenItems(100);
            // The shown item (shield0) is his own: buying it goes back to the knights and costs nothing.
            Open("BuyItemButton");
            Assert.True(Shown("KnightsWindow"));
            Assert.Equal(100, LocalPlayer.Coins);
            Open("Knight0");
            Click("NextweaponButton");
            Open("BuyItemButton");
            Assert.True(Shown("PurchaseWindow"));
            Assert.Equal("40?", Text("PurchaseQuestionText"));
            Open("ConfirmBuyButton");

            // 100 − 40 = 60; the weapon is worn, saved for slot 0, and the event fired once.
            Assert.Equal(60, LocalPlayer.Coins);
            Assert.True(Knight(0).HasItem(ItemCategory.weapon, ItemLabels.weapon1));
            Assert.Equal(ItemLabels.weapon1, Soldier.GetItem(0, ItemCategory.weapon));
            Assert.Equal(1, bought);
            Assert.True(Shown("KnightsWindow"));

            // The knight has it now: buying it again goes back to the knights and costs nothing.
            Open("Knight0");
            Open("BuyItemButton");
            Assert.True(Shown("KnightsWindow"));
            Assert.Equal(60, LocalPlayer.Coins);
            AssertNoExceptions();
        }

        [Fact]
        public void ExactPriceBuysAndOneGemShortOpensTheGemShop()
        {
            OpenItems(39);
            Click("NextweaponButton");
            Open("BuyItemButton");
            // 39 is one gem short of 40, so the gem shop opens instead of the purchase question.
            Assert.True(Shown("GemShopWindow"));
            Assert.False(Shown("PurchaseWindow"));
            Open("RedeemGemsButton");
            Assert.True(Shown("ItemsWindow"));

            LocalPlayer.Coins = 40;
            Open("BuyItemButton");
            Assert.True(Shown("PurchaseWindow"));
            Open("ConfirmBuyButton");
            // Exactly 40 buys it, leaving 0.
            Assert.Equal(0, LocalPlayer.Coins);
            Assert.Equal(ItemLabels.weapon1, Soldier.GetItem(0, ItemCategory.weapon));
        }

        [Fact]
        public void ConfirmingWithTooFewGemsOpensTheGemShopAndChangesNothing()
        {
            OpenItems(40);
            ItemLabels weapon = Soldier.GetItem(0, ItemCategory.weapon);
            Click("NextweaponButton");
            Open("BuyItemButton");
            // Coins drop after the purchase window opened; confirming checks the price again.
            LocalPlayer.Coins = 39;
            Open("ConfirmBuyButton");

            Assert.True(Shown("GemShopWindow"));
            Assert.Equal(39, LocalPlayer.Coins);
            // Neither the saved item nor the worn one changes.
            Assert.Equal(weapon, Soldier.GetItem(0, ItemCategory.weapon));
            Assert.True(ItemStore.chosenSoldier.HasItem(ItemCategory.weapon, weapon));
        }

        [Fact]
        public void DeadKnightsOfUnlockedSlotsResetAndLockedOnesCannotBeChosen()
        {
            CreatePlayer("Alice");
            // Unlocking that level opens knight slot 1; slot 2 stays locked.
            LocalPlayer.SetLevelUnlocked(SceneID.LocalSingleplayerScene2, true);
            Click("ShopButton");
            Run(6f);
            Assert.Null(Host.Commands.Find("ResetKnight0"));
            Assert.Null(Host.Commands.Find("UnlockKnight0"));
            Assert.Null(Host.Commands.Find("UnlockKnight1"));
            Assert.Null(Host.Commands.Find("ResetKnight2"));
            Assert.NotNull(Host.Commands.Find("UnlockKnight2"));
            Assert.True(Knight(1).GetComponent<Button>().enabled);
            // Slot 2's knight cannot be picked, only unlocked.
            Assert.False(Knight(2).GetComponent<Button>().enabled);

            Click("NextKnightButton");
            Run(3f);
            Click("ResetKnight1");
            Run(1f);
            Assert.Null(Host.Commands.Find("ResetKnight1"));
            Assert.True(Knight(1).IsAlive());
            Assert.False(Soldier.GetDead(1));
            Assert.NotEqual("", Soldier.GetName(1));
            // The reset knight lives again with a new name that is saved and shown.
            Assert.Equal(Knight(1).Description, Soldier.GetName(1));

            Click("NextKnightButton");
            Run(3f);
            Open("UnlockKnight2");
            // Unlocking slot 2 leads back to the main menu.
            Assert.True(Shown("MainMenuWindow"));
            AssertNoExceptions();
        }
    }
}
