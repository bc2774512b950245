/*
 * Checks the makeup level by painting: grey one-colour PNGs stand as the face's old part art and
 * red or blue PNGs as the shades, each tool is dragged over its render target, and pixels of the
 * textures kept on MainRole are sampled for the shade at the centre and grey at a corner. It also
 * checks the finish prefs and event, that the map shows the very kept brow texture, and that a new
 * lipstick pick destroys the previous pick's icon texture.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class Lv2Tests
{
    /// <summary>
    /// These are the strings Unity's Color ToString prints with three decimals; 128/255 shows as
    /// 0.502.
    /// </summary>
    const string Grey = "RGBA(0.502, 0.502, 0.502, 1.000)";
    const string Red = "RGBA(1.000, 0.000, 0.000, 1.000)";
    const string Blue = "RGBA(0.000, 0.000, 1.000, 1.000)";

    /// <summary>A one-colour PNG under the run's streaming assets.</summary>
    static void Art(GameRun run, string path, int size, float r, float g, float b)
    {
        Type color = run.Engine("UnityEngine.Color");
        // Array.CreateInstance builds a Color[] of the engine's own element type so SetPixels
        // accepts it by reflection; size 32 gives 1024 pixels.
        Array pixels = Array.CreateInstance(color, size * size);
        for (int i = 0; i < pixels.Length; i++) pixels.SetValue(Activator.CreateInstance(color, r, g, b, 1f), i);
        object tex = Activator.CreateInstance(run.Engine("UnityEngine.Texture2D"), size, size);
        GameRunExtensions.Call(tex, "SetPixels", pixels);
        string file = Path.Combine(run.Folder, "StreamingAssets", path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, (byte[])GameRunExtensions.Call(tex, "EncodeToPNG"));
    }

    static object Kept(GameRun run, string part)
    {
        // Gets the static MainRole.Instance first, then reads the named public part field from it.
        return run.Engine("MainRole").GetField(part).GetValue(run.Engine("MainRole").GetField("Instance").GetValue(null));
    }

    static string Pixel(object tex, int x, int y)
    {
        // m_pixels is read as a row-major array at y*width+x, so (16,16) on a 32-wide texture is
        // element 528.
        return ((Array)GameRun.Get(tex, "m_pixels")).GetValue(y * (int)GameRun.Get(tex, "width") + x).ToString();
    }

    [Fact]
    public void MakeupPaintsEachPartWhereTheToolPassesAndFinishes()
    {
        GameRun run = GameRun.New();
        // Part art is 32x32 and shades 16x16, so the asserts below expect the centre (16,16) to
        // take the shade while the corner stays grey.
        foreach (string part in new[] { "brow", "xxxx", "eyelash", "eyeline", "eye_shadow", "mouth_d", "mouth_u" })
            Art(run, "CTW0022/Lv2/old/" + part + ".png", 32, 128 / 255f, 128 / 255f, 128 / 255f);
        foreach (string shade in new[] { "brow/brow_3", "eyeline/eyeline_1", "eyeshadow/eyeshadow_1", "eyelash/eyelash_1", "blusher/blusher_1", "lipstick/mouth_u_1" })
            Art(run, "DALMELIA0022/Lv2/makeup/" + shade + ".png", 16, 1, 0, 0);
        Art(run, "DALMELIA0022/Lv2/makeup/lipstick/mouth_d_1.png", 16, 0, 0, 1);
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv2");
        run.Do("wait 2");
        // The all-levels purchase is marked after the first wait, once the scene lock is up, and
        // the listener is attached before the intro ends so LV_FINISH is caught.
        GameRunExtensions.Call(run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null), "MarkOwned", "all_level");
        var finished = run.Listen("LV_FINISH");
        run.Do("wait 6");
        // Each step names the tool button, the shade pick, and the tool with its render target;
        // BackFirSelectByMakeUp then returns to the first menu.
        foreach (string[] step in new[] { new[] { "Brow", "BrowSelect 3", "browTool browRtp" }, new[] { "EyeLiner", "EyeLinerSelect 1", "eyelineTool eyeLineRtp" },
            new[] { "EyeShadow", "EyeShoadowSelect 1", "eyeshadowTool eyeShadowRtp" }, new[] { "EyeLash", "EyeLashSelect 1", "eyelashTool eyeLashRtp" },
            new[] { "Blusher", "BlusherSelect 1", "blusherTool blusherRtp" }, new[] { "Lipstick", "LipstickSelect 1", "lipstickTool lipstickURtp" } })
        {
            run.Do("call Lv2Ui.On" + step[0] + "ToolSelect", "call Lv2Ui.On" + step[1], "wait 1", "drag " + step[2]);
            // The lower lip has its own target, told apart by its blue shade.
            if (step[0] == "Lipstick") run.Do("drag lipstickTool lipstickDRtp");
            // The eyeliner is reset right after painting, so its kept texture must read grey even
            // at the centre.
            if (step[0] == "EyeLiner") run.Do("call Lv2View.OnEyeLineReset");
            run.Do("call Lv2Ui.BackFirSelectByMakeUp", "wait 2");
        }
        foreach (string part in new[] { "browTex", "eyeShadowTex", "eyeLashTex", "blusherTex", "lipstickUTex" })
            Assert.Equal(new[] { Red, Grey }, new[] { Pixel(Kept(run, part), 16, 16), Pixel(Kept(run, part), 0, 0) });
        // The lower lip's unpainted check uses column 0, row 31, not the corner at row 0.
        Assert.Equal(new[] { Blue, Grey }, new[] { Pixel(Kept(run, "lipstickDTex"), 16, 16), Pixel(Kept(run, "lipstickDTex"), 0, 31) });
        Assert.Equal(Grey, Pixel(Kept(run, "eyeLineTex"), 16, 16));
        // Same instance, not a copy: the slot's mesh draws the kept eye-shadow texture itself.
        Assert.Same(Kept(run, "eyeShadowTex"), GameRun.Get(run.Component("Lv2/view/CaracterObj/bigAni/slots/eye_shadow/eye_shadow", "Bones2D.SpriteMesh"), "texture"));
        Assert.Equal(6, run.Record.Count(l => l == "audio play: Tools/gou"));
        Assert.Equal(3, run.Record.Count(l => l == "audio play: Tools/particle"));

        run.Do("call Lv2Ui.OnClickFinish", "wait 2", "call RoleJfController.OnClickClose", "wait 2");
        // Select(run.Pref) maps each key to its stored value, in the order OpenLv then StyleLv.
        Assert.Equal(new[] { "3", "1" }, new[] { "OpenLv", "StyleLv" }.Select(run.Pref));
        Assert.Equal(new[] { "LV_FINISH" }, finished);
        Assert.DoesNotContain(run.Record, l => l.StartsWith("exception"));
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Map");
        run.Do("wait 1");
        // After Map loads, its brow slot must hold the very texture kept on MainRole, so the look
        // lasts past the level.
        Assert.Same(Kept(run, "browTex"), GameRun.Get(run.Component("Map/view/girlArm/slots/brow/brow", "Bones2D.SpriteMesh"), "texture"));
    }

    [Fact]
    public void ALipstickPickFreesThePictureOfThePickBefore()
    {
        GameRun run = GameRun.New();
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv2");
        run.Do("wait 2");
        GameRunExtensions.Call(run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null), "MarkOwned", "all_level");
        run.Do("wait 6", "call Lv2Ui.OnLipstickToolSelect", "call Lv2Ui.OnLipstickSelect 1", "wait 1");
        object icon = run.Component("Lv2/ui/lipstickTool/u", "UnityEngine.UI.Image");
        object first = GameRun.Get(GameRun.Get(icon, "overrideSprite"), "texture");
        run.Do("call Lv2Ui.OnLipstickSelect 2", "wait 1");
        // op_Implicit is UnityEngine.Object's bool conversion, false for a destroyed object;
        // calling it by reflection shows the first pick's texture was destroyed when the second
        // was chosen.
        Assert.False((bool)run.Engine("UnityEngine.Object").GetMethod("op_Implicit").Invoke(null, new[] { first }));
    }
}
