/*
 * Checks the shop popup, its store purchases and the rate-us prompts through GameRun scripts
 * started from Home. MarkOwned on the billing plugin's static Instance completes a purchase of a
 * product id. The buy and restore buttons are judged by their alert and store record lines, the
 * saved unlock prefs and the events collected by Listen.
 */
using System.Linq;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Reads the static Instance field by reflection on the engine's plugin type.
    /// </summary>
    static object Billing(GameRun run) { return run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null); }

    /// <summary>
    /// Reads canDrag on the GameManager instance; it is false while the shop is open and true after
    /// it closes.
    /// </summary>
    static bool CanDrag(GameRun run) { return (bool)GameRun.Get(run.Static("GameManager", "get_Instance"), "canDrag"); }

    static GameRun OpenShop(params (string, object)[] saved)
    {
        // Saved state is passed as given, with no story key added, and the shop opens from Home
        // after the first wait.
        return new GameRun().Saved(saved).Start("wait 8", "call HomeUI.OnClickShop", "wait 2");
    }

    [Fact]
    public void ShopOpensAndAnUnpaidPurchaseUnlocksNothing()
    {
        var run = new GameRun().Start("wait 8");
        var heard = run.Listen("EVENT_POPUP", "MAP_WINDOW_CLOSE", "EVENT_UNLOCK_CONTENT");
        run.Do("call HomeUI.OnClickShop", "wait 2");
        Assert.Equal(new[] { "EVENT_POPUP" }, heard);
        Assert.Contains("audio play: UI/button_shop_pop", run.Record);
        // Two seconds after opening, the all-level button is at scale 1.
        Assert.Equal("(1.0, 1.0, 1.0)", GameRun.Get(GameRun.Get(run.Find("btnAllLevel"), "transform"), "localScale").ToString());
        Assert.False(CanDrag(run));

        // Half a second after the full-version tap a BlockLayer exists. Once the store logs the
        // purchase as requested but not paid, the layer is gone, and no pref or event follows.
        run.Do("call IapPopUp.OnClickGetFullVersion", "wait 0.5");
        Assert.NotNull(run.Static("UnityEngine.GameObject", "Find", "BlockLayer(Clone)"));
        run.Do("wait 1.5");
        Assert.Contains("store: purchase of full_version requested, not paid", run.Record);
        run.Do("tree");
        Assert.DoesNotContain("BlockLayer(Clone)", run.After("tree"));
        Assert.Null(run.Pref("UnlockFullVersion"));
        Assert.Equal(new[] { "EVENT_POPUP" }, heard);

        // Closing raises MAP_WINDOW_CLOSE and gives dragging back.
        run.Do("call IapPopUp.OnClickClose", "wait 2", "tree");
        Assert.Equal(new[] { "EVENT_POPUP", "MAP_WINDOW_CLOSE" }, heard);
        Assert.DoesNotContain(run.After("tree"), l => l.Contains("IapPopUp"));
        Assert.True(CanDrag(run));
    }

    [Fact]
    public void BuyButtonsCheckOwnershipThenTheNetwork()
    {
        GameRun run = OpenShop();
        // With the network off, the buy and restore buttons each show the network alert once.
        run.Engine("Plugins.InternalSDK").GetField("networkAvailable").SetValue(null, false);
        run.Do("call IapPopUp.OnClickGetAllLevel", "call IapPopUp.OnClickRestore");
        Assert.Equal(2, run.Record.Count(l => l == "alert: Network is NOT available."));

        // Owning all_content makes its own button report it as bought. Owning full_version makes
        // even the no-ads button and restore report all items bought.
        GameRunExtensions.Call(Billing(run), "MarkOwned", "all_content");
        run.Do("call IapPopUp.OnClickGetAllContent");
        Assert.Contains("alert: You've already purchased this item.", run.After("call IapPopUp.OnClickGetAllContent"));

        GameRunExtensions.Call(Billing(run), "MarkOwned", "full_version");
        run.Do("call IapPopUp.OnClickGetNoAds", "call IapPopUp.OnClickRestore");
        Assert.Contains("alert: You've already purchased all items.", run.After("call IapPopUp.OnClickGetNoAds"));
        Assert.Contains("alert: You've already purchased all items.", run.After("call IapPopUp.OnClickRestore"));
    }

    [Fact]
    public void ConfirmedPurchasesUnlockForReal()
    {
        GameRun run = OpenShop();
        var heard = run.Listen("EVENT_UNLOCK_CONTENT", "EVENT_UNLOCK_LEVEL", "EVENT_UNLOCK_CARACTERS", "EVENT_UNLOCK_CANDYLV");
        // no_ads raises no event and only saves IsAdRemovedByIAP.
        GameRunExtensions.Call(Billing(run), "MarkOwned", "no_ads");
        Assert.Empty(heard);
        Assert.Equal("1", run.Pref("IsAdRemovedByIAP"));
        GameRunExtensions.Call(Billing(run), "MarkOwned", "all_level");
        Assert.Equal(new[] { "EVENT_UNLOCK_LEVEL", "EVENT_UNLOCK_CANDYLV" }, heard);
        GameRunExtensions.Call(Billing(run), "MarkOwned", "full_version");
        // After the two full_version calls the list holds six events in all, two of them from
        // all_level.
        GameRunExtensions.Call(Billing(run), "MarkOwned", "full_version");
        Assert.Equal(6, heard.Count);
        Assert.Equal("1", run.Pref("UnlockFullVersion"));
        // The unlock survives a restart: level 4 on the map reports unlocked.
        run.Start("wait 1");
        object unlocks = run.Static("UnlockManager", "get_instance");
        Assert.True((bool)GameRunExtensions.Call(unlocks, "GetMapSceneUnlockStatus", "lv4"));
    }

    [Fact]
    public void RestoreOfAnEmptyAccountUnlocksNothing()
    {
        GameRun run = OpenShop();
        // A restore on an account with nothing bought restores zero items and leaves level 2
        // locked.
        run.Do("call IapPopUp.OnClickRestore", "wait 1.5");
        Assert.Contains("store: restore requested, 0 restored", run.Record);
        Assert.Null(run.Pref("UnlockFullVersion"));
        Assert.False((bool)GameRunExtensions.Call(run.Static("UnlockManager", "get_instance"), "GetMapSceneUnlockStatus", "lv2"));
    }

    [Fact]
    public void RateUsAsksTheStoreAndItsCloseOffersTheSecondPrompt()
    {
        var run = new GameRun().Start("wait 8");
        var heard = run.Listen("EVENT_POPUP");
        // Rate us asks for the store page and saves rateUsOk as 1.
        run.Do("call HomeUI.ShowRateus", "wait 2", "call RateUsPopUp.OnClickRateUs");
        Assert.Equal(new[] { "EVENT_POPUP" }, heard);
        Assert.Contains("rate us: store page requested", run.After("call RateUsPopUp.OnClickRateUs"));
        Assert.Equal("1", run.Pref("rateUsOk"));
        run.Do("call RateUsPopUp.OnClickClose", "wait 2", "tree Canvas");
        // Closing the first prompt leaves the second as the Canvas's first child; closing that one
        // leaves the Canvas empty.
        Assert.Equal(new[] { "Canvas", "  RateUsPopUp2(Clone)" }, run.After("tree Canvas").Take(2));
        run.Do("call RateUsPopUp2.OnClickClose", "wait 2", "tree Canvas");
        Assert.Equal(new[] { "Canvas" }, run.After("tree Canvas"));
    }
}
