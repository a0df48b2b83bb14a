// The title scene's shop: the gem store (opened only when the billing service is ready), the knights with their
// items bought with gems, and the button that opens the title scene on the shop menu from anywhere.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void TitleShop(TitleScreenWindow title, Window mainMenu)
        {
            Window[] menu = { title, mainMenu };
            Kit.Add<ItemStore>("ItemStore").GotCoinsEffect = Kit.Effect("GotGemsEffect");

            Window gemShop = Kit.Window<Window>("GemShopWindow");
            Kit.Text("GemShopText", gemShop, 0f, 2f, "Gem packs are bought in the store");
            Kit.Button<RedeemCoinsAndGoBackButton>("RedeemGemsButton", gemShop, 0f, -8f);
            Window[] gemShopWindows = { gemShop };
            Window[] notReady = { SocialNotice("StoreNotReadyWindow", "The store is not available", menu) };

            PaymentAvailableCheckButton gemStore = Kit.Button<PaymentAvailableCheckButton>("GemStoreButton", mainMenu, -13f, 3f);
            gemStore.windows = gemShopWindows;
            gemStore.warningWindows = notReady;
            OpenShopButton shop = Kit.Button<OpenShopButton>("ShopButton", mainMenu, -13f, 1.5f);
            shop.sceneID = SceneID.TitleScene;
        }
    }
}
