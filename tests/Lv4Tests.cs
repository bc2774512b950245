/*
 * Plays the hair salon level end to end: tools dragged out of turn must return home, then wash,
 * rinse, dry, comb, curl, rebond and uncurl are checked through alpha values, child counts and
 * sounds on the Lv4Controller view. Style, highlight and dye picks then set a sprite name and
 * material hues, the finish updates prefs and raises LV_FINISH, and the Map scene shows the same
 * hue and front style.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class Lv4Tests
{
    static object View(GameRun run) { return GameRun.Get(run.Engine("Lv4Controller").GetField("Instance").GetValue(null), "view"); }

    /// <summary>
    /// Material floats come from the m_floats dictionary, so a property name not set there throws
    /// KeyNotFoundException.
    /// </summary>
    static float Float(object material, string name) { return ((Dictionary<string, float>)GameRun.Get(material, "m_floats"))[name]; }

    static string LocalPosition(GameRun run, string name) { return GameRun.Get(GameRun.Get(run.Find(name), "transform"), "localPosition").ToString(); }

    [Fact]
    public void TheSalonPlaysThroughToItsFinishAndTheHairStaysForLaterScenes()
    {
        GameRun run = GameRun.New("wait 1");
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv4");
        run.Do("wait 3");
        GameRunExtensions.Call(run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null), "MarkOwned", "all_level");
        var heard = run.Listen("LV_FINISH");
        run.Do("wait 8");
        string sprinklerHome = LocalPosition(run, "SprinklerSpr"), shampooHome = LocalPosition(run, "ShampooSpr");
        // The sprinkler aimed at the wrong target and the shampoo dropped on the background must
        // both come back to their local homes, compared as text.
        run.Do("drag SprinklerSpr triggerBc2dList[1]", "drag ShampooSpr BgSpr 0", "wait 1");
        Assert.Equal(sprinklerHome, LocalPosition(run, "SprinklerSpr"));
        Assert.Equal(shampooHome, LocalPosition(run, "ShampooSpr"));

        run.Do("drag ShampooSpr triggerBc2dList[0] 3", "wait 4", "drag SprinklerSpr triggerBc2dList[0] 4", "wait 5");
        Assert.Contains("audio play: Tools/Wash my hair", run.Record);
        // After rinsing, the wet-hair sprite is fully opaque; drying must take its alpha to 0.
        Assert.Equal(1f, (float)GameRun.Get(GameRun.Get(GameRun.Get(View(run), "waterSr"), "color"), "a"));
        run.Do("drag BlowerSpr triggerBc2dList[2] BlowerTriggerPos 12", "wait 4");
        Assert.Equal(0f, (float)GameRun.Get(GameRun.Get(GameRun.Get(View(run), "waterSr"), "color"), "a"));
        // Fifty-five comb drags with argument 0.04 on the fourth target, then a wait, must fade
        // the _dySr overlay to alpha 0.
        run.Do(Enumerable.Repeat("drag CombSpr triggerBc2dList[3] 0.04", 55).Append("wait 5").ToArray());
        Assert.Equal(0f, (float)GameRun.Get(GameRun.Get(GameRun.Get(View(run), "_dySr"), "color"), "a"));
        // The four curlers are expected to leave four children under saveTrans.
        for (int i = 1; i <= 4; i++) run.Do("drag Haircurler" + i + "Spr triggerBc2dList[4] 0.1", "wait 2.5");
        Assert.Equal(4, (int)GameRun.Get(GameRun.Get(View(run), "saveTrans"), "childCount"));
        run.Do("wait 3", "drag RebondingSpr triggerBc2dList[5] 0.1", "wait 12");
        Assert.Contains("audio play: Tools/So warm", run.Record);
        // Tapping the four curled strands in this order must empty saveTrans, hide ob1 and play
        // hair6 in the last wait.
        run.Do("tap hair3Bc2d", "wait 1.5", "tap hair2Bc2d", "wait 1.5", "tap hair5Bc2d", "wait 1.5", "tap hair4Bc2d", "wait 8");
        Assert.Equal(0, (int)GameRun.Get(GameRun.Get(View(run), "saveTrans"), "childCount"));
        Assert.False((bool)GameRun.Get(GameRun.Get(View(run), "ob1"), "activeSelf"));
        Assert.Contains("audio play: Tools/hair6", run.After("wait 8"));

        // After the style reset the hc1 sprite is expected to be front colour art number 9.
        run.Do("tap HairstyleSpr", "wait 2", "call Lv4View.OnHeadStyleResetClick");
        Assert.Equal("CTW0022/Lv4/haircolor/front/haircolor_front_9.png", GameRun.Get(GameRun.Get(GameRun.Get(View(run), "hc1"), "sprite"), "name"));
        run.Do("call Lv4View.OnHeadStyleClick Item_7", "call Lv4Ui.BackFirSelectByHairUp", "wait 3",
            "tap HighlightsSpr", "wait 2", "call Lv4View.OnHighLightsClick Item_1", "call Lv4Ui.BackFirSelectByHairUp", "wait 3",
            "tap HairDyeSpr", "wait 2", "call Lv4View.OnHairDyeClick Item_6", "call Lv4Ui.BackFirSelectByHairUp", "wait 3");
        // After the highlight and dye picks the two materials hold hues 292 and 138; only 138 is
        // checked again on the map.
        Assert.Equal(292f, Float(GameRun.Get(View(run), "hairOtherMt"), "_Hue"));
        Assert.Equal(138f, Float(GameRun.Get(View(run), "hairColorMt"), "_Hue"));
        Assert.True((bool)GameRun.Get(run.Find("Done"), "activeSelf"));
        run.Do("call Lv4Ui.OnClickFinish", "wait 3", "call RoleJfController.OnClickClose", "wait 2");
        Assert.Equal("5", run.Pref("OpenLv"));
        Assert.NotNull(run.Pref("StyleExe"));
        Assert.Equal(new[] { "LV_FINISH" }, heard);

        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Map");
        run.Do("wait 1");
        // The map's own view is read from MapController.Instance, so equal hue and sprite name
        // show the salon result carried over.
        object map = GameRun.Get(run.Engine("MapController").GetField("Instance").GetValue(null), "view");
        Assert.Equal(138f, Float(GameRun.Get(map, "hairColorMt"), "_Hue"));
        Assert.Equal("CTW0022/Lv4/hairstyle/front/hairstyle_front_7.png", GameRun.Get(GameRun.Get(GameRun.Get(map, "frontHc"), "sprite"), "name"));
    }
}
