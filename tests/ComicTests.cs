/*
 * Plays the start screen's Play button and the story comic through GameRun, then checks the
 * printed record, the saved prefs and the scenes loaded. A first start shows the comic and then
 * loads the Lv7 competition. A seen story goes straight to the map. Skip cuts the comic short, and
 * the intro button reopens it.
 */
using System.Linq;
using Xunit;

public class ComicTests
{
    [Fact]
    public void PlayOnAFirstStartLoadsTheComicOnce()
    {
        // The second tap comes right after the first and must add no sound and no load. The comic
        // loads later than 0.5 s after the taps but within the following 2 s.
        GameRun run = GameRun.New("wait 7", "tap PlaySpr", "tap PlaySpr", "wait 0.5");
        Assert.Contains("audio play: UI/button_play", run.After("wait 0.5"));
        Assert.DoesNotContain(run.Record, l => l.StartsWith("scene loaded: Comic"));
        run.Do("wait 2");
        Assert.Single(run.Record, "scene loaded: Comic");
        Assert.Single(run.Record, "audio play: UI/button_play");
    }

    [Fact]
    public void PlayOnceTheStoryWasSeenGoesToTheMap()
    {
        // Prefs are saved and read back as text, so candyAd, saved as 1, is expected to read "0"
        // once Play has been handled.
        GameRun run = new GameRun().Saved(("story", 1), ("candyAd", 1)).Start("wait 7", "tap PlaySpr", "wait 2.5");
        Assert.Equal("0", run.Pref("candyAd"));
        Assert.Contains("scene loaded: Map", run.Record);
        Assert.DoesNotContain(run.Record, l => l.EndsWith(": Comic"));
    }

    [Fact]
    public void ComicRunsItsTimelineThenLoadsTheCompetition()
    {
        GameRun run = GameRun.New("wait 7", "tap PlaySpr", "wait 3.5");
        // Entering the comic marks the story seen ("1") and sets SJ to "0". The 20 s that follow
        // start with these seven sounds in order and later reach the Lv7 load.
        Assert.Equal(new[] { "1", "0" }, new[] { run.Pref("story"), run.Pref("SJ") });
        run.Do("wait 20");
        string[] heard = run.After("wait 20").ToArray();
        Assert.Equal(new[]
        {
            "audio play: VO/2 - conversation/op/1 - (A)I’m so happy we are invited to perform for the shopping mall opening ceremony!",
            "audio play: UI/button_shop_pop",
            "audio play: VO/2 - conversation/op/2 - (C)We only showed our roller skating dance to schoolmates before! I’m so excited",
            "audio play: VO/2 - conversation/op/3 - (N)Well well, girls, we need to calm down, and Ashley, be careful driving",
            "audio stop: LVAll/car",
            "audio play: LVAll/shark",
            "audio play: VO/2 - conversation/op/4 - (A)Yeah! We arrived, take all your belongings and let’s go!",
        }, heard.Take(7));
        Assert.Contains(heard.Skip(7), l => l.EndsWith(": Lv7"));
    }

    [Fact]
    public void SkipLoadsTheCompetitionHalfASecondLater()
    {
        GameRun run = GameRun.New("wait 7", "tap PlaySpr", "wait 6.5", "call ComicView.OnClickSkip");
        // Skip plays only the common button sound at once, and the level load follows within the
        // next 0.6 s.
        Assert.Equal(new[] { "audio play: UI/button_common" }, run.After("call ComicView.OnClickSkip"));
        run.Do("wait 0.6");
        Assert.Contains(run.After("wait 0.6"), l => l.EndsWith(": Lv7"));
    }

    [Fact]
    public void IntroButtonReopensTheComicOnceTheStoryWasSeen()
    {
        GameRun run = new GameRun().Saved(("story", 1)).Start("wait 8");
        object intro = GameRun.Get(run.Find("IntroBtn"), "transform");
        // With the story seen, the intro button sits at HomeUI's private m_storyPos. Both values
        // are read by reflection and compared by their text.
        Assert.Equal(GameRun.Get(run.Component("uiController", "HomeUI"), "m_storyPos").ToString(), GameRun.Get(intro, "anchoredPosition").ToString());
        run.Do("call HomeView.GotoStoryScene", "wait 2");
        Assert.Contains("scene loaded: Comic", run.Record);
    }

    [Fact]
    public void CandyAdWithNoAdShownStillStartsTheNextPage()
    {
        GameRun run = new GameRun().Saved(("candyAd", 1)).Start("wait 7", "tap PlaySpr", "wait 3.5");
        Assert.Contains("log: module entered: dailycare1.0_core_story_intro", run.Record);
        // Loading.current is a static property. Null means no loading is under way 3.5 s after
        // Play, so the missing ad held nothing back.
        Assert.Null(run.Engine("Loading").GetProperty("current").GetValue(null));
    }
}
