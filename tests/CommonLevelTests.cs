using System;
using System.IO;
using System.Linq;
using Xunit;

public class CommonLevelTests
{
    /// <summary>A start in the given level, loaded from the scene table on the given saved state.</summary>
    static GameRun Level(string scene, params (string, object)[] saved)
    {
        // Start with no commands only boots the host on the saved prefs. The scene is then loaded
        // through StandIn.LoadSceneNow, and the 3 s wait lets it set up before the test acts.
        GameRun run = new GameRun().Saved(saved).Start();
        run.Static("UnityEngine.StandIn", "LoadSceneNow", scene);
        return run.Do("wait 3");
    }

    /// <summary>
    /// Instance is a public static field of the billing plugin, read from this start's copy.
    /// </summary>
    static object Billing(GameRun run) { return run.Engine("Plugins.BillingPlugin").GetField("Instance").GetValue(null); }

    /// <summary>
    /// canDrag is read off GameManager.Instance through Get, which tries a property first and then
    /// a field.
    /// </summary>
    static bool CanDrag(GameRun run) { return (bool)GameRun.Get(run.Static("GameManager", "get_Instance"), "canDrag"); }

    /// <summary>How many active objects have that name (GameRun.Find would make a missing one).</summary>
    static int Count(GameRun run, string name)
    {
        var all = (System.Collections.IEnumerable)run.Static("UnityEngine.StandIn", "AllObjects");
        // Names must match exactly, and an object that is inactive, or sits under an inactive
        // parent, is not counted. So a result of 0 covers both destroyed and hidden objects.
        return all.Cast<object>().Count(g => (bool)GameRun.Get(g, "activeInHierarchy") && (string)GameRun.Get(g, "name") == name);
    }

    /// <summary>
    /// GetField with no flags finds only public instance fields. Any other name gives null, and the
    /// SetValue call then throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) { target.GetType().GetField(field).SetValue(target, value); }

    /// <summary>Adds a component of the game or the engine, by type name, to a live object.</summary>
    static object Add(GameRun run, object go, string type)
    {
        // The AddComponent(Type) overload is picked by its parameter list. The type comes from
        // run.Engine, so the component belongs to the same start as the object.
        return go.GetType().GetMethod("AddComponent", new[] { typeof(Type) }).Invoke(go, new object[] { run.Engine(type) });
    }

    static object Transform(object o) { return GameRun.Get(o, "transform"); }

    [Fact]
    public void LeavingALevelAsksFirstAndYesGoesToTheMap()
    {
        GameRun run = Level("Lv1");
        // The listeners are added before the click, so heard holds each of these events in the
        // order they are dispatched from then on.
        var heard = run.Listen("EVENT_POPUP", "EVENT_OPENYES", "CAMERA_START", "MAP_WINDOW_OPEN", "EVENT_CLOSEYES", "MAP_WINDOW_CLOSE");
        run.Do("call CommUIButtonController.OnClickMapButton", "wait 2");
        // Opening the map pop-up dispatches EVENT_POPUP twice, around CAMERA_START. Dragging stays
        // off while the pop-up is shown.
        Assert.Equal(new[] { "EVENT_OPENYES", "EVENT_POPUP", "CAMERA_START", "EVENT_POPUP", "MAP_WINDOW_OPEN" }, heard);
        object popUp = run.Component("BackMapAlertPop(Clone)", "BackMapAlertPopController");
        Assert.True((bool)GameRun.Get(GameRun.Get(popUp, "Word1"), "activeSelf"));
        Assert.False((bool)GameRun.Get(GameRun.Get(popUp, "Word2"), "activeSelf"));
        Assert.False(CanDrag(run));
        object texture = GameRun.Get(GameRun.Get(GameRun.Get(popUp, "bgImg"), "sprite"), "texture");

        run.Do("call BackMapAlertPopController.OnClickNO", "wait 1");
        Assert.True((bool)GameRun.Get(texture, "m_destroyed"));
        // Skip(5) drops the five events of the opening, leaving only those of the close.
        Assert.Equal(new[] { "EVENT_CLOSEYES", "MAP_WINDOW_CLOSE" }, heard.Skip(5));
        Assert.True(CanDrag(run));
        Assert.Equal(0, Count(run, "BackMapAlertPop(Clone)"));
        // NO leaves candyAd unwritten; YES sets it to "1" before the map loads.
        Assert.Null(run.Pref("candyAd"));

        run.Do("call CommUIButtonController.OnClickMapButton", "wait 2", "call BackMapAlertPopController.OnClickYES", "wait 1");
        Assert.Equal("1", run.Pref("candyAd"));
        run.Do("wait 3");
        Assert.Contains("scene loaded: Map", run.Record);
        Assert.Contains("log: module entered: dailycare1.0_map", run.Record);
    }

    [Fact]
    public void APhotoIsSavedToAFileAndHandedToSaveAndShare()
    {
        GameRun run = Level("Lv1");
        run.Do("call CommUIButtonController.OnClickCameraButton", "wait 3");
        // JPEG data begins with the bytes 0xFF 0xD8, so this checks the format of the written
        // screenshot as well as that it exists.
        byte[] photo = File.ReadAllBytes(Path.Combine(run.Folder, "persistent", "screenshot.jpg"));
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, photo.Take(2));
        Assert.Equal(1, Count(run, "TakePhoto(Clone)"));

        run.Do("click Save", "click Share", "click Contact");
        Assert.Equal(new[] { "share: album permission granted",
            "share: save to album \"Gymnastic Superstar Girl\", " + photo.Length + " bytes: no album, not saved" }, run.After("click Save"));
        string path = Path.Combine(run.Folder, "persistent", "screenshot.jpg");
        Assert.Equal("share: to facebook, \"To be the gymnastic superstar right now\", " + path + ": not available, not shared",
            run.After("click Share").Single());
        Assert.EndsWith(path + ": not available, not shared", run.After("click Contact").Single());

        // The texture is taken before Close, because after it the pop-up and its background image
        // are gone.
        object texture = GameRun.Get(GameRun.Get(run.Component("TakePhoto(Clone)/PopUp/Background", "UnityEngine.UI.Image"), "sprite"), "texture");
        run.Do("click Close", "wait 1");
        Assert.Equal(0, Count(run, "TakePhoto(Clone)"));
        Assert.True((bool)GameRun.Get(texture, "m_destroyed"));
    }

    [Fact]
    public void ALockedSceneWaitsForAPurchaseNotForAMissingVideo()
    {
        GameRun run = Level("Lv2");
        Assert.Equal(1, Count(run, "SceneLocked(Clone)"));
        // Lv2 opens with both the lock and the small purchase pop-up shown. A video request that
        // gets no ad changes neither the lock nor its prefs.
        Assert.Equal(1, Count(run, "MiniIapPopup(Clone)"));
        run.Do("call IapPopUp.OnClickVideo", "wait 2");
        Assert.Equal(1, Count(run, "SceneLocked(Clone)"));
        Assert.Null(run.Pref("UnlockScene_lv2"));
        Assert.Null(run.Pref("UnlockIconLv_lv2"));

        // MarkOwned stands in for a completed purchase of all_level. Within 2 s the lock goes,
        // UnlockIconLv_lv2 is saved, hideObj1 is no longer active and a guide voice line plays.
        GameRunExtensions.Call(Billing(run), "MarkOwned", "all_level");
        run.Do("wait 2");
        Assert.Contains("audio play: UI/congratulations", run.Record);
        Assert.Equal(0, Count(run, "SceneLocked(Clone)"));
        Assert.Equal("1", run.Pref("UnlockIconLv_lv2"));
        Assert.Equal(0, Count(run, "hideObj1"));
        Assert.Contains(run.After("wait 2"), l => l.StartsWith("audio play: VO/3 - guide/"));
    }

    [Fact]
    public void AWatchedVideoLiftsTheSceneLockAndLetsToolsBeDraggedAgain()
    {
        GameRun run = Level("Lv2");
        var heard = run.Listen("MAP_WINDOW_CLOSE");
        Assert.False(CanDrag(run));
        // The ad service's reward for a watched video, as it calls the pop-up back.
        object mini = run.Component("MiniIapPopup(Clone)", "IapPopUp");
        // OnAdsRewardHandler is private, so it is found with NonPublic | Instance. Its three
        // arguments are given in the handler's own order.
        mini.GetType().GetMethod("OnAdsRewardHandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(mini, new object[] { "video", 1, false });
        run.Do("wait 2");
        Assert.Equal("1", run.Pref("UnlockScene_lv2"));
        Assert.Equal(0, Count(run, "SceneLocked(Clone)"));
        // Exactly one MAP_WINDOW_CLOSE is heard, and dragging, which was off while the scene was
        // locked, is back on.
        Assert.Equal(new[] { "MAP_WINDOW_CLOSE" }, heard);
        Assert.True(CanDrag(run));
    }

    [Fact]
    public void ALockedIconOpensItsOfferAndOnlyContentBoughtUnlocksIt()
    {
        GameRun run = Level("Lv1");
        // Each icon gets a Toggle, then a ToolIconButton with an id, a lock type and isGoodMusic
        // set. The + in ToolIconButton+LockType is how reflection names a nested enum.
        foreach (string lockType in new[] { "Video", "Iap", "FullScreen" })
        {
            object go = Activator.CreateInstance(run.Engine("UnityEngine.GameObject"), lockType + "Icon");
            object parent = Transform(run.Find("hicons"));
            parent.GetType().GetMethod("SetParent", new[] { parent.GetType() }).Invoke(Transform(go), new[] { parent });
            Add(run, go, "UnityEngine.UI.Toggle");
            object icon = Add(run, go, "ToolIconButton");
            Set(icon, "id", lockType + "Icon");
            Set(icon, "lockType", Enum.Parse(run.Engine("ToolIconButton+LockType"), lockType));
            Set(icon, "isGoodMusic", true);
        }
        // The first wait lets the new icons set up before any click. A video request that shows no
        // ad leaves every lock in place and keeps VideoIcon's toggle off.
        run.Do("wait 1", "click VideoIcon", "wait 2", "call IapPopUp.OnClickVideo", "wait 2");
        Assert.Equal(3, Count(run, "lockImg"));
        Assert.False((bool)GameRun.Get(run.Component("VideoIcon", "UnityEngine.UI.Toggle"), "isOn"));
        // After closing the offer, FullScreenIcon and IapIcon are clicked in turn. All three locks
        // stay, exactly one IapPopUp is open, and nothing is saved for VideoIcon.
        run.Do("call IapPopUp.OnClickClose", "wait 2", "click FullScreenIcon", "wait 2", "click IapIcon", "wait 2");
        Assert.Equal(3, Count(run, "lockImg"));
        Assert.Equal(1, Count(run, "IapPopUp(Clone)"));
        Assert.Null(run.Pref("UnlockIcon_VideoIcon"));

        // Only once all_content is owned does a click unlock. Every lockImg goes, the selection
        // sound comes first, the toggle turns on and the unlock is saved under the icon's id.
        GameRunExtensions.Call(Billing(run), "MarkOwned", "all_content");
        run.Do("wait 1", "click VideoIcon");
        Assert.Equal(0, Count(run, "lockImg"));
        Assert.Equal("audio play: Tools/item_selection_1", run.After("click VideoIcon").First());
        Assert.True((bool)GameRun.Get(run.Component("VideoIcon", "UnityEngine.UI.Toggle"), "isOn"));
        Assert.Equal("1", run.Pref("UnlockIcon_VideoIcon"));
    }

    [Fact]
    public void AFinishedLevelGivesItsSkillExperienceAndLevelsUpAt100()
    {
        // FloorExe starts at 95, so the finish passes 100 and FloorLv goes from 3 to 4. The new
        // FloorExe is checked only against the range 5 to 44, not one exact value.
        GameRun run = Level("Lv1", ("FloorLv", 3), ("FloorExe", 95));
        var heard = run.Listen("LV_FINISH");
        run.Do("call Lv1Ui.OnClickFinish", "wait 3");
        Assert.Contains("audio play: UI/clock", run.Record);
        Assert.Equal("4", run.Pref("FloorLv"));
        Assert.InRange(int.Parse(run.Pref("FloorExe")), 5, 44);
        Assert.Null(run.Pref("StyleLv"));
        // Nothing is dispatched while the RoleJf pop-up is up; LV_FINISH comes only when it is
        // closed. StyleLv stays unsaved.
        Assert.Empty(heard);
        run.Do("call RoleJfController.OnClickClose", "wait 1");
        Assert.Equal(new[] { "LV_FINISH" }, heard);
        Assert.Contains("audio play: Tools/particle", run.After("wait 1"));
        Assert.Equal(0, Count(run, "RoleJf(Clone)"));
    }

    [Fact]
    public void AConfirmPopupReportsYesOrNoToItsCaller()
    {
        GameRun run = Level("Lv1");
        var answers = new System.Collections.Generic.List<bool>();
        var heard = run.Listen("EVENT_POPUP");
        foreach (string click in new[] { "OnClickYES", "OnClickNO" })
        {
            // CreateAlert is a static factory, and Show takes the question and a callback. The
            // callback gets true for YES and false for NO. Each pop-up dispatches one EVENT_POPUP
            // and leaves no clone behind.
            object popUp = run.Static("ConfirmPopUpController", "CreateAlert");
            GameRunExtensions.Call(popUp, "Show", "Another round?", (Action<bool>)answers.Add);
            run.Do("wait 1", "call ConfirmPopUpController." + click, "wait 1");
        }
        Assert.Equal(new[] { true, false }, answers);
        Assert.Equal(2, heard.Count);
        Assert.Equal(0, Count(run, "ConfirmPopUp(Clone)"));
    }

    [Fact]
    public void ListArrowsScrollTheSecondPanelOneStepWithinItsEnds()
    {
        GameRun run = Level("Lv1");
        // The list is a bare ScrollRect on a new object. Its vertical position starts at 0 and
        // holds only what the arrows write.
        object list = NewWith(run, "UnityEngine.UI.ScrollRect");
        foreach (string arrow in new[] { "UpArrow", "DownArrow" })
        {
            object button = Add(run, run.Find(arrow), "ScrollButtonController");
            Set(button, "scrollRect", list);
            Set(button, "direction", Enum.Parse(run.Engine("ScrollButtonController+Direction"), arrow == "UpArrow" ? "UpBtn" : "DownBtn"));
            Set(button, "disY", 0.25f);
        }
        // From 0, one down step stays at 0, the bottom end, though the click still plays its
        // sound. Then up twice and down once give 0.25 + 0.25 - 0.25 = 0.25.
        run.Do("wait 0.1", "click DownArrow", "wait 0.5");
        Assert.Equal("audio play: UI/button_common", run.After("click DownArrow").Single());
        Assert.Equal(0f, (float)GameRun.Get(list, "verticalNormalizedPosition"));
        run.Do("click UpArrow", "wait 0.5", "click UpArrow", "wait 0.5", "click DownArrow", "wait 0.5");
        Assert.Equal(0.25f, (float)GameRun.Get(list, "verticalNormalizedPosition"), 3);
    }

    static void ResumeMask(GameRun run, string method, params object[] args)
    {
        // The method is looked up by name alone and called as static, with the arguments in its
        // own parameter order.
        run.Engine("IOSResumeBlockLayer").GetMethod(method).Invoke(null, args);
    }

    [Fact]
    public void TheResumeMaskShownAgainOutlivesAnEarlierRemove()
    {
        GameRun run = Level("Lv1");
        // A second Show follows Remove(0f, true, null) 0.2 s later, and a full second on one layer
        // is still up. Later, a Show made 0.3 s after Remove(1f, false, null) still leaves one
        // layer 1.5 s on.
        ResumeMask(run, "Show", false, null);
        ResumeMask(run, "Remove", 0f, true, null);
        run.Do("wait 0.2");
        ResumeMask(run, "Show", false, null);
        run.Do("wait 1");
        Assert.Equal(1, Count(run, "IOSResumeBlockLayer(Clone)"));
        ResumeMask(run, "Remove", 1f, false, null);
        run.Do("wait 0.3");
        ResumeMask(run, "Show", false, null);
        run.Do("wait 1.5");
        Assert.Equal(1, Count(run, "IOSResumeBlockLayer(Clone)"));
    }

    /// <summary>A component that scene objects carry and no code adds, on a new object of its own.</summary>
    static object NewWith(GameRun run, string component)
    {
        object go = Activator.CreateInstance(run.Engine("UnityEngine.GameObject"), component);
        return Add(run, go, component);
    }

    /// <summary>
    /// Builds a Vector3 from x and y alone, through its two-float constructor.
    /// </summary>
    static object Vector(GameRun run, float x, float y) { return Activator.CreateInstance(run.Engine("UnityEngine.Vector3"), x, y); }

    [Fact]
    public void ADraggedToolIsHeldOnItsTrack()
    {
        GameRun run = Level("Lv1");
        // The new object is named after its collider, which is the name the drag command uses.
        // SpriteDrag and SpriteDragLine go on the same object.
        object tool = NewWith(run, "UnityEngine.BoxCollider2D");
        Add(run, GameRun.Get(tool, "gameObject"), "SpriteDrag");
        object line = Add(run, GameRun.Get(tool, "gameObject"), "SpriteDragLine");
        // dragStartPos (0,0) and dragEndPos (2,4) set the track, the line x = y / 2. Aim at (3,1)
        // lies off that line and is not given to SpriteDragLine.
        foreach (var (name, x, y) in new[] { ("dragStartPos", 0f, 0f), ("dragEndPos", 2f, 4f), ("Aim", 3f, 1f) })
        {
            object end = Transform(Activator.CreateInstance(run.Engine("UnityEngine.GameObject"), name));
            GameRunExtensions.Call(end, "set_position", Vector(run, x, y));
            if (name != "Aim") Set(line, name, end);
        }
        run.Do("wait 0.1", "drag UnityEngine.BoxCollider2D Aim 0");
        // Dropped, it flies home to the track's start along the track: x = y / 2 throughout.
        object at = GameRun.Get(Transform(tool), "position");
        float atX = (float)GameRun.Get(at, "x"), atY = (float)GameRun.Get(at, "y");
        // The upper bound of 1.01 is Aim's height with a little slack. A tool left at Aim itself
        // would have x = 3 and fail the second check.
        Assert.InRange(atY, 0.5f, 1.01f);
        Assert.Equal(atY / 2, atX, 3);
    }

    [Fact]
    public void AnAnimationPlaysTheClipWhoseIndexItLandsOn()
    {
        GameRun run = Level("Lv1");
        object audios = NewWith(run, "AnimationAudios");
        Type clipType = run.Engine("UnityEngine.AudioClip");
        // The clips are built in this start's copy through AudioClip's non-public constructor and
        // are named clip0 and clip1.
        Array clips = Array.CreateInstance(clipType, 2);
        for (int i = 0; i < 2; i++)
        {
            object clip = Activator.CreateInstance(clipType, true);
            clipType.GetProperty("name").SetValue(clip, "clip" + i);
            clips.SetValue(clip, i);
        }
        Set(audios, "clips", clips);
        run.Do("wait 0.1");
        // Each 0.2 s wait lets the component act on the new index. The four indices give three
        // lines: 1 plays clip1, 0.5 and 0 between them play clip0 once, and -1 stops clip0.
        foreach (float index in new[] { 1f, 0.5f, 0f, -1f })
        {
            Set(audios, "playIndex", index);
            run.Do("wait 0.2");
        }
        Assert.Equal(new[] { "audio play: clip1", "audio play: clip0", "audio stop: clip0" },
            run.Record.Where(l => l.StartsWith("audio") && l.Contains("clip")));
    }
}
