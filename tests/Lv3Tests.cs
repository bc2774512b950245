/*
 * Checks the dress-up level: a PNG from the constant is written over two clothing art files, and
 * the width of the texture on the girl's slot attachment tells the written art (width 3) from the
 * default (width 2 after a reset). It then dresses four more categories, checks the finish button
 * shows only back at the first menu, checks the finish prefs and event, and that the headwear is
 * still shown on the map.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

public class Lv3Tests
{
    const string Red3x2Png = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR42mP4z8DwH4YZkDkAm34L9Q9fJiIAAAAASUVORK5CYII=";

    /// <summary>The texture on the girl's attachment of that slot (SpriteMesh or SpriteFrame).</summary>
    static int Width(GameRun run, string scene, string slot, string kind)
    {
        object attachment = run.Find("/" + scene + "/view/girlArm/slots/" + slot + "/" + slot);
        // GetComponent<T>() is found as the parameterless generic overload and closed over the
        // attachment type named by kind.
        MethodInfo get = run.Engine("UnityEngine.GameObject").GetMethod("GetComponent", new Type[0]).MakeGenericMethod(run.Engine("Bones2D." + kind));
        return (int)GameRun.Get(GameRun.Get(get.Invoke(attachment, null), "texture"), "width");
    }

    static string Held(GameRun run, string field)
    {
        Type mainRole = run.Engine("MainRole");
        // MainRole.Instance holds the chosen art as path strings; after a reset the path is the
        // empty string.
        return (string)mainRole.GetField(field).GetValue(mainRole.GetField("Instance").GetValue(null));
    }

    static bool FinishShown(GameRun run)
    {
        // Reads buttonFinish.gameObject.activeSelf on the Lv3Ui component of the object named ui.
        return (bool)GameRun.Get(GameRun.Get(GameRun.Get(run.Component("ui", "Lv3Ui"), "buttonFinish"), "gameObject"), "activeSelf");
    }

    [Fact]
    public void EachPickDressesTheGirlForRealAndTheLookOutlivesTheLevel()
    {
        GameRun run = GameRun.New();
        foreach (string art in new[] { "cloth/cloth_3.png", "headwear/headwear_5.png" })
        {
            string path = Path.Combine(run.Folder, "StreamingAssets", "CTW0022", "Lv3", art);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Convert.FromBase64String(Red3x2Png));
        }
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv3");
        run.Do("wait 3");
        GameRunExtensions.Call(run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null), "MarkOwned", "all_level");
        run.Do("wait 10", "call Lv3Ui.OnClothSelect", "wait 1", "call Lv3View.OnClothClick Item_3");
        Assert.Equal(3, Width(run, "Lv3", "cloth", "SpriteMesh"));
        Assert.Equal("CTW0022/Lv3/cloth/cloth_3.png", Held(run, "clothPath"));
        run.Do("call Lv3View.OnResetClothClick");
        // The reset restores the width-2 default art and clears clothPath.
        Assert.Equal(2, Width(run, "Lv3", "cloth", "SpriteMesh"));
        Assert.Equal("", Held(run, "clothPath"));

        // Each category is opened from the first menu; Item_5 under Head is expected to load the
        // headwear_5.png written above, seen as width 3 on headwear_04.
        foreach (string category in new[] { "Dress", "Shoes", "Earing", "Head" })
            run.Do("call Lv3Ui.BackFirSelectByDressUp", "wait 2", "call Lv3Ui.On" + category + "Select", "wait 1", "call Lv3View.On" + category + "Click Item_5");
        Assert.Equal(3, Width(run, "Lv3", "headwear_04", "SpriteFrame"));
        Assert.False(FinishShown(run));
        // The finish button is hidden right after the last pick and shows only once the first menu
        // is back.
        run.Do("call Lv3Ui.BackFirSelectByDressUp", "wait 2");
        Assert.True(FinishShown(run));
        var heard = run.Listen("LV_FINISH");
        run.Do("call Lv3Ui.OnClickFinish", "wait 2", "call RoleJfController.OnClickClose", "wait 1");
        Assert.Equal("4", run.Pref("OpenLv"));
        Assert.NotNull(run.Pref("StyleExe"));
        Assert.Equal(new[] { "LV_FINISH" }, heard);

        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Map");
        run.Do("wait 1");
        Assert.Equal(3, Width(run, "Map", "headwear_04", "SpriteFrame"));
    }
}
