/*
 * Plays the training level, a timed tap game: Training enters it from the map on a saved state,
 * unlocks it and closes the difficulty and tip windows; Target polls the Lv5Ui button state and
 * Hit taps whichever target shows. Tests fill the bar to 100 to finish, replay a round from the
 * confirm popup, check that a round filled with half red hits still lets the next reach 100, and
 * that a miss costs a point and restarts the combo callouts.
 */
using System.Linq;
using Xunit;

public class Lv5Tests
{
    /// <summary>Lv5 entered from the map, its lock lifted by the all-levels purchase in the lock's shop,
    /// the guide over, easy chosen, the how-to-play tip closed and the countdown run.</summary>
    static GameRun Training()
    {
        // The saved story flag, WriteLv1 to WriteLv5 and OpenLv 5 let the map offer Lv5Obj for the
        // tap.
        GameRun run = new GameRun().Saved(("story", 1), ("WriteLv1", 1), ("WriteLv2", 1), ("WriteLv3", 1), ("WriteLv4", 1), ("WriteLv5", 1), ("OpenLv", 5))
            .Start("wait 8", "tap PlaySpr", "wait 4", "tap Lv5Obj", "wait 4");
        GameRunExtensions.Call(run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null), "MarkOwned", "all_level");
        return run.Do("wait 10", "call Lv5Ui.DifWindowCloseByTraining DifficultBtn_1", "wait 2", "call Lv5Ui.TipWindowCloseByTraining", "wait 5");
    }

    static object Ui(GameRun run) { return run.Component("Lv5/ui", "Lv5Ui"); }

    /// <summary>Waits for the next target to be up, or for the round to end.</summary>
    static void Target(GameRun run)
    {
        // Polls in 0.1 s steps until m_btnState reads OutWait or None, giving up after 100 polls
        // (10 s) so the helper always returns.
        for (int i = 0; i < 100 && !new[] { "OutWait", "None" }.Contains(GameRun.Get(Ui(run), "m_btnState").ToString()); i++) run.Do("wait 0.1");
    }

    /// <summary>Hits the next target: the blue one, or both halves of the red pair (only the first,
    /// letting the other run out, when <paramref name="half"/>). Gives the calls made.</summary>
    static string[] Hit(GameRun run, bool half = false)
    {
        Target(run);
        bool red = (bool)GameRun.Get(GameRun.Get(GameRun.Get(Ui(run), "redBtn"), "gameObject"), "activeSelf");
        // A red target takes two calls; with half set, only btn1 is tapped and a 3 s wait lets
        // btn2 run out. The calls are returned so a caller can look up what each recorded.
        string[] calls = red ? new[] { "call Lv5Ui.OnRedBtnClick btn1", half ? "wait 3" : "call Lv5Ui.OnRedBtnClick btn2" } : new[] { "call Lv5Ui.OnBlueBtnClick" };
        run.Do(calls);
        return calls;
    }

    static string Points(GameRun run)
    {
        return (string)GameRun.Get(run.Component("Lv5/ui/bar/txt/cur", "UnityEngine.UI.Text"), "text");
    }

    [Fact]
    public void TrainingPlaysThroughToTheSkillPopupAndTheLevelsFinish()
    {
        GameRun run = Training();
        Assert.Contains("audio play: VO/3 - guide/(training)We can't forget we have to train. It's super important for us", run.Record);
        Assert.Equal(new[] { "audio play: Time/3", "audio play: Time/2", "audio play: Time/1", "audio play: Time/GO" }, run.After("wait 5"));
        Assert.Equal(new[] { "  DifficultObj (inactive)", "  TraingTipObj (inactive)" },
            run.Do("tree AnchorCenter").After("tree AnchorCenter").Where(l => l.EndsWith("Obj (inactive)")));
        var heard = run.Listen("LV_FINISH");
        // Hits repeat until OpenLv moves past 5, at most 25 times.
        for (int i = 0; i < 25 && run.Pref("OpenLv") == "5"; i++) Hit(run);
        Assert.Equal(new[] { "6", "1", "100" }, new[] { run.Pref("OpenLv"), run.Pref("GYMStar"), Points(run) });

        // YES on the confirm popup starts another round: the bar goes back to 0 and the countdown
        // ends in GO again.
        run.Do("wait 1", "call ConfirmPopUpController.OnClickYES", "wait 5");
        Assert.Equal("0", Points(run));
        Assert.Contains("audio play: Time/GO", run.After("wait 5"));
        // The second round is hit until the button_shop_pop count rises past the count taken
        // before it.
        int pops = run.Record.Count(l => l == "audio play: UI/button_shop_pop");
        for (int i = 0; i < 25 && run.Record.Count(l => l == "audio play: UI/button_shop_pop") == pops; i++) Hit(run);
        Assert.Equal("1", run.Pref("GYMStar"));

        // NO ends training; FitnessExe is only checked as present.
        run.Do("wait 1", "call ConfirmPopUpController.OnClickNO", "wait 3", "call RoleJfController.OnClickClose", "wait 1");
        Assert.NotNull(run.Pref("FitnessExe"));
        Assert.Equal(new[] { "LV_FINISH" }, heard);
        Assert.Contains("audio play: Tools/particle", run.After("wait 1"));
    }

    [Fact]
    public void ARoundFilledByOneRedHalfLeavesTheNextRoundPlayable()
    {
        GameRun run = Training();
        // Up to 40 hits are allowed here, against 25 elsewhere, since each red target is only half
        // hit.
        for (int i = 0; i < 40 && run.Pref("OpenLv") == "5"; i++) Hit(run, true);
        Assert.Equal("100", Points(run));
        run.Do("wait 1", "call ConfirmPopUpController.OnClickYES", "wait 5");
        for (int i = 0; i < 25 && Points(run) != "100"; i++) Hit(run);
        Assert.Equal("100", Points(run));
    }

    [Fact]
    public void AMissCostsAPointAndTheComboAndTrainingStartsAgain()
    {
        GameRun run = Training();
        Target(run);
        run.Do("wait 3.1");
        Assert.Contains("audio play: Add/miss", run.After("wait 3.1"));
        Assert.Equal("0", Points(run));
        object girl = GameRun.Get(Ui(run), "girlAnimator");
        // m_state is compared with string.GetHashCode of each trip state name, so any of the three
        // trip states passes.
        Assert.Contains(GameRun.Get(girl, "m_state"), new[] { "trip1", "trip2", "trip3" }.Select(s => (object)s.GetHashCode()));

        Hit(run);
        Hit(run);
        run.Do("wait 1");
        // Points are taken after two hits; the second miss must lower them by the number of miss
        // sounds in that wait.
        int before = int.Parse(Points(run));
        Target(run);
        run.Do("wait 3.1");
        int missed = run.After("wait 3.1").Count(l => l == "audio play: Add/miss");
        Assert.Equal(before - missed, int.Parse(Points(run)));

        // One entry per call, empty where no Lv5 sound follows; a red target adds two entries, so
        // the expected Lv5/1, Lv5/2 and Lv5/3 sit at the 3rd, 5th and 8th calls.
        var callouts = new System.Collections.Generic.List<string>();
        while (callouts.Count < 8)
            foreach (string call in Hit(run)) callouts.Add(run.After(call).FirstOrDefault(l => l.StartsWith("audio play: Lv5/")) ?? "");
        Assert.Equal(new[] { "", "", "audio play: Lv5/1", "", "audio play: Lv5/2", "", "", "audio play: Lv5/3" }, callouts.Take(8));
    }
}
