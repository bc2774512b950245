/*
 * Drives the home scene through scripted GameRun steps and checks its output: the title's timed
 * sounds and tap replies, the sound toggle kept under the "audio" preference across starts, the
 * quit minute, the privacy link, art read from streaming assets, a press released off the play
 * button, and home music after leaving a level.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class HomeTests
{
    [Fact]
    public void TitleScreenPlaysItsTimelineAndTheTitleAnswersTaps()
    {
        // The title timeline is split by waits: the roller loop stops within the first 5.4 s, a
        // PlaySpr tap then records nothing, and the page-turn, title voice and fly sounds come in
        // the next 2.6 s.
        GameRun run = GameRun.New("wait 5.4", "tap PlaySpr", "wait 2.6", "tap LogoSpr", "wait 1");
        Assert.Contains("audio play: LVAll/roller animation (loop)", run.Record);
        Assert.Equal(new[] { "audio stop: LVAll/roller animation" }, run.After("wait 5.4"));
        Assert.Empty(run.After("tap PlaySpr"));
        Assert.Equal(new[] { "audio play: LVAll/toolspageturn", "audio play: VO/0022 title", "audio play: Tools/fly" }, run.After("wait 2.6"));
        Assert.Equal(new[] { "audio play: UI/button_common", "audio play: VO/0022 title" }, run.After("wait 1"));
        // The logo is expected to rest at local y 3.8, while the play button's x scale is only
        // checked to lie between 0.9 and 1, not as one exact value.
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
        // The expected order, click sound first and then volume 0, shows the click plays before
        // the mute; on the second click it is recorded as muted because the listener is still at 0
        // when it plays.
        Assert.Equal(new[] { "audio play: UI/button_common", "listener volume: 0" }, run.After("click ToggleAudio"));
        Assert.Equal("0", run.Pref("audio"));
        // The second Start keeps the "0" written above, so the toggle must come up on.
        run.Start("wait 1");
        Assert.True((bool)GameRun.Get(run.Component("ToggleAudio", "UnityEngine.UI.Toggle"), "isOn"));
        run.Do("click ToggleAudio");
        Assert.Equal(new[] { "audio play: UI/button_common (muted)", "listener volume: 1" }, run.After("click ToggleAudio"));
        Assert.Equal("1", run.Pref("audio"));
    }

    [Fact]
    public void QuittingSavesTheMinuteOfTheQuit()
    {
        GameRun run = GameRun.New("wait 1");
        // Minutes are taken as ticks divided by ticks per minute; reading before and after Quit
        // keeps the check true across a minute boundary, e.g. before 100 and after 101 accept
        // either.
        long before = DateTime.Now.Ticks / TimeSpan.TicksPerMinute;
        run.Quit();
        long after = DateTime.Now.Ticks / TimeSpan.TicksPerMinute;
        Assert.InRange(long.Parse(run.Pref("emotionTime")), before, after);
    }

    [Fact]
    public void PrivacyOpensThePolicyPage()
    {
        GameRun run = GameRun.New("wait 1", "call HomeUI.ShowPrivacy");
        Assert.Equal(new[] { "audio play: UI/button_common", "url opened: http://www.kidstudio.example/privacy/" }, run.After("call HomeUI.ShowPrivacy"));
    }

    [Fact]
    public void ArtLoadsFromStreamingAssetsAndMissingArtIsNamedOnce()
    {
        GameRun run = GameRun.New();
        // A 3x2 texture is written as the home background PNG, so a background width of 3 proves
        // this file was loaded, and the absent logo file must be named as missing exactly once.
        object texture = Activator.CreateInstance(run.Engine("UnityEngine.Texture2D"), 3, 2);
        string path = Path.Combine(run.Folder, "StreamingAssets", "DALMELIA0022", "Lv0", "022_home.png");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, (byte[])GameRunExtensions.Call(texture, "EncodeToPNG"));
        run.Start("wait 8", "tap LogoSpr");
        object sprite = GameRun.Get(run.Component("BgSpr", "UnityEngine.SpriteRenderer"), "sprite");
        Assert.Equal(3, (int)GameRun.Get(GameRun.Get(sprite, "texture"), "width"));
        Assert.DoesNotContain(run.Record, l => l.StartsWith("missing art:") && l.EndsWith("022_home.png"));
        Assert.Single(run.Record, l => l.StartsWith("missing art:") && l.EndsWith("DALMELIA0022/Lv0/Logo.png"));
    }

    [Fact]
    public void APressOnPlayReleasedElsewhereStartsNothing()
    {
        GameRun run = GameRun.New("wait 7", "drag PlaySpr BgSpr", "wait 3");
        Assert.DoesNotContain("audio play: UI/button_play", run.Record);
        // Only one scene line may appear in the whole record, so the release over BgSpr loaded no
        // level.
        Assert.Single(run.Record, l => l.StartsWith("scene"));
    }

    [Fact]
    public void TheHomeMusicPlaysAtTheStartAndAfterALevelLeftForHome()
    {
        GameRun run = GameRun.New();
        Assert.Contains("audio play: BGM/1 - home, story (loop)", run.Record);
        // Lv1 is loaded by name; the home button, YES on the back-to-map alert and the waits
        // return to HomePage, where the level's BGM/3 stops before the home music starts again.
        run.Static("UnityEngine.StandIn", "LoadSceneNow", "Lv1");
        run.Do("wait 3", "call CommUIButtonController.OnClickHomeButton", "wait 2", "call BackMapAlertPopController.OnClickYES", "wait 4");
        Assert.Equal(new[] { "scene loaded: HomePage", "audio stop: BGM/3 - spa,makeup,hair", "audio play: BGM/1 - home, story (loop)" },
            run.After("wait 4").Where(l => l.StartsWith("scene") || l.Contains("BGM/")));
    }
}
