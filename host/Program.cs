// The host: does Unity's part for the game. It registers the scene table, loads the first scene,
// runs frames and turns typed commands into a player's taps, drags and clicks.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    static readonly Assembly Game = typeof(GamePageManager).Assembly;

    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Boot();
        string line;
        while ((line = input.ReadLine()) != null && Execute(line)) { }
        StandIn.Quit();
        return 0;
    }

    /// <summary>Loads the first scene and runs its first frame.</summary>
    public static void Boot()
    {
        RegisterScenes();
        StandIn.LoadSceneNow("HomePage");
        StandIn.Step();
    }

    /// <summary>Runs one typed command; false once the player quits.</summary>
    public static bool Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        StandIn.Log("> " + line);
        if (line == "quit") return false;
        StandIn.Guard(() =>
        {
            try { Run(line); }
            catch (ArgumentException e) { StandIn.Log("host: " + e.Message); }
        });
        return true;
    }

    /// <summary>The scene table: each scene's root component type, and the facts of scene
    /// structure that no blank-scene rule gives.</summary>
    static void RegisterScenes()
    {
        StandIn.RegisterScene("HomePage", Game.GetType("HomeController"));
        StandIn.RegisterScene("Comic", Game.GetType("ComicManager"));
        StandIn.RegisterScene("Map", Game.GetType("MapController"));
        for (int i = 1; i <= 7; i++) StandIn.RegisterScene("Lv" + i, Game.GetType("Lv" + i + "Controller"));
        StandIn.RegisterPrefab("IapPopUp", Game.GetType("IapPopUp"));
        StandIn.RegisterPrefab("TakePhoto", Game.GetType("TakePhoto"));
        // Each level's UI holds the camera and map buttons, which its CommUIButtonController serves.
        for (int i = 1; i <= 7; i++) StandIn.RegisterSceneComponent("Lv" + i, "ui", Game.GetType("CommUIButtonController"));
        // Each level's finish button is the top-right Done, hidden until the level shows it.
        for (int i = 1; i <= 7; i++)
        {
            StandIn.RegisterSceneLink("Lv" + i, "ui/AnchorTopRight/DoneObj/Done", "ui/buttonFinish");
            StandIn.RegisterSceneObject("Lv" + i, "ui/AnchorTopRight/DoneObj/Done", false);
        }
        StandIn.RegisterSceneFact("Map", "Lv1Obj", "lvArmList[0]");
        StandIn.RegisterSceneFact("Map", "Lv2Obj", "lvArmList[1]");
        StandIn.RegisterSceneFact("Map", "Lv3Obj", "lvArmList[2]");
        StandIn.RegisterSceneFact("Map", "Lv4Obj", "lvArmList[3]");
        StandIn.RegisterSceneFact("Map", "Lv5Obj", "lvArmList[4]");
        StandIn.RegisterSceneFact("Map", "Lv6Obj", "lvArmList[5]");
        // The competition's armature (gymCompetetionArm) is Lv7Obj's own, the one its tap reads.
        StandIn.RegisterSceneFact("Map", "Lv7Obj", "gymCompetetionArm");
        StandIn.RegisterSceneFact("Map", "Lv7Obj", "lvArmList[6]");
        // Lv1's tool ticks are shown as each tool is done.
        StandIn.RegisterSceneObject("Lv1", "view/PzObj/pz1Tool/MildyWashTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv1", "view/PzObj/pz1Tool/SprinklerTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv1", "view/PzObj/pz1Tool/SteamMachineTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv1", "view/PzObj/pz2Tool/TweezersTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv1", "view/PzObj/pz2Tool/ApnTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv1", "view/PzObj/pz2Tool/CreamTool/RightSpr", false);
        // The salon's inspector lists and fields are the trays' tools, ticks and strands that Lv4View
        // and Lv4Ui also find by path; the four strands; the shampoo lathers; the curlers after the
        // first are saved unpickable; the ticks start hidden; each style list holds Item_1..Item_8
        // (the _9 art is the reset's).
        StandIn.RegisterSceneLink("Lv4", "view/PzObj", "view/pzTrans");
        StandIn.RegisterSceneLink("Lv4", "view/WoodTool/ToolObj", "view/toolsTrans");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz1Tool/ShampooTool/ShampooSpr", "view/useToolsTransList[0]");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz1Tool/SprinklerTool/SprinklerSpr", "view/useToolsTransList[1]");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz2Tool/BlowerTool/BlowerSpr", "view/useToolsTransList[2]");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz2Tool/CombTool/CombSpr", "view/useToolsTransList[3]");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler1Spr", "view/useToolsTransList[4]");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz3Tool/RebondingTool/RebondingSpr", "view/useToolsTransList[5]");
        StandIn.RegisterSceneLink("Lv4", "view/WoodTool/ToolObj/HairstyleTool/HairstyleSpr", "view/useToolsTransList[6]");
        StandIn.RegisterSceneLink("Lv4", "view/WoodTool/ToolObj/HighlightsTool/HighlightsSpr", "view/useToolsTransList[7]");
        StandIn.RegisterSceneLink("Lv4", "view/WoodTool/ToolObj/HairDyeTool/HairDyeSpr", "view/useToolsTransList[8]");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler1Spr", "view/hairCur1Trans");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler2Spr", "view/hairCur2Trans");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler3Spr", "view/hairCur3Trans");
        StandIn.RegisterSceneLink("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler4Spr", "view/hairCur4Trans");
        StandIn.RegisterSceneLink("Lv4", "view/CaracterObj/ani4", "view/backGirlArm");
        StandIn.RegisterSceneLink("Lv4", "view/CaracterObj/ani4", "view/blackGirlArm");
        StandIn.RegisterSceneLink("Lv4", "view/CaracterObj/ani4 (1)", "view/changeArm");
        StandIn.RegisterSceneLink("Lv4", "view/CaracterObj/ani4 (1)/slots/roll_straight_2/hair2Bc2d", "view/hairBc2dList[0]");
        StandIn.RegisterSceneLink("Lv4", "view/CaracterObj/ani4 (1)/slots/roll_straight_3/hair3Bc2d", "view/hairBc2dList[1]");
        StandIn.RegisterSceneLink("Lv4", "view/CaracterObj/ani4 (1)/slots/roll_straight_4/hair4Bc2d", "view/hairBc2dList[2]");
        StandIn.RegisterSceneLink("Lv4", "view/CaracterObj/ani4 (1)/slots/roll_straight_5/hair5Bc2d", "view/hairBc2dList[3]");
        StandIn.RegisterSceneLink("Lv4", "view/WoodTool/ToolObj/HairstyleTool/RightSpr", "ui/HeadStyleDoneObj");
        StandIn.RegisterSceneLink("Lv4", "view/WoodTool/ToolObj/HighlightsTool/RightSpr", "ui/HighLightsDoneObj");
        StandIn.RegisterSceneLink("Lv4", "view/WoodTool/ToolObj/HairDyeTool/RightSpr", "ui/HairDyeDoneObj");
        StandIn.RegisterSceneComponent("Lv4", "view/PzObj/pz1Tool/ShampooTool/ShampooSpr", Game.GetType("SpriteAddBubbleTool"));
        StandIn.RegisterSceneObject("Lv4", "view/PzObj/pz1Tool/ShampooTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/PzObj/pz1Tool/SprinklerTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/PzObj/pz2Tool/BlowerTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/PzObj/pz2Tool/CombTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/PzObj/pz3Tool/RebondingTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/WoodTool/ToolObj/HairstyleTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/WoodTool/ToolObj/HighlightsTool/RightSpr", false);
        StandIn.RegisterSceneObject("Lv4", "view/WoodTool/ToolObj/HairDyeTool/RightSpr", false);
        StandIn.RegisterSceneDisabled("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler2Spr", typeof(BoxCollider2D));
        StandIn.RegisterSceneDisabled("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler3Spr", typeof(BoxCollider2D));
        StandIn.RegisterSceneDisabled("Lv4", "view/PzObj/pz3Tool/HaircurlerTool/Haircurler4Spr", typeof(BoxCollider2D));
        StandIn.RegisterSceneListSize("Lv4", "view", "hairBc2dList", 4);
        foreach (string list in new[] { "hicons", "hcicons", "ticons" })
            for (int i = 1; i <= 8; i++) StandIn.RegisterSceneObject("Lv4", "ui/" + list + "/Item_" + i, true);
        // Lv2: each makeup tool paints the painter of its face part (the lipstick both lips); the
        // eye-shadow object is that part's painter; the girl's animator is on her armature, bigAni.
        // The tools wait off screen until a shade is picked, and no category starts ticked.
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/brow/brow/browRtp", "ui/browTool/painter");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/eyeline/eyeline/eyeLineRtp", "ui/eyelineTool/painter");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/eye_shadow/eye_shadow/eyeShadowRtp", "ui/eyeshadowTool/painter");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/eyelash/eyelash/eyeLashRtp", "ui/eyelashTool/painter");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/blusher/blusher/blusherRtp", "ui/blusherTool/painter");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/mouth_u/mouth_u/lipstickURtp", "ui/lipstickTool/painter");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/mouth_d/mouth_d/lipstickDRtp", "ui/lipstickTool/painter2");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni/slots/eye_shadow/eye_shadow/eyeShadowRtp", "ui/eShadowObj");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni", "ui/girlAnimator");
        StandIn.RegisterSceneLink("Lv2", "view/CaracterObj/bigAni", "view/girlArm");
        StandIn.RegisterSceneObject("Lv2", "ui/browTool", false);
        StandIn.RegisterSceneObject("Lv2", "ui/eyelineTool", false);
        StandIn.RegisterSceneObject("Lv2", "ui/eyeshadowTool", false);
        StandIn.RegisterSceneObject("Lv2", "ui/eyelashTool", false);
        StandIn.RegisterSceneObject("Lv2", "ui/blusherTool", false);
        StandIn.RegisterSceneObject("Lv2", "ui/lipstickTool", false);
        StandIn.RegisterSceneObject("Lv2", "ui/browDoneObj", false);
        StandIn.RegisterSceneObject("Lv2", "ui/eyeLinerDoneObj", false);
        StandIn.RegisterSceneObject("Lv2", "ui/eyeShadowDoneObj", false);
        StandIn.RegisterSceneObject("Lv2", "ui/lashDoneObj", false);
        StandIn.RegisterSceneObject("Lv2", "ui/blusherDoneObj", false);
        StandIn.RegisterSceneObject("Lv2", "ui/lipstickDoneObj", false);
        // Dress-up: each list holds the items Item_1..Item_12 (the _13 art is the default that a reset
        // puts back); the five category ticks start hidden.
        foreach (string list in new[] { "clothIcons", "dressIcons", "shoesIcons", "earingIcons", "headIcons" })
            for (int i = 1; i <= 12; i++) StandIn.RegisterSceneObject("Lv3", "ui/" + list + "/Item_" + i, true);
        foreach (string tick in new[] { "clothDoneObj", "dressDoneObj", "shoesDoneObj", "earingDoneObj", "headDoneObj" })
            StandIn.RegisterSceneObject("Lv3", "ui/" + tick, false);
        // Lv5's target fields are the targets that Lv5Ui finds by path; the scene saved their buttons
        // disabled (a target is armed by enabling its button).
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/TraningGame/BlueObj", "ui/blueBtn");
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/TraningGame/RedObj/RedBtn", "ui/redBtn");
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/TraningGame/RedObj/RedBtn/btn1", "ui/red1Btn");
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/TraningGame/RedObj/RedBtn/btn2", "ui/red2Btn");
        StandIn.RegisterSceneDisabled("Lv5", "ui/AnchorCenter/TraningGame/BlueObj/btn", typeof(Button));
        StandIn.RegisterSceneDisabled("Lv5", "ui/AnchorCenter/TraningGame/RedObj/RedBtn/btn1", typeof(Button));
        StandIn.RegisterSceneDisabled("Lv5", "ui/AnchorCenter/TraningGame/RedObj/RedBtn/btn2", typeof(Button));
        // Its windows and the red target's light are the ones that Lv5Ui dresses.
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/DifficultObj", "ui/difficultObj");
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/TraingTipObj", "ui/tipObj");
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/TimeObj", "ui/timeTrans");
        StandIn.RegisterSceneLink("Lv5", "ui/AnchorCenter/TraningGame/RedObj/RedBtn/Light", "ui/lightImg");
        // The competition's editor has an icon for each of its twelve moves.
        StandIn.RegisterSceneListSize("Lv7", "ui", "skillIconsList", 12);
        // The view turns the book that the UI opens; the editor's slots and play button are the
        // ones Lv7Ui dresses.
        StandIn.RegisterSceneLink("Lv7", "ui/bookObj", "view/af");
        for (int i = 1; i <= 6; i++)
            StandIn.RegisterSceneLink("Lv7", "ui/AnchorTop/AnimatorPlayPre/AnimatorPPBg/AnimatorIcon_" + (i - 1), "ui/skillIcon" + i);
        StandIn.RegisterSceneLink("Lv7", "ui/AnchorTop/AnimatorPlayPre/PlayBtn", "ui/EditorPlayBtn");
        // Lv6: no part starts ticked; each part's list holds Item_1..Item_12 (the _13 art is the
        // default that a reset puts back).
        foreach (string part in new[] { "chartlit", "decoration", "shoelace", "shoes", "wheels" })
        {
            StandIn.RegisterSceneObject("Lv6", "ui/" + part + "DoneObj", false);
            for (int i = 1; i <= 12; i++) StandIn.RegisterSceneObject("Lv6", "ui/" + part + "Icons/Item_" + i, true);
        }
    }

    static void Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait": StandIn.Run(Number(words[1])); break;
            case "tap": Tap(Find(words[1])); break;
            case "click": Click(Find(words[1])); break;
            case "drag": Drag(words); break;
            case "swipe": Swipe(Number(words[1]), Number(words[2])); break;
            case "type": Find(words[1]).GetComponent<Text>().text = string.Join(" ", words.Skip(2)); break;
            case "call": Call(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); break;
            case "prefs":
                foreach (var p in PlayerPrefs.All()) StandIn.Log("pref " + p.Key + " = " + p.Value);
                break;
            case "tree":
                foreach (GameObject root in words.Length > 1 ? new[] { Find(words[1]) } : StandIn.AllObjects().Where(g => g.transform.parent == null).ToArray())
                    Tree(root.transform, 0);
                break;
            default: StandIn.Log("unknown command: " + words[0]); break;
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>A live object by name, or by a path as GameObject.Find takes (or, when
    /// <paramref name="hidden"/> and none is live, a hidden one); the host makes nothing.</summary>
    static GameObject Find(string name, bool hidden = false)
    {
        Func<GameObject, bool> named = g => name.Contains("/") ? Path(g.transform).EndsWith(name.TrimStart('/')) : g.name == name;
        GameObject found = StandIn.AllObjects().FirstOrDefault(g => g.activeInHierarchy && named(g))
            ?? (hidden ? StandIn.AllObjects().FirstOrDefault(named) : null);
        if (found == null) throw new ArgumentException("no active object named " + name);
        return found;
    }

    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

    static Vector2 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static void Tap(GameObject go)
    {
        Vector2 at = Screen(go.transform.position);
        Input.SetPointer(at, true);
        StandIn.Step();
        Input.SetPointer(at, false);
        StandIn.Step();
    }

    static void Click(GameObject go)
    {
        if (!EventRunner.Click(go, Screen(go.transform.position))) StandIn.Log("nothing to click on " + go.name);
        StandIn.Step();
    }

    static void Drag(string[] words)
    {
        GameObject go = Find(words[1]);
        // The target may still be hidden when the drag starts, as a drop spot that opens once the
        // drag has brought it in.
        GameObject target = Find(words[2], true);
        Transform tip = words.Length > 3 && !char.IsDigit(words[3][0]) ? go.transform.Find(words[3]) : null;
        string last = words[words.Length - 1];
        float seconds = words.Length > 3 && char.IsDigit(last[0]) ? Number(last) : 0.5f;
        Vector2 start = Screen(go.transform.position);
        Vector2 offset = tip != null ? Screen(tip.position) - start : Vector2.zero;
        Input.SetPointer(start, true);
        EventRunner.Drag(go, start, Vector2.zero, 0);
        StandIn.Step();
        Vector2 at = start;
        // The end follows the target, which may be moving.
        for (int i = 1; i <= 10; i++) at = Move(go, at, start + (Screen(target.transform.position) - offset - start) * (i / 10f));
        int frames = (int)(seconds / StandIn.FrameTime);
        for (int i = 0; i < frames; i++)
        {
            double a = i * Math.PI / 4;
            at = Move(go, at, Screen(target.transform.position) - offset + new Vector2((float)Math.Cos(a), (float)Math.Sin(a)) * 8f);
        }
        Input.SetPointer(at, false);
        EventRunner.Drag(go, at, Vector2.zero, 2);
        StandIn.Step();
    }

    static Vector2 Move(GameObject go, Vector2 from, Vector2 to)
    {
        Input.SetPointer(to, true);
        EventRunner.Drag(go, to, to - from, 1);
        StandIn.Step();
        return to;
    }

    static void Swipe(float dx, float dy)
    {
        var start = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        Input.SetTouch(start, TouchPhase.Began);
        StandIn.Step();
        for (int i = 1; i <= 5; i++)
        {
            Input.SetTouch(start + new Vector2(dx, dy) * (i / 5f), TouchPhase.Moved);
            StandIn.Step();
        }
        Input.SetTouch(start + new Vector2(dx, dy), TouchPhase.Ended);
        StandIn.Step();
    }

    /// <summary>Runs a public handler that the scene wires in the inspector, on the live component
    /// of that type.</summary>
    static void Call(string target, string arg)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        Component c = StandIn.AllObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(x => x.GetType().Name == typeName);
        if (c == null) throw new ArgumentException("no live " + typeName);
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
        if (m == null) throw new ArgumentException(typeName + " has no public " + method);
        object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
        StandIn.Guard(() => m.Invoke(c, args));
        StandIn.Step();
    }

    static object Convert(string arg, Type type)
    {
        if (type == typeof(string)) return arg;
        if (type == typeof(int)) return int.Parse(arg, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return Number(arg);
        if (type == typeof(bool)) return bool.Parse(arg);
        GameObject go = Find(arg);
        if (type == typeof(GameObject)) return go;
        return go.GetComponent(type);
    }

    static void Tree(Transform t, int depth)
    {
        SpriteRenderer sr = t.GetComponents<SpriteRenderer>().FirstOrDefault();
        Image img = t.GetComponents<Image>().FirstOrDefault();
        Sprite s = sr != null ? sr.sprite : img != null ? img.sprite : null;
        // A skeleton's part shows the texture of its image or mesh attachment.
        Texture part = t.GetComponents<Bones2D.SpriteFrame>().Select(f => f.texture).Concat(t.GetComponents<Bones2D.SpriteMesh>().Select(m => m.texture)).FirstOrDefault(x => x != null);
        string shown = s != null ? s.name : part != null ? part.name : null;
        StandIn.Log(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + (shown != null ? " [" + shown + "]" : ""));
        foreach (Transform c in t) Tree(c, depth + 1);
    }
}
