/*
 * Plays the skateboard designer level: each of five parts is picked from its menu and checked by
 * the sprite name on its renderer, a reset restores the first part's default art, and the finish
 * button shows only once all five are set. Three vote rounds with differing judge pictures lead to
 * the result sprite, and the final finish saves StyleExe and raises LV_FINISH.
 */
using System.Linq;
using Xunit;

public class Lv6Tests
{
    static string Sprite(GameRun run, string name, string type)
    {
        // Part art is identified by its sprite name, which here is the asset path.
        return GameRun.Get(GameRun.Get(run.Component(name, type), "sprite"), "name").ToString();
    }

    static bool FinishShown(GameRun run)
    {
        object button = GameRun.Get(run.Component("ui", "Lv6Ui"), "buttonFinish");
        return (bool)GameRun.Get(GameRun.Get(button, "gameObject"), "activeSelf");
    }

    [Fact]
    public void TheSkateDesignerPlaysThroughToItsFinish()
    {
        GameRun run = GameRun.New();
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv6");
        run.Do("wait 3");
        object billing = run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null);
        GameRunExtensions.Call(billing, "MarkOwned", "all_level");
        var heard = run.Listen("LV_FINISH");
        run.Do("wait 7", "call Lv6Ui.OnChartlitSelect", "wait 1.5", "call Lv6View.OnChartlitClick Item_2");
        Assert.Equal("CTW0022/Lv6/chartlit/chartlit_2.png", Sprite(run, "Part1Sr", "UnityEngine.SpriteRenderer"));
        // Resetting the first part brings back chartlit_13.
        run.Do("call Lv6View.OnResetChartlitClick");
        Assert.Equal("CTW0022/Lv6/chartlit/chartlit_13.png", Sprite(run, "Part1Sr", "UnityEngine.SpriteRenderer"));
        string[] parts = { "Chartlit", "Decoration", "Shoelace", "Shoes", "Wheels" };
        // Part i gets Item_(i+8), art 8 to 12 on Part1Sr to Part5Sr; the first part's menu is
        // still open from the reset, so only later parts call their Select.
        for (int i = 0; i < 5; i++)
        {
            Assert.False(FinishShown(run));
            if (i > 0) run.Do("call Lv6Ui.On" + parts[i] + "Select", "wait 1.5");
            run.Do("call Lv6View.On" + parts[i] + "Click Item_" + (i + 8), "call Lv6Ui.BackFirSelectByLv6", "wait 2");
            Assert.Equal("CTW0022/Lv6/" + parts[i].ToLower() + "/" + parts[i].ToLower() + "_" + (i + 8) + ".png",
                Sprite(run, "Part" + (i + 1) + "Sr", "UnityEngine.SpriteRenderer"));
        }
        // One gou play per part gives five; three particle plays are expected.
        Assert.Equal(5, run.Record.Count(l => l == "audio play: Tools/gou"));
        Assert.Equal(3, run.Record.Count(l => l == "audio play: Tools/particle"));
        Assert.True(FinishShown(run));

        run.Do("call Lv6Ui.OnClickFinish", "wait 2");
        Assert.False(FinishShown(run));
        for (int round = 0; round < 3; round++)
        {
            // In each of the three rounds the two judge pictures must differ, and voting must play
            // a Ding.
            string[] judges = { Sprite(run, "Lv6/ui/PfObj/Dialog1Obj/img", "UnityEngine.UI.Image"), Sprite(run, "Lv6/ui/PfObj/Dialog2Obj/img", "UnityEngine.UI.Image") };
            Assert.NotEqual(judges[0], judges[1]);
            run.Do("call Lv6Ui.OnVoteClick", "wait 3");
            Assert.Contains("audio play: LVAll/Ding", run.After("wait 3"));
        }
        run.Do("wait 2");
        Assert.Contains("audio play: LVAll/Effect2", run.Record);
        // The result sprite must be one of a1.png, a2.png or a3.png.
        Assert.Matches("^a[1-3].png$", Sprite(run, "ottObj", "UnityEngine.SpriteRenderer"));
        Assert.True(FinishShown(run));

        run.Do("call Lv6Ui.OnClickFinish", "wait 3", "call RoleJfController.OnClickClose", "wait 2");
        Assert.True(int.Parse(run.Pref("StyleExe")) > 0);
        Assert.Equal(new[] { "LV_FINISH" }, heard);
        // Lines starting "host:" are refused as well as exceptions and errors.
        Assert.DoesNotContain(run.Record, l => l.StartsWith("exception") || l.StartsWith("error") || l.StartsWith("host:"));
    }
}
