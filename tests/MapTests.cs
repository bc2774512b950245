/*
 * Drives the map scene through GameRun scripts and checks what it shows, saves and records. Every
 * test enters through Map, which adds the story flag to the saved state, starts from Home and taps
 * into the map. The test's own steps are then run with Do and checked in three ways: through the
 * record lines After returns for a step, through saved prefs read with Pref, and through component
 * values read by reflection with the helpers below. Colours, positions and scales are compared in
 * their ToString text, so the expected strings must match that formatting exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Expected lock tints in the text form Tint returns: grey marks a level that cannot be
    /// entered, white one that can.
    /// </summary>
    const string Grey = "RGBA(0.588, 0.588, 0.588, 1.000)";
    const string White = "RGBA(1.000, 1.000, 1.000, 1.000)";

    /// <summary>A start from Home on the given saved state, with the intro seen, into the map.</summary>
    static GameRun Map(params (string key, object value)[] saved)
    {
        // The story key always comes first in the saved list, ahead of the caller's pairs. The
        // start script waits 8, taps PlaySpr, then waits 4 before any step of the test runs.
        return new GameRun().Saved(saved.Prepend(("story", 1)).ToArray()).Start("wait 8", "tap PlaySpr", "wait 4");
    }

    /// <summary>
    /// Reads the text of the named object's UI Text component; the cast throws if that value is not
    /// a string.
    /// </summary>
    static string Text(GameRun run, string name)
    {
        return (string)GameRun.Get(run.Component(name, "UnityEngine.UI.Text"), "text");
    }

    /// <summary>
    /// Returns the Bones2D.Armature colour in its ToString form, the same form as the Grey and
    /// White constants.
    /// </summary>
    static string Tint(GameRun run, string arm)
    {
        return GameRun.Get(run.Component(arm, "Bones2D.Armature"), "color").ToString();
    }

    /// <summary>
    /// Gives text such as (0.0, -9.5, 0.0), with one decimal per axis, so the paging checks compare
    /// rounded positions.
    /// </summary>
    static string LocalPosition(GameRun run, string name)
    {
        return GameRun.Get(GameRun.Get(run.Find(name), "transform"), "localPosition").ToString();
    }

    /// <summary>
    /// Horizontal scale of the object, used to see the press effect on a level button.
    /// </summary>
    static float ScaleX(GameRun run, string name)
    {
        return (float)GameRun.Get(GameRun.Get(GameRun.Get(run.Find(name), "transform"), "localScale"), "x");
    }

    [Fact]
    public void TappingALevelEntersItAndALockedOneOnlyWobbles()
    {
        // Only level 1 is marked entered, so levels 2 and 7 are locked in this run.
        GameRun run = Map(("WriteLv1", 1));
        run.Do("tap Lv2Obj", "wait 1", "tap Lv7Obj", "wait 1");
        // A tap on a locked level still plays the button sound.
        Assert.Equal(new[] { "audio play: UI/button_common" }, run.After("tap Lv2Obj"));
        // Compared to three decimal places: the locked level stays at scale 1.
        Assert.Equal(1f, ScaleX(run, "Lv2Obj"), 3);
        // Tapping the locked competition level 7 puts this message in txtInfo.
        Assert.Equal("Win more stars to unlock the competition!", Text(run, "txtInfo"));
        run.Do("tap Lv1Obj", "wait 2");
        // Nothing is recorded in the two seconds after this tap. The next step answers the
        // yes-confirm popup by calling its handler directly.
        Assert.Empty(run.After("wait 2"));
        run.Do("call ConfirmPopUpByYesController.OnClickYES", "wait 1", "drag Lv1Obj Lv2Obj", "wait 2");
        // A drag from one level button onto another must not count as a tap: neither the drag nor
        // the wait after it records anything.
        Assert.Empty(run.After("drag Lv1Obj Lv2Obj"));
        Assert.Empty(run.After("wait 2"));
        run.Do("tap Lv1Obj", "wait 1");
        Assert.Equal(new[] { "audio play: UI/button_common" }, run.After("tap Lv1Obj"));
        // The entered level grows to 1.05 in x, against 1 for locked level 2 above.
        Assert.Equal(1.05f, ScaleX(run, "Lv1Obj"), 3);
        run.Do("wait 1");
        // The level scene loads within the next second, and its load is the first record line of
        // that step.
        Assert.Equal("scene loaded: Lv1", run.After("wait 1").First());
    }

    [Fact]
    public void LockTintFollowsOpenLevelEnteredLevelsAndBoughtLevels()
    {
        // OpenLv is 3 and levels 1 and 3 are entered. The tints are white at indices 0 and 2 and
        // grey everywhere else, so index i is level i+1. Level 2 stays grey even though it is
        // below the open level.
        GameRun run = Map(("OpenLv", 3), ("WriteLv1", 1), ("WriteLv3", 1));
        Assert.Equal(new[] { White, Grey, White, Grey, Grey, Grey, Grey },
            Enumerable.Range(0, 7).Select(i => Tint(run, "lvArmList[" + i + "]")));
        run.Do("tap Lv3Obj", "wait 2");
        Assert.Contains("scene loaded: Lv3", run.After("wait 2"));

        // Adding CandyLv turns level 2 (index 1) white, while level 4 (index 3) stays grey.
        // Entering level 2 then saves WriteLv2 as 1.
        run = Map(("OpenLv", 3), ("WriteLv1", 1), ("WriteLv3", 1), ("CandyLv", 1));
        Assert.Equal(White, Tint(run, "lvArmList[1]"));
        Assert.Equal(Grey, Tint(run, "lvArmList[3]"));
        run.Do("tap Lv2Obj", "wait 2");
        Assert.Contains("scene loaded: Lv2", run.After("wait 2"));
        Assert.Equal("1", run.Pref("WriteLv2"));
    }

    [Fact]
    public void SwipesMoveTheMapBetweenItsTwoPages()
    {
        GameRun run = Map(("WriteLv1", 1));
        // A swipe of 0, -300 moves to page 2 and saves CurPage 2; the level tap right after the
        // swipe records nothing.
        run.Do("swipe 0 -300", "tap Lv1Obj", "wait 1.5");
        Assert.Empty(run.After("tap Lv1Obj"));
        Assert.Equal("2", run.Pref("CurPage"));
        // Page 2 puts moveTargetTrans at y -9.5, and page 1 puts it at y -0.6.
        Assert.Equal("(0.0, -9.5, 0.0)", LocalPosition(run, "moveTargetTrans"));
        run.Do("swipe 0 300", "wait 1.5");
        Assert.Equal("1", run.Pref("CurPage"));
        Assert.Equal("(0.0, -0.6, 0.0)", LocalPosition(run, "moveTargetTrans"));
    }

    [Fact]
    public void PagingStopsAtBothEndsAndTheSavedPageIsWhereTheMapOpens()
    {
        GameRun run = Map(("WriteLv1", 1));
        // Swiping 0, 300 on the first page leaves the map where it is and writes no CurPage pref.
        run.Do("swipe 0 300", "wait 1.5");
        Assert.Null(run.Pref("CurPage"));
        Assert.Equal("(0.0, -0.6, 0.0)", LocalPosition(run, "moveTargetTrans"));

        // A saved CurPage of 2 opens the map on page 2. Swiping further in that direction leaves
        // it there.
        run = Map(("WriteLv1", 1), ("CurPage", 2));
        Assert.Equal("(0.0, -9.5, 0.0)", LocalPosition(run, "moveTargetTrans"));
        run.Do("swipe 0 -300", "wait 1.5");
        Assert.Equal("(0.0, -9.5, 0.0)", LocalPosition(run, "moveTargetTrans"));
    }

    [Fact]
    public void EnteringAfterALevelFliesItsStarAndRevealsTheNewLevel()
    {
        // GYMStar 1 against MAPStar 0 is a one-star gain. Opening the map already stores MAPStar 1
        // and WriteLv2 1 before any step runs.
        GameRun run = Map(("OpenLv", 2), ("WriteLv1", 1), ("WriteLv2", 0), ("GYMStar", 1), ("MAPStar", 0));
        Assert.Equal("1", run.Pref("MAPStar"));
        Assert.Equal("1", run.Pref("WriteLv2"));
        // While the star flies, a level tap records nothing. hideObj is still inactive and
        // coatchLineList[1] is shown; tree lines are indented two spaces per depth.
        run.Do("wait 5", "tap Lv1Obj", "tree ui");
        Assert.Empty(run.After("tap Lv1Obj"));
        Assert.Contains("  hideObj (inactive)", run.After("tree ui"));
        Assert.Contains("  coatchLineList[1]", run.After("tree ui"));
        // Four seconds later the particle sound has played and hideObj is active. The line is
        // hidden, and level 2 and its star1 sprite are white, so level 2 can be entered.
        run.Do("wait 4", "tree ui");
        Assert.Equal(new[] { "audio play: Tools/particle" }, run.After("wait 4"));
        Assert.Contains("  hideObj", run.After("tree ui"));
        Assert.Contains("  coatchLineList[1] (inactive)", run.After("tree ui"));
        Assert.Equal(White, Tint(run, "lvArmList[1]"));
        Assert.Equal(White, GameRun.Get(run.Component("star1", "UnityEngine.SpriteRenderer"), "color").ToString());
        run.Do("tap Lv2Obj", "wait 2");
        Assert.Contains("scene loaded: Lv2", run.After("wait 2"));
    }

    [Fact]
    public void TheThirdStarUnlocksTheCompetitionForGoodAndOnlyAOneStarGainFlies()
    {
        // Levels 1 to 6 are entered, level 6 is open, and the star count goes from 2 to 3.
        var sixLevels = Enumerable.Range(1, 6).Select(i => ("WriteLv" + i, (object)1));
        GameRun run = Map(sixLevels.Concat(new[] { ("OpenLv", (object)6), ("GYMStar", 3), ("MAPStar", 2) }).ToArray());
        run.Do("wait 10");
        // After ten seconds the third star is saved, and WriteLv7 and FirLv7 are both set to 1.
        Assert.Equal(new[] { "3", "1", "1" }, new[] { "MAPStar", "WriteLv7", "FirLv7" }.Select(run.Pref));
        // A fresh start with no new saved state still lets Lv7 load, so the unlock outlasts the
        // restart.
        run.Start("wait 8", "tap PlaySpr", "wait 4", "tap Lv7Obj", "wait 2");
        Assert.Contains("scene loaded: Lv7", run.After("wait 2"));

        // A gain of two stars at once (0 to 2) is not stored, and no particle sound appears
        // anywhere in the record.
        run = Map(("WriteLv1", 1), ("GYMStar", 2), ("MAPStar", 0));
        Assert.Equal("0", run.Pref("MAPStar"));
        Assert.DoesNotContain("audio play: Tools/particle", run.Record);
    }

    [Fact]
    public void TheRankingOpensOnItsButtonAndTheMapGoesOnWhenItCloses()
    {
        GameRun run = Map(("WriteLv1", 1));
        // Listen collects the named events in the order they fire.
        var heard = run.Listen("MAP_WINDOW_OPEN", "MAP_WINDOW_CLOSE", "MAP_RANKING_AFTER");
        run.Do("call MapView.OnRankingClick", "wait 1", "tap Lv1Obj");
        Assert.Equal(new[] { "audio play: UI/button_common", "audio play: UI/pop_up_open" }, run.After("call MapView.OnRankingClick"));
        // Level taps are ignored while the ranking is open.
        Assert.Empty(run.After("tap Lv1Obj"));
        run.Do("call RankingController.OnClickClose", "wait 1", "tap Lv1Obj", "wait 2");
        Assert.Equal(new[] { "MAP_WINDOW_OPEN", "MAP_WINDOW_CLOSE", "MAP_RANKING_AFTER" }, heard);
        // After the ranking closes, the tap on level 1 saves candyStart as 1 and loads the level.
        Assert.Equal("1", run.Pref("candyStart"));
        Assert.Contains("scene loaded: Lv1", run.After("wait 2"));
    }

    [Fact]
    public void ANewCompetitionResultOpensTheRankingByItself()
    {
        // GYMRank 26731 differs from the stored MAPRank 25400, so the ranking opens by itself and
        // MAPRank is updated to 26731.
        GameRun run = Map(("WriteLv1", 1), ("RoleFans", 26731), ("GYMRank", 26731), ("MAPRank", 25400));
        Assert.Equal("26731", run.Pref("MAPRank"));
        Assert.Equal("26731", Text(run, "Canvas/Ranking(Clone)/rankTxt"));
        Assert.Equal("26731", Text(run, "Canvas/Ranking(Clone)/fansTxt"));
        run.Do("tap Lv1Obj");
        Assert.Empty(run.After("tap Lv1Obj"));
        run.Do("call RankingController.OnClickClose", "wait 3", "wait 11", "tap Lv1Obj", "wait 2");
        // Closing the ranking plays a rank voice line within the first three seconds.
        Assert.Contains("audio play: VO/2 - conversation/rank/1 -(A) We're getting more and more popular!", run.After("wait 3"));
        Assert.Equal("1", run.Pref("candyStart"));
        Assert.Contains("scene loaded: Lv1", run.After("wait 2"));
    }

    [Fact]
    public void TheProfileShowsNameFansRankPortraitAndSkills()
    {
        // StyleExe 45 shows as Lv.1 with its bar at 0.45. FloorExe 130 shows as Lv.2 and is saved
        // back as FloorLv 2 with FloorExe 0.
        GameRun run = Map(("WriteLv1", 1), ("RoleFans", 26731), ("GYMRank", 26731), ("MAPRank", 26731), ("StyleExe", 45), ("FloorExe", 130));
        run.Do("call MapView.OnRoleInfoClick", "wait 1");
        Assert.Equal("Shelly", Text(run, "nameTxt"));
        Assert.Equal("26731", Text(run, "Canvas/RoleInfo(Clone)/fansTxt"));
        Assert.Equal("26731", Text(run, "Canvas/RoleInfo(Clone)/rankTxt"));
        Assert.NotNull(GameRun.Get(run.Component("Canvas/RoleInfo(Clone)/roleImg", "UnityEngine.UI.Image"), "sprite"));
        // FitnessTxt has no saved value here and shows Lv.1.
        Assert.Equal(new[] { "Lv.1", "Lv.1", "Lv.2" }, new[] { "styleTxt", "FitnessTxt", "FloorTxt" }.Select(t => Text(run, t)));
        Assert.Equal(0.45f, (float)GameRun.Get(run.Component("styleBar", "ProgressBar"), "progress"), 3);
        Assert.Equal(new[] { "2", "0" }, new[] { "FloorLv", "FloorExe" }.Select(run.Pref));
        run.Do("call RoleInfoController.OnClickClose", "wait 1", "tree Canvas");
        // Closing removes every RoleInfo line from the Canvas tree.
        Assert.DoesNotContain(run.After("tree Canvas"), l => l.Contains("RoleInfo"));
    }

    [Fact]
    public void TheProfileTakesANewNameAndCountry()
    {
        GameRun run = Map(("WriteLv1", 1));
        var heard = run.Listen("UPDATE_NAME", "UPDATE_COUNTRY");
        // The name popup saves the text typed into txt, and the country popup saves the tapped
        // flag path, each raising its update event.
        run.Do("call MapView.OnRoleInfoClick", "wait 1", "call RoleInfoController.OnOpenName", "wait 1", "type txt Mia",
            "call NameController.OnYesClick", "wait 1", "call RoleInfoController.OnOpenCountry", "wait 1",
            "call CountryController.OnCountryClick CTW0022/flags/fr.png", "wait 1", "tree Canvas");
        Assert.Equal(new[] { "UPDATE_NAME", "UPDATE_COUNTRY" }, heard);
        Assert.Equal("Mia", run.Pref("RoleName"));
        Assert.Equal("Mia", Text(run, "nameTxt"));
        Assert.Equal("CTW0022/flags/fr.png", run.Pref("RoleCountry"));
        // The record gets a missing-art line for the flag's StreamingAssets path, while the tree
        // still shows countryImg named after the file.
        Assert.Contains("missing art: " + run.Folder + "/StreamingAssets/CTW0022/flags/fr.png", run.Record);
        Assert.Contains("    countryImg [fr.png]", run.After("tree Canvas"));
        // Both popups are gone from the Canvas once they have answered.
        Assert.DoesNotContain(run.After("tree Canvas"), l => l.Contains("Country(Clone)") || l.Contains("NameModify"));
    }

    /// <summary>
    /// Returns the texture behind an Image's sprite, so the test can check after a close whether it
    /// was destroyed.
    /// </summary>
    static object Texture(GameRun run, string image)
    {
        return GameRun.Get(GameRun.Get(run.Component(image, "UnityEngine.UI.Image"), "sprite"), "texture");
    }

    [Fact]
    public void ThePopupsAnswerTheirCallerOnceAndFreeTheirArtWhenTheyClose()
    {
        GameRun run = Map(("WriteLv1", 1));
        var heard = new List<string>();
        // Shows the profile popup through its static CreateAlert, with a callback that logs the
        // bool result; the two nulls fill the arguments before the callback.
        GameRunExtensions.Call(run.Static("RoleInfoController", "CreateAlert"), "Show", null, null, (Action<bool>)(b => heard.Add("profile " + b)));
        run.Do("wait 1");
        // The name popup is opened twice: closed, it answers false, and confirmed, it answers
        // true.
        foreach (string close in new[] { "OnClickClose", "OnYesClick" })
        {
            GameRunExtensions.Call(run.Static("NameController", "CreateAlert"), "Show", (Action<bool>)(b => heard.Add("name " + b)));
            run.Do("wait 1", "call NameController." + close, "wait 1");
        }
        // Read while the popup is still open.
        object profileArt = Texture(run, "Canvas/RoleInfo(Clone)/BgObj/BgSr");
        run.Do("call RoleInfoController.OnClickClose", "wait 1");
        GameRunExtensions.Call(run.Static("VideoShowController", "CreateAlert"), "Show", (Action<bool>)(b => heard.Add("videos " + b)));
        run.Do("wait 1");
        object videoArt = Texture(run, "Canvas/VideoShow(Clone)/BgObj/bgSr");
        run.Do("call VideoShowController.OnClickClose", "wait 1");
        // Each popup called back exactly once. The profile answered only when it closed, after
        // both name answers.
        Assert.Equal(new[] { "name False", "name True", "profile True", "videos True" }, heard);
        // The implicit bool conversion of UnityEngine.Object is false for a destroyed object, so
        // both textures were freed on close.
        Assert.False((bool)run.Static("UnityEngine.Object", "op_Implicit", profileArt));
        Assert.False((bool)run.Static("UnityEngine.Object", "op_Implicit", videoArt));
    }

    [Fact]
    public void TheVideoListOpensAndLevelTapsWaitUntilItCloses()
    {
        GameRun run = Map(("WriteLv1", 1));
        var heard = run.Listen("MAP_WINDOW_OPEN", "MAP_WINDOW_CLOSE");
        // The video list shows two video entries, and level taps do nothing while it is open.
        run.Do("call MapView.OnVideoClick", "wait 1", "tree VideoShow(Clone)", "tap Lv1Obj", "wait 2");
        Assert.Contains("        Video1Obj", run.After("tree VideoShow(Clone)"));
        Assert.Contains("        Video2Obj", run.After("tree VideoShow(Clone)"));
        Assert.Empty(run.After("tap Lv1Obj"));
        Assert.Empty(run.After("wait 2"));
        run.Do("call VideoShowController.OnClickClose", "wait 1", "tap Lv1Obj", "wait 2");
        // Closing the list plays only the shop-close sound.
        Assert.Equal(new[] { "audio play: UI/button_shop_close" }, run.After("call VideoShowController.OnClickClose"));
        Assert.Equal(new[] { "MAP_WINDOW_OPEN", "MAP_WINDOW_CLOSE" }, heard);
        Assert.Contains("scene loaded: Lv1", run.After("wait 2"));
    }
}
