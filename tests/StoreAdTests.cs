/*
 * Exercises the in-app purchase screen and the ad flow: products are listed from effect group 60,
 * and a purchase goes through UnityPurchasing.StoreFactory. With the default factory the purchase
 * is refused and nothing reaches the bag. The tests swap the factory for PayingStore to see a paid
 * purchase granted and saved. The last test follows the ad banner across menus, a rewarded video
 * that pays only once it has finished, and the pause and resume log lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static TestGame;

public class StoreAdTests
{
    const string C = TestGame.Common, M = TestGame.Main, Grid = "UI Root/UI_IAP/Scroll View/Grid";

    // A store that takes the payment: the only paying store, set by the tests alone.
    class PayingStore : IStoreController
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        public PayingStore(ProductCollection products, IStoreListener listener)
        {
            // Every product gets the price string $0.99, which the price label then shows.
            foreach (Product p in products.all) p.metadata.localizedPriceString = "$0.99";
            this.products = products;
            this.listener = listener;
        }

        /// <summary>
        /// Completes the purchase at once by calling the listener's ProcessPurchase with the
        /// product matched by id.
        /// </summary>
        public void InitiatePurchase(string id) { listener.ProcessPurchase(new PurchaseEventArgs() { purchasedProduct = products.WithID(id) }); }
    }

    static Player OpenIap()
    {
        Player p = TestGame.Town();
        p.Do("click \"" + M + "\" ClickIap \"" + M + "/Status/Iap\"");
        return p;
    }

    /// <summary>
    /// Returns cell i of the IAP grid; cell i shows the name of product i of the effect group.
    /// </summary>
    static Transform Cell(int i) { return GameObject.Find(Grid).transform.GetChild(i); }

    // Taps product cell i: the finger on the cell, the screen's panel handler, then the finger up.
    static void Tap(Player p, int i) { TapAt(p, Cell(i).position, "UI Root/UI_IAP"); }

    [Fact]
    public void IapListsProductsAndTheStoreRefusesThePurchase()
    {
        Player p = OpenIap();
        List<EffectData> products = DataTableManager.GetEffectGroup(60);
        // There is one cell per product, each named by the string its ParmH points to.
        Assert.Equal(products.Count, GameObject.Find(Grid).transform.childCount);
        for (int i = 0; i < products.Count; i++)
            Assert.Equal(S((ushort)products[i].ParmH), Cell(i).Find("_name").GetComponent<UILabel>().text);
        Assert.False(TestGame.Active(C + "/Menus"));
        int items = GameMain.Inst.ItemPack.Count;

        Tap(p, 1);
        Assert.Contains(S((ushort)products[1].ParmH), Confirm());
        Yes(p);
        // The default store refuses: S(2183) is shown, LoadingFlower is hidden and the bag count
        // is unchanged.
        Assert.Equal(S(2183), Hint());
        Assert.False(TestGame.Active(C + "/LoadingFlower"));
        Assert.Equal(items, GameMain.Inst.ItemPack.Count);
        Assert.False(ItemManager.CheckHasItem(products[1].ParmA));
    }

    [Fact]
    public void PaidPurchaseIsGrantedAndSavedAndAnOwnedOneTimeProductIsRefused()
    {
        // The factory is static, so it is restored in finally; since tests do not run in parallel,
        // no other test sees PayingStore meanwhile.
        Func<ProductCollection, IStoreListener, IStoreController> unpaid = UnityPurchasing.StoreFactory;
        UnityPurchasing.StoreFactory = (products, listener) => new PayingStore(products, listener);
        try
        {
            Player p = OpenIap();
            EffectData oneTime = DataTableManager.GetEffectGroup(60)[0];
            // This product has ParmE 1, and the second tap below on it is refused.
            Assert.Equal(1u, oneTime.ParmE);
            Assert.Equal("$0.99", Cell(0).Find("_Price").GetComponent<UILabel>().text);

            Tap(p, 0);
            Yes(p);
            Assert.True(ItemManager.CheckHasItem(oneTime.ParmA));
            // The granted item is in the reloaded save as well as in memory.
            Assert.Contains(SaveLoadData.LoadDataJ().ItemPack, i => i.id == oneTime.ParmA);
            Assert.True(TestGame.Active(C + "/GetItemHint"));

            // Buying the owned product again shows S(2066) without opening the confirm window.
            Tap(p, 0);
            Assert.False(TestGame.Active(C + "/ConfirmWindow"));
            Assert.Equal(S(2066), Hint());
        }
        finally { UnityPurchasing.StoreFactory = unpaid; }
    }

    [Fact]
    public void BannerFollowsTheMenuAndAVideoRewardsOnlyAfterACompletedView()
    {
        Player p = TestGame.Town();
        Assert.True(TestGame.Active(C + "/CommonUI/AdBanner"));
        // Going to the stage panel hides the banner, and closing the panel shows it again.
        p.Do("click \"" + M + "\" ClickGo \"" + M + "/Status/Go\"");
        Assert.False(TestGame.Active(C + "/CommonUI/AdBanner"));

        string rewarded = S(2110);
        // Refreshing the stages asks for confirmation and plays a video ad; at 0.5 s it has not
        // finished, so there is no reward, the count is unchanged and the sound manager is off.
        p.Do("click \"" + M + "/StagePanel\" RefreshAllStages");
        Yes(p);
        p.Step(0.5f);
        Assert.Equal(0, GameMain.saveData.AD_Vungle);
        Assert.NotEqual(rewarded, FloatHint());
        Assert.False(SoundManager.Inst.gameObject.activeSelf);
        // After 1.5 s in all, the reward is counted once, S(2110) floats and sound is back, but no
        // new ad is ready until CheckRewardIsReady runs.
        p.Step(1f);
        Assert.Equal(1, GameMain.saveData.AD_Vungle);
        Assert.Equal(rewarded, FloatHint());
        Assert.True(SoundManager.Inst.gameObject.activeSelf);
        Assert.False(ADManager.Inst.IsAdReady);
        ADManager.Inst.CheckRewardIsReady();
        Assert.True(ADManager.Inst.IsAdReady);

        p.Do("click \"" + M + "\" CloseStagePanel \"" + M + "/StagePanel/Close\"");
        Assert.True(TestGame.Active(C + "/CommonUI/AdBanner"));

        // Only log lines starting with "Log: " are compared, so other engine output in between
        // does not matter.
        var logs = new List<string>();
        Action<string, string, LogType> onLog = (m, s, t) => logs.Add(m);
        EngineHost.Logged += onLog;
        p.Do("pause");
        p.Do("resume");
        EngineHost.Logged -= onLog;
        Assert.Equal(new[] { "Log: paused", "Log: resumed" }, logs.Where(m => m.StartsWith("Log: ")));
    }
}
