using System.Linq;
using Xunit;

public class HomeTests
{
    [Fact]
    public void TitleScreenPlaysItsTimelineAndTheTitleAnswersTaps()
    {
        GameRun run = GameRun.New("wait 5.4", "tap PlaySpr", "wait 2.6", "tap LogoSpr", "wait 1");
        Assert.Contains("audio play: LVAll/roller animation (loop)", run.Record);
        Assert.Equal(new[] { "audio stop: LVAll/roller animation" }, run.After("wait 5.4"));
        Assert.Empty(run.After("tap PlaySpr"));
        Assert.Equal(new[] { "audio play: LVAll/toolspageturn", "audio play: VO/0022 title", "audio play: Tools/fly" }, run.After("wait 2.6"));
        Assert.Equal(new[] { "audio play: UI/button_common", "audio play: VO/0022 title" }, run.After("wait 1"));
        object logo = GameRun.Get(run.Find("LogoSpr"), "transform");
        Assert.Equal("(0.0, 3.8, 0.0)", GameRun.Get(logo, "localPosition").ToString());
        object play = GameRun.Get(run.Find("PlaySpr"), "transform");
        float scale = (float)GameRun.Get(GameRun.Get(play, "localScale"), "x");
        Assert.InRange(scale, 0.9f, 1f);
    }

    [Fact]
    public void SoundToggleMutesAndIsRestoredOnTheNextStart()
    {
        GameRun run = GameRun.New("wait 1", "click ToggleAudio");
        Assert.Equal(new[] { "audio play: UI/button_common", "listener volume: 0" }, run.After("click ToggleAudio"));
        Assert.Equal("0", run.Pref("audio"));
        run.Start("wait 1");
        Assert.True((bool)GameRun.Get(run.Component("ToggleAudio", "UnityEngine.UI.Toggle"), "isOn"));
        run.Do("click ToggleAudio");
        Assert.Equal(new[] { "audio play: UI/button_common (muted)", "listener volume: 1" }, run.After("click ToggleAudio"));
        Assert.Equal("1", run.Pref("audio"));
    }

    [Fact]
    public void PrivacyOpensThePolicyPage()
    {
        GameRun run = GameRun.New("wait 1", "call HomeUI.ShowPrivacy");
        Assert.Equal(new[] { "audio play: UI/button_common", "url opened: http://www.kidstudio.example/privacy/" }, run.After("call HomeUI.ShowPrivacy"));
    }
}
