using System.Linq;
using Xunit;

public class LevelStartTests
{
    /// <summary>Each level loaded from the scene table starts and runs its intro: the guide speaks
    /// (Lv7's first visit shows how to play). Lv2..Lv6 first stop at their scene lock, which the
    /// all-levels purchase lifts.</summary>
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(6)]
    [InlineData(7)]
    public void ALevelStartsAndRunsItsIntro(int lv)
    {
        string intro = lv == 7 ? "audio play: BGM/0" : "audio play: VO/3 - guide/";
        GameRun run = GameRun.New();
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv" + lv);
        run.Do("wait 3");
        if (lv >= 2 && lv <= 6)
        {
            Assert.DoesNotContain(run.Record, l => l.StartsWith(intro));
            object billing = run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null);
            GameRunExtensions.Call(billing, "MarkOwned", "all_level");
            run.Do("wait 3");
        }
        Assert.Contains(run.After("wait 3"), l => l.StartsWith(intro));
        Assert.DoesNotContain(run.Record, l => l.StartsWith("exception") || l.StartsWith("error"));
    }

    /// <summary>An ad that closes once the level is running (no loading screen left) is only
    /// taken off, as the ad service reports its close.</summary>
    [Fact]
    public void AnAdClosingAfterTheLoadingScreenIsGoneThrowsNothing()
    {
        GameRun run = GameRun.New();
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv1");
        run.Do("wait 3");
        object ads = GameRun.Get(run.Static("PluginManager", "get_Instance"), "adsPlugin");
        var willClose = (System.Delegate)GameRun.Get(ads, "AdWillClose");
        willClose.DynamicInvoke(System.Convert.ToInt32(System.Enum.Parse(run.Engine("AdType"), "LockAd")));
        run.Do("wait 1");
        Assert.DoesNotContain(run.Record, l => l.StartsWith("exception"));
    }
}
