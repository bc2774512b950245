/*
 * Covers the competition level, entered from the scene table after one home start on a saved
 * state: the first-visit tutorial and its flags, the city book that opens at the last reached city
 * and ignores swipes past it, the six-slot move editor and its preview, the recorded and scored
 * show with its saved frames, prefs and video, and the save-progress popup closing once. Helpers
 * read GameManager.myPage, the Lv7View move list and Image sprites by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class Lv7Tests
{
    /// <summary>Home on the given saved state (it makes the video folders), then the competition
    /// straight from the scene table.</summary>
    static GameRun Lv7(params (string key, object value)[] saved)
    {
        // ("story", 1) is added in front of the caller's keys, so every test starts with it set.
        GameRun run = new GameRun().Saved(saved.Prepend(("story", 1)).ToArray()).Start("wait 1");
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv7");
        return run.Do("wait 3");
    }

    static int MyPage(GameRun run)
    {
        return (int)GameRun.Get(run.Static("GameManager", "get_Instance"), "myPage");
    }

    static List<string> Moves(GameRun run)
    {
        return (List<string>)GameRun.Get(run.Component("view", "Lv7View"), "m_playAnimatorList");
    }

    static object Sprite(GameRun run, string name)
    {
        return GameRun.Get(run.Component(name, "UnityEngine.UI.Image"), "sprite");
    }

    /// <summary>Six moves picked in the editor, the girls in place first.</summary>
    static void SixMoves(GameRun run)
    {
        run.Do("call Lv7View.OnGuidClick", "wait 4.5");
        // The moves 4,1,4,1,4,1 fill six slots, each pick followed by a 1.5 s wait.
        foreach (int move in new[] { 4, 1, 4, 1, 4, 1 }) run.Do("call Lv7View.EditorAnimation Animator_" + move, "wait 1.5");
    }

    [Fact]
    public void TheFirstVisitShowsHowToPlayAndMarksTheVisit()
    {
        // SJ 0 is read as the first visit: SJ and HSJ must end at 1 and the how-to-play panel at
        // full scale.
        GameRun run = Lv7(("SJ", 0));
        Assert.Contains("audio play: BGM/0 (loop)", run.Record);
        Assert.Equal(new[] { "1", "1" }, new[] { "SJ", "HSJ" }.Select(run.Pref));
        Assert.Equal("(1.0, 1.0, 1.0)", GameRun.Get(GameRun.Get(run.Find("htpObj"), "transform"), "localScale").ToString());
    }

    [Fact]
    public void TheBookOpensAtTheLastCityAndTurnsOnlyToReachedCities()
    {
        // With airPort 3 the book opens at page 3 after two page turns; a +300 swipe goes back to
        // page 2, and two -300 swipes stop at page 3 with nothing recorded for the second.
        GameRun run = Lv7(("SJ", 1), ("airPort", 3));
        Assert.Equal("0", run.Pref("HSJ"));
        Assert.Equal(3, MyPage(run));
        Assert.Equal(2, run.Record.Count(l => l == "audio play: LVAll/toolspageturn"));
        Assert.Equal("CTW0022/Lv7/book/3.png", GameRun.Get(Sprite(run, "pageImg"), "name"));
        run.Do("swipe 300 0", "wait 1");
        Assert.Equal(2, MyPage(run));
        Assert.Equal("CTW0022/Lv7/book/2.png", GameRun.Get(Sprite(run, "pageImg"), "name"));
        run.Do("swipe -300 0", "wait 1", "swipe -300 0", "wait 1");
        Assert.Equal(3, MyPage(run));
        Assert.Empty(run.After("swipe -300 0"));

        // The show from page 2 is expected to load jz art 3 and the bigben background; the filter
        // keeps only music, plane and voice lines.
        run.Do("swipe 300 0", "wait 1", "call Lv7View.GoToShowScene", "wait 9", "tree view");
        Assert.Equal(new[] { "audio play: BGM/2 (loop)", "audio play: LVAll/airplan", "audio play: VO/3 - guide/(competition)Ready to show our moves" },
            run.After("wait 9").Where(l => l.Contains("BGM/2 (") || l.Contains("airplan") || l.Contains("VO/")));
        Assert.Contains("  jzTrans [CTW0022/Lv7/jz/3.png]", run.After("tree view"));
        Assert.Contains("      bgSpr2 [CTW0022/Lv7/bigben/bg.png]", run.After("tree view"));
        Assert.Equal("(1.0, 1.0, 1.0)", GameRun.Get(GameRun.Get(run.Find("htpObj"), "transform"), "localScale").ToString());
    }

    [Fact]
    public void TheEditorFillsSixSlotsAndThenPlaysThePreview()
    {
        GameRun run = Lv7(("SJ", 0));
        run.Do("call Lv7View.OnGuidClick", "wait 4.5", "call Lv7View.EditorAnimation Animator_12", "wait 2");
        Assert.Equal("action12", Moves(run)[0]);
        // Animator_12 puts action12 in slot 0 and the zero-based entry 11 of skillIconsList on
        // AnimatorIcon_0.
        Assert.Same(((System.Collections.IList)GameRun.Get(run.Component("ui", "Lv7Ui"), "skillIconsList"))[11], Sprite(run, "AnimatorIcon_0"));
        // Removing the move writes "xxx" into the slot and puts the oldSr sprite back on the icon.
        run.Do("call Lv7View.SubEditorANimation AnimatorIcon_0");
        Assert.Equal("xxx", Moves(run)[0]);
        Assert.Same(GameRun.Get(run.Component("view", "Lv7View"), "oldSr"), Sprite(run, "AnimatorIcon_0"));
        SixMoves(run);
        run.Do("wait 1.5");
        Assert.Equal(new[] { "action4", "action1", "action4", "action1", "action4", "action1" }, Moves(run).Take(6));
        // The preview button must show canClickSpr before the preview, notCanClickSpr 5 s into it,
        // and canClickSpr again 11 s in.
        Assert.Same(GameRun.Get(run.Component("ui", "Lv7Ui"), "canClickSpr"), Sprite(run, "Lv7/ui/AnchorTop/AnimatorPlayPre/PlayBtn"));
        run.Do("call Lv7View.PlayPreEditorAnimator", "wait 5");
        Assert.Same(GameRun.Get(run.Component("ui", "Lv7Ui"), "notCanClickSpr"), Sprite(run, "Lv7/ui/AnchorTop/AnimatorPlayPre/PlayBtn"));
        Assert.Contains("audio play: Add/shiny", run.After("wait 5"));
        run.Do("wait 6");
        Assert.Same(GameRun.Get(run.Component("ui", "Lv7Ui"), "canClickSpr"), Sprite(run, "Lv7/ui/AnchorTop/AnimatorPlayPre/PlayBtn"));
    }

    [Fact]
    public void TheShowIsRecordedAndScoredThenItsVideoIsSaved()
    {
        // Starting at 3 stars each and 30000 fans, the show must reset both stars to 0, set
        // airPort to 2, raise fans into 31000..31999 and copy them to GYMRank.
        GameRun run = Lv7(("SJ", 1), ("GYMStar", 3), ("MAPStar", 3), ("RoleFans", 30000));
        var heard = run.Listen("LAST_LV_FINISH");
        SixMoves(run);
        run.Do("call Lv7Ui.OnClickFinish", "wait 6");
        Assert.Equal(new[] { "Time/3", "Time/2", "Time/1", "Time/GO" }.Select(s => "audio play: " + s),
            run.After("wait 6").Where(l => l.Contains("Time/")));
        Assert.Contains("audio play: secBgMusic (loop)", run.After("wait 6"));
        run.Do("wait 14");
        Assert.Contains(run.After("wait 14"), l => l.StartsWith("audio play: Add/CHEERS"));
        // Frames are saved as 0.png up to (count-1).png; the last one is checked for the JPEG
        // start bytes FF D8.
        string frames = Path.Combine(run.Folder, "persistent", "LocalSave");
        int count = int.Parse(run.Pref("SaveSprCount"));
        Assert.True(count > 50);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(frames, (count - 1) + ".png")).Take(2));
        Assert.Equal(new[] { "2", "1", "1", "1", "0", "0" }, new[] { "airPort", "airPort1", "airPortW1", "airWrite1", "GYMStar", "MAPStar" }.Select(run.Pref));
        Assert.InRange(int.Parse(run.Pref("RoleFans")), 31000, 31999);
        Assert.Equal(run.Pref("RoleFans"), run.Pref("GYMRank"));

        // The video image is 512 wide; saving must put count files in MoveSave1, and closing must
        // remove VideoTape from the Canvas tree.
        Assert.Equal(512, (int)GameRun.Get(GameRun.Get(Sprite(run, "Canvas/VideoTape(Clone)/videoImg"), "texture"), "width"));
        run.Do("call VideoTapeController.OnClickSave", "wait 2", "call VideoTapeController.OnClickClose", "wait 1", "tree Canvas");
        Assert.Equal(count, Directory.GetFiles(Path.Combine(run.Folder, "persistent", "MoveSave1")).Length);
        Assert.Equal(new[] { "LAST_LV_FINISH" }, heard);
        Assert.DoesNotContain(run.After("tree Canvas"), l => l.Contains("VideoTape"));
    }

    [Fact]
    public void TheSaveProgressPopupFilledDuringItsPopInClosesOnce()
    {
        GameRun run = Lv7(("SJ", 1));
        object manager = run.Static("GameManager", "get_Instance");
        // saveValue is set to 1 before the alert exists, so both CreateBar calls below read 1.
        manager.GetType().GetField("saveValue").SetValue(manager, 1f);
        object bar = run.Static("SaveVideoController", "CreateAlert");
        GameRunExtensions.Call(bar, "Show", "Saving...", null, null);
        // The pop-in ends about 0.8 s after Show; the close started at 0.5 s runs to 1.1 s.
        run.Do("wait 0.5");
        GameRunExtensions.Call(bar, "CreateBar");
        // The second CreateBar falls at 0.95 s, within the close begun at 0.5 s; a single
        // button_shop_close line shows no second close began.
        run.Do("wait 0.45");
        GameRunExtensions.Call(bar, "CreateBar");
        run.Do("wait 1");
        Assert.Single(run.Record, l => l == "audio play: UI/button_shop_close");
    }
}
