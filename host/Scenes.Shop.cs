// The title scene's shop: the six knights (the shop menu that OpenShopButton opens), the items they are equipped
// with for gems (a row of arrows per category), the purchase question, and the gem store (opened only when the
// billing service is ready; a button per pack of the billing service, GemPack1Button..GemPack3Button). The
// knights, items and purchase windows start inactive, as their scripts fill them when first shown.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static readonly ItemLabels[][] ShopItems =
        {
            new[] { ItemLabels.shield0, ItemLabels.shield1, ItemLabels.shield2, ItemLabels.shield3 },
            new[] { ItemLabels.weapon0, ItemLabels.weapon1, ItemLabels.weapon2, ItemLabels.weapon3, ItemLabels.weapon4, ItemLabels.weapon5,
                ItemLabels.weapon6, ItemLabels.heal, ItemLabels.bigheal, ItemLabels.stunBomb, ItemLabels.bomb },
            new[] { ItemLabels.boots0, ItemLabels.boots1, ItemLabels.boots2 }
        };

        static partial void TitleShop(TitleScreenWindow title, Window mainMenu)
        {
            Window[] menu = title.titleWindows;
            Kit.Add<ItemStore>("ItemStore").GotCoinsEffect = Kit.Effect("GotGemsEffect");

            Window gemShop = Kit.Notice("GemShopWindow", "Gem packs are bought in the store");
            Kit.Button<RedeemCoinsAndGoBackButton>("RedeemGemsButton", gemShop, 0f, -8f);
            for (int i = 0; i < Unibiller.AllPurchasableItems.Length; i++)
            {
                Kit.Button<BuyCoinsButton>("GemPack" + (i + 1) + "Button", gemShop, -6f + 6f * i, -4f).itemIndex = i;
            }
            Window[] gemShopWindows = { gemShop };
            PaymentAvailableCheckButton gemStore = Kit.Button<PaymentAvailableCheckButton>("GemStoreButton", mainMenu, -13f, -3f);
            gemStore.windows = gemShopWindows;
            gemStore.warningWindows = new Window[] { Kit.Notice("StoreNotReadyWindow", "The store is not available", "BackButton", menu) };
            Kit.Button<OpenShopButton>("ShopButton", mainMenu, -13f, -4.5f).sceneID = SceneID.TitleScene;

            SoldierDisplay knights = Inactive<SoldierDisplay>("KnightsWindow");
            ItemDisplay items = Inactive<ItemDisplay>("ItemsWindow");
            PurchaseDisplay purchase = Inactive<PurchaseDisplay>("PurchaseWindow");
            Window[] knightWindows = { knights }, itemWindows = { items };
            title.rescuedKnightWindows = knightWindows;

            knights.soldierSlots = Kit.Add<SoldierSlots>("KnightSlots", knights.transform);
            knights.soldierSlots.highestSlotIndex = 5;
            // A screen's width apart: only the knight of the chosen (centred) slot is on screen to be tapped.
            knights.soldierSlots.slotSize = 40f;
            knights.soldierSlots.soldiersInSlots = new Soldier[6];
            for (int i = 0; i < 6; i++)
            {
                Soldier knight = ((GameObject)Object.Instantiate(Prefabs.Soldier())).GetComponent<Soldier>();
                knight.name = "Knight" + i;
                knight.transform.SetParent(knights.soldierSlots.transform, false);
                knight.transform.localPosition = new Vector3(40f * i, 2f, 0f);
                knights.soldierSlots.soldiersInSlots[i] = knight;
                // The shop's knight is its own button: it opens the knight's items.
                Object.DestroyImmediate(knight.GetComponent<Button>());
                knight.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1.5f, 1f);
                SwitchScreenButton equip = knight.gameObject.AddComponent<SwitchScreenButton>();
                equip.cam = Kit.Gui;
                equip.windows = itemWindows;
                Kit.Button<ResetSoldierButton>("ResetKnight" + i, knights.soldierSlots, 40f * i, -2f).soldier = knight;
                UnlockSoldierButton unlock = Kit.Button<UnlockSoldierButton>("UnlockKnight" + i, knights.soldierSlots, 40f * i, -2f);
                unlock.soldier = knight;
                unlock.windows = menu;
            }
            ChangeSoldierButton back = Kit.Button<ChangeSoldierButton>("PrevKnightButton", knights, -12f, -5f);
            ChangeSoldierButton next = Kit.Button<ChangeSoldierButton>("NextKnightButton", knights, 12f, -5f);
            back.direction = BrowseDirection.backward;
            back.soldierDisplay = next.soldierDisplay = knights;
            back.otherButton = next;
            next.otherButton = back;
            // A swipe across the screen pages too: to the left for the next knight, to the right for the one before. A swipe
            // compares a release with the last press it saw, so the buttons that lead back to the knights stay within a
            // swipe's length of the centred knight that was tapped.
            next.gameObject.AddComponent<Swipe>().usedDirection = SwipeDirection.right;
            back.gameObject.AddComponent<Swipe>().usedDirection = SwipeDirection.left;
            Kit.Switch("KnightsBackButton", knights, 0f, -8f, menu);

            items.effekt = Kit.Text("ItemEffectText", items, -6f, 6f);
            items.mass = Kit.Text("ItemWeightText", items, 0f, 6f);
            items.costs = Kit.Text("ItemCostText", items, 6f, 6f);
            ItemSlots[] slots = new ItemSlots[3];
            GameObject[] icons = new GameObject[3];
            // The three category icons side by side in one texture, each cut out by its icon.
            Texture2D atlas = new Texture2D(48, 16);
            for (int i = 0; i < 48 * 16; i++) atlas.SetPixel(i % 48, i / 48, new Color(i % 48 / 16 / 2f, 0f, 1f));
            for (int c = 0; c < 3; c++)
            {
                ItemCategory category = (ItemCategory)c;
                slots[c] = Kit.Add<ItemSlots>(category + "Slots", items.transform);
                slots[c].highestSlotIndex = ShopItems[c].Length - 1;
                slots[c].slotSize = 6f;
                slots[c].itemsInSlots = new Item[ShopItems[c].Length];
                for (int i = 0; i < ShopItems[c].Length; i++)
                {
                    Item item = Item.LoadPrefab(category, ShopItems[c][i]).GetComponent<Item>();
                    item.transform.SetParent(slots[c].transform, false);
                    item.transform.localPosition = new Vector3(6f * i, 3f, 0f);
                    slots[c].itemsInSlots[i] = item;
                }
                icons[c] = Kit.Obj(category + "Icon", items.transform, -12f, 6f);
                icons[c].AddComponent<MeshRenderer>();
                TextureAtlassUser cut = icons[c].AddComponent<TextureAtlassUser>();
                cut.textureAtlas = atlas;
                cut.x = 16 * c;
                cut.width = 16;
                ChangeItemButton prev = Kit.Button<ChangeItemButton>("Prev" + category + "Button", items, -12f, -1f - 2f * c);
                ChangeItemButton forward = Kit.Button<ChangeItemButton>("Next" + category + "Button", items, 12f, -1f - 2f * c);
                prev.direction = BrowseDirection.backward;
                prev.itemCategory = forward.itemCategory = category;
                prev.itemDisplay = forward.itemDisplay = items;
                prev.otherButton = forward;
                forward.otherButton = prev;
            }
            items.shieldSlots = slots[0];
            items.weaponSlots = slots[1];
            items.bootsSlots = slots[2];
            items.shieldIcon = icons[0];
            items.weaponIcon = icons[1];
            items.bootsIcon = icons[2];
            InitializeBuyButton buy = Kit.Button<InitializeBuyButton>("BuyItemButton", items, -4f, -8f);
            buy.purchaseWindows = new Window[] { purchase };
            buy.soldierWindows = knightWindows;
            buy.gemShopWindows = gemShopWindows;
            buy.itemDisplay = items;
            buy.purchaseDisplay = purchase;
            SwitchScreenButton itemsBack = Kit.Switch("ItemsBackButton", items, 4f, -8f, knightWindows);
            items.windowButtons = new Button[] { buy, itemsBack };

            purchase.questionText = Kit.Text("PurchaseQuestionText", purchase, 0f, 2f);
            purchase.icon = Kit.Obj("PurchaseIcon", purchase.transform, 0f, 5f).transform;
            BuyButton confirm = Kit.Button<BuyButton>("ConfirmBuyButton", purchase, -4f, -8f);
            confirm.AfterPurchaseWindow = knightWindows;
            confirm.BuyCoinsWindow = gemShopWindows;
            confirm.buyEffect = Kit.Effect("BuyEffect").gameObject;
            Kit.Switch("CancelBuyButton", purchase, 4f, -8f, itemWindows);
        }

        /// <summary>A window that wakes (and shows) when first switched to, not when the scene is built.</summary>
        private static T Inactive<T>(string name) where T : Window
        {
            GameObject go = Kit.Obj(name, null, Kit.Gui.transform.position.x, 0f);
            go.AddComponent<MeshRenderer>();
            go.SetActive(false);
            return go.AddComponent<T>();
        }
    }
}
