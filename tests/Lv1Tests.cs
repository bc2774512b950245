/*
 * Plays the face spa level through all its tool steps to the finish, checking sounds, saved
 * progress and the finish particles, then checks that a tool whose step is not yet reached stays
 * put and a tool dropped off its target returns.
 */
using System.Linq;
using Xunit;

public class Lv1Tests
{
    /// <summary>Lv1 loaded from the scene table, after its guide and the tray's flight in.</summary>
    static GameRun Lv1()
    {
        GameRun run = GameRun.New();
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv1");
        return run.Do("wait 8");
    }

    static string Position(GameRun run, string name)
    {
        // Positions are compared as their ToString text, so a match means equal at the precision
        // that text shows.
        return GameRun.Get(GameRun.Get(run.Find(name), "transform"), "position").ToString();
    }

    [Fact]
    public void TheFaceSpaPlaysThroughToItsFinish()
    {
        GameRun run = Lv1();
        Assert.Contains(run.Record, l => l.StartsWith("audio play: VO/3 - guide/(spa)"));
        // Six tool steps run in order: cleanser, shower, steam, two brow hairs each carried to
        // ggBc2d, four spots pressed, then cream on the same four spots; this gives the counts
        // below of six Tools/gou plays, two garbage plays and four LVAll/z plays.
        run.Do("drag MildyWashSpr triggerBc2dList[0] 3", "wait 4", "drag SprinklerSpr triggerBc2dList[0] 2", "wait 4",
            "drag SteamMachineSpr triggerBc2dList[2]", "wait 25",
            "drag Tweezers1Spr brow/browGarbage1", "wait 2", "drag Tweezers1Spr ggBc2d 2", "wait 3",
            "drag Tweezers1Spr brow/browGarbage2", "wait 2", "drag Tweezers1Spr ggBc2d 2", "wait 8",
            "drag ApnSpr douGarbage1 pos", "drag ApnSpr douGarbage2 pos", "drag ApnSpr douGarbage3 pos", "drag ApnSpr douGarbage4 pos", "wait 6",
            "drag CreamSpr douGarbage1", "drag CreamSpr douGarbage2", "drag CreamSpr douGarbage3", "drag CreamSpr douGarbage4", "wait 8");
        Assert.Contains("audio play: LVAll/shampoo_use", run.After("drag MildyWashSpr"));
        Assert.Contains("audio play: Tools/water (loop)", run.After("drag SprinklerSpr"));
        Assert.Contains("audio play: LVAll/faceSteam (loop)", run.Record);
        Assert.Equal(2, run.Record.Count(l => l == "audio play: Tools/garbage"));
        Assert.Equal(4, run.Record.Count(l => l.StartsWith("audio play: LVAll/z")));
        Assert.Equal(6, run.Record.Count(l => l == "audio play: Tools/gou"));

        // Finish and the score popup's close must both run before the prefs are read; FloorExe is
        // only checked as present.
        run.Do("call Lv1Ui.OnClickFinish", "wait 2", "call RoleJfController.OnClickClose", "wait 2");
        Assert.Equal("2", run.Pref("OpenLv"));
        Assert.Equal("1", run.Pref("GYMStar"));
        Assert.NotNull(run.Pref("FloorExe"));
        Assert.True((bool)GameRun.Get(run.Component("FinishPs", "UnityEngine.ParticleSystem"), "isPlaying"));
        Assert.DoesNotContain(run.Record, l => l.StartsWith("exception") || l.StartsWith("error"));
    }

    [Fact]
    public void ALockedToolDoesNotMoveAndADroppedToolFliesBack()
    {
        GameRun run = Lv1();
        string sprinkler = Position(run, "SprinklerSpr"), cleanser = Position(run, "MildyWashSpr");
        // The sprinkler is dragged while locked and must keep its spot with nothing recorded; the
        // cleanser dropped on the background must return to where it started.
        run.Do("drag SprinklerSpr triggerBc2dList[0]", "drag MildyWashSpr BgSpr", "wait 1");
        Assert.Equal(sprinkler, Position(run, "SprinklerSpr"));
        Assert.Empty(run.After("drag SprinklerSpr"));
        Assert.Equal(cleanser, Position(run, "MildyWashSpr"));

        // The cleanser's drop left its step undone, so the shower head is still locked.
        run.Do("drag SprinklerSpr triggerBc2dList[0]");
        Assert.Equal(sprinkler, Position(run, "SprinklerSpr"));
    }
}
