/*
 * Runs a hair-salon level as a fixed chain of steps: shampoo, shower, blower, comb, curlers and
 * rebonding are dragged from trays, and hairstyle, highlights and dye are then chosen through the
 * UI. Each tool's trigger callback raises a flag in m_toolsTriggerList. The drag callbacks and
 * OnUp read and clear those flags and advance the shared clipValue progress. When progress reaches
 * 1, a completion sequence runs (check mark, GOStar, tray flight) and calls UnlockStep to reveal
 * the next tool. LockStep keeps every tool from a given HairStep onward locked. After rebonding,
 * placed curlers are taken off by tapping hair strips in OnDown, and the menu handlers write
 * hairstyle paths, colour paths and hue/saturation values into MainRole and the hair materials.
 */
using Bones2D;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Lv4View : CommonViewManager
{
    /// <summary>
    /// Bar holding the HairstyleTool, HighlightsTool and HairDyeTool children, which are looked up
    /// by relative path. ToolFly sends it to (-1,-5.5,0) when a menu tool is picked or dropped, and
    /// to (0.63,-5.5,0) when that step completes or the bar is first brought in.
    /// </summary>
    public Transform toolsTrans;
    /// <summary>
    /// 0 ps 1 、水 2 风 3 梳子 4 发卷 5 烫头 6 发型 7 高光 8 染发
    /// </summary>
    public List<Transform> useToolsTransList;
    /// <summary>
    /// 0表示洗发水 1表示水管 2表示吹风机 3表示梳子 4表示发卷 5表示烫发 6表示造型 7表示高光 8染发
    /// </summary>
    public List<Collider2D> triggerBc2dList;
    /// <summary>
    /// Colliders on the tappable hair strips. PreLoad turns them off, the rebonding finish turns
    /// them on, and OnHairCurlerChange switches off the entry at m_hairCurCount when a curler
    /// lands.
    /// </summary>
    public List<Collider2D> hairBc2dList;
    /// <summary>
    /// One flag per tool index, raised through a ref argument by the trigger callbacks attached in
    /// ToolListener. It is lowered by the handler that consumes it: OnHairCurlerChange,
    /// OnRebondingChange, DealComb or one of the three menu-tool handlers. OnBlowerChange only
    /// reads its flag.
    /// </summary>
    private bool[] m_toolsTriggerList;
    private bool[] m_hairTriggerList;//拉头发的触发器

    public Armature backGirlArm;

    /// <summary>
    /// Progress of the current dragged step, normally 0 to 1, shared by every step and passed to
    /// the UI progress bar. Each dragged step sets it back to 0 in its completion path, so the next
    /// step starts from empty.
    /// </summary>
    private float clipValue = 0;
    /// <summary>
    /// Reassigned in PreLoad and put on the shampoo's renderer once lathering reaches 1.
    /// </summary>
    public Sprite bubbleSpr;

    /// <summary>
    /// true表示向左 false表示向右
    /// </summary>
    private bool m_isLeft;

    /// <summary>
    /// Hair pieces whose y scale the blower sets to -1 while it is left of x = 0. Every end of
    /// blowing restores them to (1,1,1).
    /// </summary>
    public List<Transform> hairMirrorList;
    

    /// <summary>
    /// Parent for curlers once they are placed. Its child count is the number still on the head.
    /// OnDown takes child 0 whenever a strip is tapped, so an empty saveTrans marks the end of
    /// curler removal.
    /// </summary>
    public Transform saveTrans;

    /// <summary>
    /// Temporary parent for the rebonding tool while it moves over the head. Its Smoke child is
    /// shown during heating, and the whole object is hidden when heating ends.
    /// </summary>
    public Transform rebondingRootTrans;

    /// <summary>
    /// Number of curlers placed so far, 0 to 4. For the next curler it picks the strip collider,
    /// the landing spot, the straight_N slot (count + 2) and the girl_back_straightN animation
    /// (count + 1).
    /// </summary>
    private int m_hairCurCount = 0;

    public GameObject ob1;
    public GameObject ob2;
    /// <summary>
    /// Shown only while BgChangeAni runs after the last curler has been removed.
    /// </summary>
    public SpriteRenderer wSr;
    public Sprite oldHairSpr;
    public SpriteRenderer hairIconSpr;
    public SpriteRenderer hairColorSpr;

    public Armature blackGirlArm;
    public Transform pzTrans;
    public SpriteRenderer waterSr;
    /// <summary>
    /// Alpha of this layer rises with blower progress and falls by 0.01 per counted comb stroke.
    /// The comb step ends when it reaches 0.
    /// </summary>
    private SpriteRenderer _dySr;
    public GameObject windLObj;
    public GameObject windRObj;
    /// <summary>
    /// Handles for the looping dryer and water sounds; null or empty means no loop is playing.
    /// Every start path checks this first, so a second loop is never started on top of a running
    /// one.
    /// </summary>
    private string m_dryLoopId;
    private string m_waterLoopId;

    public Transform hairCur1Trans;
    public Transform hairCur2Trans;
    public Transform hairCur3Trans;
    public Transform hairCur4Trans;
    /// <summary>
    /// Curler whose trigger fired most recently, written by reference from the shared curler
    /// callback. It is read by OnHairCurlerChange.
    /// </summary>
    private Transform m_droppedCurlerTrans;

    public GameObject gzObj;


    /// <summary>
    /// Five hint positions whose x runs left to right from -1.15 to 1. Three of them equal the
    /// recoverPos values used in OnDown.
    /// </summary>
    private List<Vector3> m_fingerScaleList;


    /// <summary>
    /// hairPs plays when blowing completes. hhairPs plays on each highlight choice and when a dye's
    /// front colour texture has loaded.
    /// </summary>
    public ParticleSystem hairPs;
    public ParticleSystem hhairPs;

    /// <summary>
    /// aPath1 and aPath2 are one-time voice-line latches read in OnAddBubblesChange and Rebonding.
    /// Nothing in this class sets them back to false.
    /// </summary>
    public bool aPath1;
    public bool aPath2;
    public bool aPath3;
    public bool aPath4;
    public bool aPath5;

    public List<MeshRenderer> hairjuanSprList;
    /// <summary>
    /// Shown for one second at (-0.35, 10.3, 0) when the highlights tool is dropped.
    /// </summary>
    public GameObject tmObj;

    private SpriteRenderer _bgSr;
    private SpriteRenderer _toolSr;
    private SpriteRenderer _hairStyleSr;
    private SpriteRenderer _hairStyleToolSr;
    private SpriteRenderer _hairStyleRightSr;
    private SpriteRenderer _highLightSr;
    private SpriteRenderer _highLightToolSr;
    private SpriteRenderer _highLightRightSr;
    private SpriteRenderer _hairDyeSr;
    private SpriteRenderer _hairDyeToolSr;
    private SpriteRenderer _hairDyeRightSr;

    private SpriteRenderer _pz1Sr;
    private SpriteRenderer _pz2Sr;
    private SpriteRenderer _pz3Sr;

    private SpriteRenderer _shampooSr;
    private SpriteRenderer _shampooRightSr;
    private SpriteRenderer _sprinklerSr;
    private SpriteRenderer _sprinklerRightSr;
    private SpriteRenderer _blowerSr;
    private SpriteRenderer _blowerRightSr;
    private SpriteRenderer _combSr;
    private SpriteRenderer _combRightSr;
    private SpriteRenderer _haircurler1Sr;
    private SpriteRenderer _haircurler2Sr;
    private SpriteRenderer _haircurler3Sr;
    private SpriteRenderer _haircurler4Sr;
    private SpriteRenderer _haircurler5Sr;
    private SpriteRenderer _haircurlerRightSr;
    private SpriteRenderer _rebondingSr;
    private SpriteRenderer _rebondingRightSr;
    private SpriteRenderer _rebondingRedSr;
    private SpriteRenderer _haircurler2RightSr;
    /// <summary>
    /// Local comb position at the previous check. It starts as the zero vector, so the first check
    /// measures from the origin.
    /// </summary>
    private Vector3 combOldV;
    /// <summary>
    /// The ani4 (1) object. Its Armature colour is set to white when a curler lands, if it is not
    /// white already.
    /// </summary>
    private GameObject _changeArmObj;
    /// <summary>
    /// Roll objects under ani4 (1) for slot suffixes 2 to 5, held at indices 0 to 3.
    /// OnHairCurlerChange shows one per placed curler, and OnDown hides it again when its strip is
    /// tapped.
    /// </summary>
    private List<GameObject> _rollObjList;
    /// <summary>
    /// Straight slots under ani4 for suffixes 2 to 5, held at indices 0 to 3 and hidden one by one
    /// as curlers are placed.
    /// </summary>
    private List<GameObject> _straightObjList;
    /// <summary>
    /// False until the rebonding finish sets it, and OnDown ignores strip taps while it is false.
    /// Nothing in this class sets it back.
    /// </summary>
    private bool _strandTapsOpen;
    /// <summary>
    /// Armature whose roll and straight slots are repositioned and given new images when rebonding
    /// starts.
    /// </summary>
    public Armature changeArm;
    /// <summary>
    /// Colour texture set used by OnHairDyeClick, starting at 1. Only OnHeadStyleClick changes it,
    /// and only for menu items that have an Icon child.
    /// </summary>
    private int m_colorSetIndex = 1;

    /// <summary>
    /// Prepares the view before StartUp. BindController has to run before the sprite assignments,
    /// because the private renderer fields are assigned only there and are null until then. Strip
    /// colliders start disabled, highlights start at hue 0 and saturation 1, and the front
    /// hairstyle starts at set 9.
    /// </summary>
    public override void PreLoad()
    {
        PreLoadByCloth();
        PreLoadByMakeUp();
        ResetSoundCount();
        
        BindController();
        
        _bgSr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/bg.png", ResManager.AssetPath.StreamingAssets).sprite;

        // SpriteRenderer.size only takes effect when the renderer's draw mode is Sliced or Tiled;
        // it sets the bar's drawn width and height to 1.3 by 5.
        _toolSr.GetComponent<SpriteRenderer>().size = new Vector2(1.3f,5f);
        _hairStyleSr.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/hairstyle.png", ResManager.AssetPath.StreamingAssets).sprite;
        _hairStyleToolSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _hairStyleRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        

        _highLightToolSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _highLightRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        _hairDyeToolSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _hairDyeRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        _shampooSr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/xifashui.png", ResManager.AssetPath.StreamingAssets).sprite;
        _shampooRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        _sprinklerSr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/shower_head.png", ResManager.AssetPath.StreamingAssets).sprite;
        _sprinklerRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        _blowerSr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/drier.png", ResManager.AssetPath.StreamingAssets).sprite;
        _blowerRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        _combSr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/shuzi.png", ResManager.AssetPath.StreamingAssets).sprite;
        _combRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        _haircurler1Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/rollroll.png", ResManager.AssetPath.StreamingAssets).sprite;
        _haircurler2Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/rollroll.png", ResManager.AssetPath.StreamingAssets).sprite;
        _haircurler3Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/rollroll.png", ResManager.AssetPath.StreamingAssets).sprite;
        _haircurler4Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/rollroll.png", ResManager.AssetPath.StreamingAssets).sprite;
        _haircurlerRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        _rebondingSr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/tang.png", ResManager.AssetPath.StreamingAssets).sprite;
        _rebondingRightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

        // BindController binds this field to the same RightSpr object as _haircurlerRightSr, so
        // that check sprite is assigned twice.
        _haircurler2RightSr.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
        _pz1Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/panzi.png", ResManager.AssetPath.StreamingAssets).sprite;
        _pz2Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/panzi.png", ResManager.AssetPath.StreamingAssets).sprite;
        _pz3Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/panzi.png", ResManager.AssetPath.StreamingAssets).sprite;


        bubbleSpr = ResManager.Instance.GetAsset("CTW0022/Lv4/xifashui.png", ResManager.AssetPath.StreamingAssets).sprite;

        waterSr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/hairwater.png", ResManager.AssetPath.StreamingAssets).sprite;

        _dySr.sprite = ResManager.Instance.GetAsset("CTW0022/Lv4/hairweed.png", ResManager.AssetPath.StreamingAssets).sprite;

        // Strip colliders stay off until the rebonding finish turns them on.
        foreach (Collider2D sc2d in hairBc2dList)
        {
            sc2d.enabled = false;
        }
        // Writes hue 0 and saturation 1 to MainRole and, when hairMt exists, to the materials, so
        // highlights start from the same values the reset button uses.
        OnHighLightsResetClick();

        // The front hairstyle starts at set 9, the set that both reset methods restore.
        LoadOrReplaceTex("CTW0022/Lv4/hairstyle/front/hairstyle_front_9.png", frontHc, t =>
        {
        });
        GameManager.Instance.canClick = true;
        // With the counter at 0, RandomPlaySound first plays a voice line on the fourth choice.
        m_soundCount = 0;

    }

    private void OnDestroy()
    {
        // Called when the view object is destroyed; every sprite set in PreLoad came through
        // ResManager.
        ResManager.Instance.DisposeAll(false);
    }


    /// <summary>
    /// Looks up every private renderer and object by a fixed hierarchy path. Transform.Find returns
    /// null for a missing path, so a renamed child makes the following GetComponent or .gameObject
    /// throw.
    /// </summary>
    public override void BindController()
    {
        _bgSr = transform.Find("BgObj/BgSpr").GetComponent<SpriteRenderer>();
        _toolSr = transform.Find("WoodTool/ToolObj").GetComponent<SpriteRenderer>();

        _hairStyleSr = transform.Find("WoodTool/ToolObj/HairstyleTool/HairstyleSpr").GetComponent<SpriteRenderer>();
        _hairStyleToolSr = transform.Find("WoodTool/ToolObj/HairstyleTool").GetComponent<SpriteRenderer>();
        _hairStyleRightSr = transform.Find("WoodTool/ToolObj/HairstyleTool/RightSpr").GetComponent<SpriteRenderer>();

        _highLightSr = transform.Find("WoodTool/ToolObj/HighlightsTool/HighlightsSpr").GetComponent<SpriteRenderer>();
        _highLightToolSr = transform.Find("WoodTool/ToolObj/HighlightsTool").GetComponent<SpriteRenderer>();
        _highLightRightSr = transform.Find("WoodTool/ToolObj/HighlightsTool/RightSpr").GetComponent<SpriteRenderer>();

        _hairDyeSr = transform.Find("WoodTool/ToolObj/HairDyeTool/HairDyeSpr").GetComponent<SpriteRenderer>();
        _hairDyeToolSr = transform.Find("WoodTool/ToolObj/HairDyeTool").GetComponent<SpriteRenderer>();
        _hairDyeRightSr = transform.Find("WoodTool/ToolObj/HairDyeTool/RightSpr").GetComponent<SpriteRenderer>();

        _shampooSr = transform.Find("PzObj/pz1Tool/ShampooTool/ShampooSpr").GetComponent<SpriteRenderer>();
        _shampooRightSr = transform.Find("PzObj/pz1Tool/ShampooTool/RightSpr").GetComponent<SpriteRenderer>();
        _sprinklerSr = transform.Find("PzObj/pz1Tool/SprinklerTool/SprinklerSpr").GetComponent<SpriteRenderer>();
        _sprinklerRightSr = transform.Find("PzObj/pz1Tool/SprinklerTool/RightSpr").GetComponent<SpriteRenderer>();

        _blowerSr = transform.Find("PzObj/pz2Tool/BlowerTool/BlowerSpr").GetComponent<SpriteRenderer>();
        _blowerRightSr = transform.Find("PzObj/pz2Tool/BlowerTool/RightSpr").GetComponent<SpriteRenderer>();
        _combSr = transform.Find("PzObj/pz2Tool/CombTool/CombSpr").GetComponent<SpriteRenderer>();
        _combRightSr = transform.Find("PzObj/pz2Tool/CombTool/RightSpr").GetComponent<SpriteRenderer>();

        _haircurler1Sr = transform.Find("PzObj/pz3Tool/HaircurlerTool/Haircurler1Spr").GetComponent<SpriteRenderer>();
        _haircurler2Sr = transform.Find("PzObj/pz3Tool/HaircurlerTool/Haircurler2Spr").GetComponent<SpriteRenderer>();
        _haircurler3Sr = transform.Find("PzObj/pz3Tool/HaircurlerTool/Haircurler3Spr").GetComponent<SpriteRenderer>();
        _haircurler4Sr = transform.Find("PzObj/pz3Tool/HaircurlerTool/Haircurler4Spr").GetComponent<SpriteRenderer>();
        _haircurlerRightSr = transform.Find("PzObj/pz3Tool/HaircurlerTool/RightSpr").GetComponent<SpriteRenderer>();

        _rebondingSr = transform.Find("PzObj/pz3Tool/RebondingTool/RebondingSpr").GetComponent<SpriteRenderer>();
        _rebondingRightSr = transform.Find("PzObj/pz3Tool/RebondingTool/RightSpr").GetComponent<SpriteRenderer>();
        _rebondingRedSr = transform.Find("PzObj/pz3Tool/RebondingTool/RebondingSpr/reb").GetComponent<SpriteRenderer>();

        // Same path as _haircurlerRightSr above.
        _haircurler2RightSr = transform.Find("PzObj/pz3Tool/HaircurlerTool/RightSpr").GetComponent<SpriteRenderer>();
        _pz1Sr = transform.Find("PzObj/pz1Tool/pzSr").GetComponent<SpriteRenderer>();
        _pz2Sr = transform.Find("PzObj/pz2Tool/pzSr").GetComponent<SpriteRenderer>();
        _pz3Sr = transform.Find("PzObj/pz3Tool/pzSr").GetComponent<SpriteRenderer>();

        // waterSr is public but reassigned here, so any value set in the Inspector is replaced by
        // the renderer under ani4.
        waterSr = transform.Find("CaracterObj/ani4/slots/waterSr").GetComponent<SpriteRenderer>();
        _dySr = transform.Find("CaracterObj/ani4/slots/dySr").GetComponent<SpriteRenderer>();

        // The roll list below comes from ani4 (1) and the straight list from ani4. Both are
        // indexed 0 to 3 for slot suffixes 2 to 5, so the same index pairs the two layers.
        _changeArmObj = transform.Find("CaracterObj/ani4 (1)").gameObject;

        _rollObjList = new List<GameObject>();
        _rollObjList.Clear();
        _rollObjList.Add(transform.Find("CaracterObj/ani4 (1)/slots/roll_straight_2/roll_straight_2").gameObject);
        _rollObjList.Add(transform.Find("CaracterObj/ani4 (1)/slots/roll_straight_3/roll_straight_3").gameObject);
        _rollObjList.Add(transform.Find("CaracterObj/ani4 (1)/slots/roll_straight_4/roll_straight_4").gameObject);
        _rollObjList.Add(transform.Find("CaracterObj/ani4 (1)/slots/roll_straight_5/roll_straight_5").gameObject);

        _straightObjList = new List<GameObject>();
        _straightObjList.Clear();
        _straightObjList.Add(transform.Find("CaracterObj/ani4/slots/roll_straight_2").gameObject);
        _straightObjList.Add(transform.Find("CaracterObj/ani4/slots/roll_straight_3").gameObject);
        _straightObjList.Add(transform.Find("CaracterObj/ani4/slots/roll_straight_4").gameObject);
        _straightObjList.Add(transform.Find("CaracterObj/ani4/slots/roll_straight_5").gameObject);
    }
    /// <summary>
    /// Fills m_fingerScaleList with five positions. The list stays null until this runs.
    /// </summary>
    private void PreLoadData()
    {
        m_fingerScaleList = new List<Vector3>();
        m_fingerScaleList.Clear();
        m_fingerScaleList.Add(new Vector3(-1.15f, 1.46f, 0));
        m_fingerScaleList.Add(new Vector3(-0.7f, 1.78f, 0));
        m_fingerScaleList.Add(new Vector3(-0.15f, 1.98f, 0));
        m_fingerScaleList.Add(new Vector3(0.4f, 1.75f, 0));
        m_fingerScaleList.Add(new Vector3(1f, 1.6f, 0));
    }

    /// <summary>
    /// Writes default hairstyle and colour paths and sets all four hue and saturation values to 1
    /// on MainRole. It does nothing when there is no MainRole instance.
    /// </summary>
    private void ResetHairUp()
    {
        MainRole mr = MainRole.Instance;
        if (null != mr)
        {
            mr.headStyle1Path = "C19_HairUp/C19_UI_Change_Hair/head1_hair9.png";
            mr.headStyle2Path = "C19_HairUp/C19_UI_Change_Hair/head2_hair1.png";
            mr.headStyle3Path = "C19_HairUp/C19_UI_Change_Hair/head3_hair1.png";
            mr.headColorPath1 = "C19_HairUp/C19_HairColor/C19_HairColor1/xxxx.png";
            mr.headColorPath2 = "C19_HairUp/C19_HairColor/C19_HairColor2/xxxx.png";
            mr.headColorPath3 = "C19_HairUp/C19_HairColor/C19_HairColor3/xxxx.png";
            mr.headS = 1f;
            mr.headH = 1f;

            mr.headColorS = 1f;
            mr.headColorH = 1f;
        }
    }


    /// <summary>
    /// Puts the image at MainRole.assPath on blackGirlArm's back_ass slot, and skips the load when
    /// the path is null or empty.
    /// </summary>
    private void PreLoadByBlackCloth()
    {
        MainRole mr = MainRole.Instance;
        if (!string.IsNullOrEmpty(mr.assPath))
        {

            LoadT2DReplaceFrame(mr.assPath, blackGirlArm, "back_ass");
        }
    }
    /// <summary>
    /// Runs the opening chain. First the guide plays, then the character's parent moves to
    /// (0,-2.5,0) over one second, then the tray flies in. Tools are locked, trigger flags
    /// allocated and listeners attached only after the tray arrives, so no drag or trigger listener
    /// exists during the intro.
    /// </summary>
    public override void StartUp()
    {
        Lv4Controller.Instance.ui.Lv4Guid1(() =>
        {
            Lv4Controller.Instance.ui.OverPlayCoatch();
            Transform targetTrans = backGirlArm.transform.parent;
            targetTrans.DOLocalMove(new Vector3(0, -2.5f, 0), 1f).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("Tools/fly");
                // The tray target is the origin here. Later completions send it to x = 8, 16 and
                // 24 as the first, second and third trays finish.
                ToolFly(pzTrans, Vector3.zero, () =>
               {
                   // Locks from the sprinkler onward, which leaves the shampoo as the first usable
                   // tool.
                   LockStep(HairStep.Sprinkler);
                   // InitTrigger must come before any ToolListener callback fires, because those
                   // callbacks pass elements of m_toolsTriggerList by ref and the array is created
                   // here.
                   InitTrigger();
                   ToolDragListener();
                   ToolListener();
               });
            });
        });
    }

    
    /// <summary>
    /// OnEnable and OnDisable add and remove the same two Messenger handlers, so repeated enabling
    /// and disabling keeps one registration at a time.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("LV_FINISH", PlayFinishPs);
        Messenger.AddListener("EVENT_POPUP", FingerAbout);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener("LV_FINISH", PlayFinishPs);
        Messenger.RemoveListener("EVENT_POPUP", FingerAbout);
    }

    /// <summary>
    /// On a popup event the hint finger's DOTween tweens are killed before it is hidden, so none
    /// keeps moving it while it is inactive.
    /// </summary>
    private void FingerAbout()
    {
        finger.DOKill();
        finger.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every touch release runs all five drop handlers. Each checks its own flag in
    /// m_toolsTriggerList and does nothing unless a trigger has been reported for that tool since
    /// its last run.
    /// </summary>
    private void OnUp(SpriteLayerInputManager.TouchEvent evt)
    {
        OnHairCurlerChange();
        OnRebondingChange();
        OnHeadStyleChange();
        OnHighLightsChange();
        OnHairDyeChange();
    }
    /// <summary>
    /// Handles presses in two parts. A press on a menu-tool icon flies the bar away and opens that
    /// menu. Once _strandTapsOpen is true, a press on an object whose name contains "hair" uncovers
    /// that strip by taking a curler off the head.
    /// </summary>
    private void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if (null == evt.pressObject)
        {
            return;
        }
        if (evt.pressObject.name.Equals("HairstyleSpr"))
        {
            AudioManager.Instance.PlaySoundEffect("Tools/comm_pick");
            Transform targetTrans = useToolsTransList[6];
            // Turns off the picked tool's BoxCollider2D; the matching Compelete method turns it
            // back on.
            targetTrans.GetComponent<BoxCollider2D>().enabled = false;
            // The bar goes to (-1,-5.5,0) while a menu is open; the matching Compelete method
            // sends it back to (0.63,-5.5,0).
            ToolFly(toolsTrans, new Vector3(-1, -5.5f, 0), () =>
             {
                 Lv4Controller.Instance.ui.OnHairStyleSelect();
             });
        }
        else if (evt.pressObject.name.Equals("HighlightsSpr"))
        {
            AudioManager.Instance.PlaySoundEffect("Tools/comm_pick");
            Transform targetTrans = useToolsTransList[7];
            targetTrans.GetComponent<BoxCollider2D>().enabled = false;
            ToolFly(toolsTrans, new Vector3(-1, -5.5f, 0), () =>
            {
                Lv4Controller.Instance.ui.OnHighLightsSelect();
            });
        }
        else if (evt.pressObject.name.Equals("HairDyeSpr"))
        {
            AudioManager.Instance.PlaySoundEffect("Tools/comm_pick");
            Transform targetTrans = useToolsTransList[8];
            targetTrans.GetComponent<BoxCollider2D>().enabled = false;
            ToolFly(toolsTrans, new Vector3(-1, -5.5f, 0), () =>
            {
                Lv4Controller.Instance.ui.OnHairDyeSelect();
            });
        }

        #region 头发部分
        // Hair strip taps only count after rebonding finishes, because that is where
        // _strandTapsOpen is set to true. Before that, taps on the tool icons above are the only ones handled.
        if (!_strandTapsOpen)
        {
            return;
        }

        string name = evt.pressObject.name;
        if (!name.Contains("hair"))
        {
            return;
        }

        FingerScaleByOne(Vector3.zero,false);
        AudioManager.Instance.PlaySoundEffect("Tools/comm_pick");
        // All strip colliders go off at once, so no other strip can be tapped while this one
        // animates. The tween callback turns them back on if curlers remain.
        foreach (Collider2D c2d in hairBc2dList)
        {
            c2d.enabled = false;
        }
        Vector3 recoverPos = Vector3.zero;
        Vector3 moveToPos = Vector3.zero;
        Vector3 moveToAngles = Vector3.zero;
        string waveAnim = string.Empty;
        // slotIndex 2..5 matches the straight_N, wave_N and roll_straight_N slot suffixes.
        // slotIndex - 2 gives the 0..3 index into _rollObjList. An unknown name leaves slotIndex
        // at 2 and all vectors at zero.
        int slotIndex = 2;
        switch (name)
        {
            case "hair2Bc2d":
                recoverPos = new Vector3(-0.15f, 1.98f, 0f);
                moveToPos = new Vector3(1.5f, 0, 0);
                // Euler angles for DOLocalRotate: (0,0,-38) tilts the curler 38° clockwise as it
                // flies off.
                moveToAngles = new Vector3(0, 0, -38);
                waveAnim = "girl_back_wave1";
                slotIndex = 2;
                break;
            case "hair3Bc2d":
                recoverPos = new Vector3(-0.15f, 1.98f, 0);
                moveToPos = new Vector3(1.538f, 0.08f, 0);
                moveToAngles = Vector3.zero;
                waveAnim = "girl_back_wave2";
                slotIndex = 3;
                break;
            case "hair4Bc2d":
                recoverPos = new Vector3(0.4f, 1.75f, 0);
                moveToPos = new Vector3(1.58f, -0.12f, 0);
                // 38 + 14 = 52 degrees about z, counter-clockwise, the opposite direction from the
                // -38 used for the first strip.
                moveToAngles = new Vector3(0, 0, 38 + 14);
                waveAnim = "girl_back_wave3";
                slotIndex = 4;
                break;
            case "hair5Bc2d":
                recoverPos = new Vector3(1f, 1.6f, 0);
                moveToPos = new Vector3(1.5f, -0.25f, 0f);
                moveToAngles = Vector3.zero;
                waveAnim = "girl_back_wave4";
                slotIndex = 5;
                break;
            default:
                break;
        }
        // The tapped strip's parent object is hidden, and nothing here shows it again.
        evt.pressObject.transform.parent.gameObject.SetActive(false);
        // Child 0 is taken whichever strip was tapped. Reparenting appends to the end of the child
        // list, so the earliest curler still on the head is the one that flies off. Moving it
        // under HaircurlerTool lowers saveTrans.childCount by one, which the tween callback uses
        // to detect the last curler.
        if (saveTrans.childCount > 0)
        {
            Transform targetTrans = saveTrans.GetChild(0);
            // The position is set while the curler is still under saveTrans. Assigning parent then
            // keeps its world position, so it starts where recoverPos puts it in saveTrans's space
            // and tweens to moveToPos in HaircurlerTool's space.
            targetTrans.localPosition = recoverPos;
            targetTrans.gameObject.SetActive(true);
            targetTrans.parent = pzTrans.Find("pz3Tool/HaircurlerTool");
            // For an unrecognised strip name, slotIndex stays at 2, so this hides index 0.
            _rollObjList[slotIndex - 2].SetActive(false);
            transform.Find("CaracterObj/ani4/slots/straight_" + slotIndex).gameObject.SetActive(true);
            // The strip's wave animation plays on blackGirlArm's Animator while the curler flies
            // off.
            blackGirlArm.GetComponent<Animator>().Play(waveAnim);

            AudioManager.Instance.PlaySoundEffect("Tools/pc");
            targetTrans.transform.DOLocalMove(moveToPos, 1);
            targetTrans.transform.DOLocalRotate(moveToAngles, 1).OnComplete(() =>
           {
               transform.Find("CaracterObj/ani4/slots/straight_" + slotIndex).gameObject.SetActive(false);
               transform.Find("CaracterObj/ani4 (1)/slots/wave_" + slotIndex + "/wave_show").gameObject.SetActive(true);
               // Order 33 is the sorting order every finished tool gets when it returns to its
               // tray.
               targetTrans.GetComponent<SpriteRenderer>().sortingOrder = 33;
               if (saveTrans.childCount <= 0)
               {
                   pzTrans.Find("pz3Tool/HaircurlerTool/RightSpr").gameObject.SetActive(true);
                   AudioManager.Instance.PlaySoundEffect("Tools/gou");
                   var ui = Lv4Controller.Instance.ui;
                   ui.GOStar(() =>
                   {
                       AudioManager.Instance.PlaySoundEffect("Tools/fly");
                       // After the last curler: the tray flies to x = 24, the background changes
                       // while wSr is shown, and then the bar flies to (0.63,-5.5,0) and the star
                       // progress is shown.
                       ToolFly(pzTrans, new Vector3(24 + 0, 0, 0), () =>
                       {
                            wSr.gameObject.SetActive(true);
                           BgChangeAni(ob1, ob2, wSr, () =>
                            {
                                wSr.gameObject.SetActive(false);
                                AudioManager.Instance.PlaySoundEffect("Tools/fly");
                                ToolFly(toolsTrans, new Vector3(0.63f, -5.5f, 0), () =>
                                {
                                    AudioManager.Instance.PlaySoundEffect("Tools/hair6");
                                    ui.ShowStarProgress(true);
                                });
                            });
                       });
                   });
               }
               else
               {
                   // Otherwise the strips that still hold a curler can be tapped again, in any
                   // order; the ones already uncovered are hidden.
                   if (saveTrans.childCount - 1 >= 0)
                   {
                       foreach (Collider2D c2d in hairBc2dList)
                       {
                           c2d.enabled = true;
                       }
                   }
               }
           });
           
        }
        #endregion
    }



    /// <summary>
    /// 解锁下一个步骤
    /// </summary>
    /// <param name="rootTrans"></param>
    /// <param name="stepDoneName"></param>
    /// <param name="sr"></param>
    private void UnlockStep(Transform rootTrans, string stepDoneName, SpriteRenderer sr, HairStep curStep, HairStep nextStep = HairStep.None)
    {
        bool isDone = rootTrans.Find(stepDoneName).gameObject.activeSelf;
        if (isDone)
        {
            ParticleSystem ps = sr.transform.parent.GetComponent<ParticleSystem>();
            // The reveal only runs when the tool's parent has a ParticleSystem and sr is not yet
            // white. Every step case below whitens sr, so calling UnlockStep again for the same
            // tool skips the animation and only relocks.
            if (null != ps && sr.color != Color.white)
            {
                ps.Play();
                AudioManager.Instance.PlaySoundEffect("Tools/unlock_gift");
                // Squash-and-stretch on the tool's parent, using the y scale for both axes. With a
                // y scale of 0.5 it goes to (0.55,0.45), then (0.45,0.55), then back to (0.5,0.5),
                // over 0.15, 0.2 and 0.15 seconds.
                float tempLocalScaleY = sr.transform.parent.localScale.y;
                Sequence q = DOTween.Sequence();
                q.Append(sr.transform.parent.DOScale(new Vector3(tempLocalScaleY + 0.05f, tempLocalScaleY - 0.05f, 1f), 0.15f));
                q.Append(sr.transform.parent.DOScale(new Vector3(tempLocalScaleY-0.05f, tempLocalScaleY + 0.05f, 1f), 0.2f));
                q.Append(sr.transform.parent.DOScale(new Vector3(tempLocalScaleY, tempLocalScaleY, 1f), 0.15f));
                q.Play();
                q.OnComplete(() =>
                {
                    switch (curStep)
                    {
                        case HairStep.Sprinkler:
                            sr.color = Color.white;
                            AudioManager.Instance.PlaySoundEffect("Tools/Wash my hair");
                            break;
                        case HairStep.Blower:
                            sr.color = Color.white;
                            break;
                        case HairStep.Comb:
                            sr.color = Color.white;
                            break;
                        // Whitens every child of the curler tray, sr included, and enables any
                        // BoxCollider2D and SpriteDrag on them, so all four curlers become
                        // draggable together.
                        case HairStep.HairCurler:
                            Transform parentTrans = sr.transform.parent;
                            int childCount = parentTrans.childCount;
                            for (int i = 0; i < childCount; i++)
                            {
                                Transform childTrans = parentTrans.GetChild(i);
                                childTrans.GetComponent<SpriteRenderer>().color = Color.white;
                                BoxCollider2D bc2d = childTrans.GetComponent<BoxCollider2D>();
                                if (null != bc2d)
                                {
                                    bc2d.enabled = true;
                                }
                                SpriteDrag sd = childTrans.GetComponent<SpriteDrag>();
                                if (null != sd)
                                {
                                    sd.enabled = true;
                                }
                            }
                            AudioManager.Instance.PlaySoundEffect("Tools/hair4");
                            break;
                        // Reached from the curler finish, where curStep is Rebonding. Strip
                        // colliders go off here and come back on only when rebonding completes.
                        case HairStep.Rebonding:
                            foreach (Collider2D sc2d in hairBc2dList)
                            {
                                sc2d.enabled = false;
                            }
                            sr.color = Color.white;
                            break;
                        case HairStep.HeadStyle:
                            sr.color = Color.white;
                            break;
                        case HairStep.HighLights:
                            AudioManager.Instance.PlaySoundEffect("Tools/I want some highlights in my hair");
                            sr.color = Color.white;
                            break;
                        case HairStep.HairDye:
                            sr.color = Color.white;
                            break;
                        default:
                            break;
                    }
                });
            }
            // The lock change happens straight away, without waiting for the reveal animation to
            // end.
            if (nextStep != HairStep.None)
            {
                LockStep(nextStep);
            }
            else
            {
                UnLockTools(useToolsTransList);
            }
        }
        else
        {
            LockStep(curStep);
        }
    }
    
    
    /// <summary>
    /// Unlocks every tool, then locks from the step's index to the end of the list, so only tools
    /// before that step stay usable.
    /// </summary>
    private void LockStep(HairStep step)
    {
        UnLockTools(useToolsTransList);
        LockStepByIndex((int)step);
    }

    /// <summary>
    /// A null list or an index outside the list returns without locking anything. For a valid
    /// index, each tool from that index to the last is locked one at a time.
    /// </summary>
    private void LockStepByIndex(int index)
    {
        if(null==useToolsTransList)
        {
            return;
        }
        if (index < 0 || index>= useToolsTransList.Count)
        {
            return;
        }
        for (int i = index;  i < useToolsTransList.Count; i++)
        {
            LockToolsOnlyOne(useToolsTransList[i]);
        }
    }

    /// <summary>
    /// Allocates one trigger flag per tool, all false, plus five hair flags. A null or empty tool
    /// list returns early and leaves m_toolsTriggerList null. Calling it again discards any flags
    /// already raised.
    /// </summary>
    private void InitTrigger()
    {
        if (null == useToolsTransList)
        {
            return;
        }
        if (useToolsTransList.Count <= 0)
        {
            return;
        }
        m_toolsTriggerList = new bool[useToolsTransList.Count];
        for (int i = 0; i < m_toolsTriggerList.Length; i++)
        {
            m_toolsTriggerList[i] = false;
        }

        m_hairTriggerList = new bool[5];
        for (int i = 0; i < m_hairTriggerList.Length; i++)
        {
            m_hairTriggerList[i] = false;
        }
    }

    /// <summary>
    /// Attaches a trigger callback to each tool. Each callback passes the point to test, the tool's
    /// target collider, the expected collider name and the tool's flag by ref. The blower tests its
    /// BlowerTriggerPos child rather than its own transform.
    /// </summary>
    private void ToolListener()
    {
        Transform unusedTrans = null;
        // unusedTrans is a throwaway target for the ref parameter shared by the single-piece
        // tools. Only the curlers need to know which object touched, through m_droppedCurlerTrans.
        ToolAddListener(useToolsTransList[0], (t) => { ToolDoListener(t, triggerBc2dList[0].transform, "ShampooBc2d", ref m_toolsTriggerList[0],ref unusedTrans); });
        ToolAddListener(useToolsTransList[1], (t) => { ToolDoListener(t, triggerBc2dList[1].transform, "SprinklerBc2d", ref m_toolsTriggerList[1], ref unusedTrans); });
        ToolAddListener(useToolsTransList[2], (t) => { ToolDoListener(t.Find("BlowerTriggerPos"), triggerBc2dList[2].transform, "BlowerBc2d", ref m_toolsTriggerList[2],ref unusedTrans); });
        ToolAddListener(useToolsTransList[3], (t) => { ToolDoListener(t, triggerBc2dList[3].transform, "CombBc2d", ref m_toolsTriggerList[3],ref unusedTrans); });
        // All four curlers report into trigger slot 4 and m_droppedCurlerTrans, so only the most
        // recent curler drop is handled.
        ToolAddListener(hairCur1Trans,(t) => { ToolDoListener(t, triggerBc2dList[4].transform, "HairCurlerBc2d", ref m_toolsTriggerList[4], ref m_droppedCurlerTrans); });
        ToolAddListener(hairCur2Trans, (t) => { ToolDoListener(t, triggerBc2dList[4].transform, "HairCurlerBc2d", ref m_toolsTriggerList[4], ref m_droppedCurlerTrans); });
        ToolAddListener(hairCur3Trans, (t) => { ToolDoListener(t, triggerBc2dList[4].transform, "HairCurlerBc2d", ref m_toolsTriggerList[4], ref m_droppedCurlerTrans); });
        ToolAddListener(hairCur4Trans, (t) => { ToolDoListener(t, triggerBc2dList[4].transform, "HairCurlerBc2d", ref m_toolsTriggerList[4], ref m_droppedCurlerTrans); });
        ToolAddListener(useToolsTransList[5],(t) => { ToolDoListener(t, triggerBc2dList[5].transform, "RebondingBc2d", ref m_toolsTriggerList[5],ref unusedTrans); });
        ToolAddListener(useToolsTransList[6], (t) => { ToolDoListener(t, triggerBc2dList[6].transform, "HeadStyleBc2d", ref m_toolsTriggerList[6], ref unusedTrans); });
        ToolAddListener(useToolsTransList[7], (t) => { ToolDoListener(t, triggerBc2dList[7].transform, "HighLightsBc2d", ref m_toolsTriggerList[7], ref unusedTrans); });
        ToolAddListener(useToolsTransList[8], (t) => { ToolDoListener(t, triggerBc2dList[8].transform, "HairDyeBc2d", ref m_toolsTriggerList[8],ref unusedTrans); });
    }

    /// <summary>
    /// Drag behaviour is attached only to the six tray tools; hairstyle, highlights and dye are not
    /// set up here.
    /// </summary>
    private void ToolDragListener()
    {
        ShampooToolListener();
        SprinklerToolListener();
        BlowerToolListener();
        CombToolListener();
        HairCurlerToolListener();
        RebondingToolListener();
    }

    private void CombToolListener()
    {
        // The first callback shows the progress bar with the swab sound. The second hides it and
        // re-checks the comb's done marker through UnlockStep. The third runs DealComb.
        LocalByDifOne(useToolsTransList, useToolsTransList[3], () =>
        {
            Lv4Controller.Instance.ui.ShowProgress(true);
            Lv4Controller.Instance.ui.SetProgress(clipValue, "Tools/swab");
        }, () =>
        {
            Lv4Controller.Instance.ui.ShowProgress(false);
            UnlockStep(pzTrans.Find("pz2Tool"), "CombTool/RightSpr", useToolsTransList[4].GetComponent<SpriteRenderer>(), HairStep.HairCurler, HairStep.Rebonding);
        },()=> { DealComb(); });
    }

    private void ShampooToolListener()
    {
        // Shampoo passes null for the per-move callback; its progress comes from
        // OnAddBubblesChange instead.
        LocalByDifOne(useToolsTransList, useToolsTransList[0],()=> 
        {
            Lv4Controller.Instance.ui.ShowProgress(true);
            Lv4Controller.Instance.ui.SetProgress(clipValue, string.Empty);
        }, () => {
            Lv4Controller.Instance.ui.ShowProgress(false);
            // Before the shampoo mark is active this relocks from the sprinkler onward. Once the
            // mark is active it relocks from the blower onward, and the reveal is skipped if it
            // has already played.
            UnlockStep(pzTrans.Find("pz1Tool"), "ShampooTool/RightSpr", useToolsTransList[1].GetComponent<SpriteRenderer>(), HairStep.Sprinkler, HairStep.Blower);
        },null);
    }

    private void SprinklerToolListener()
    {
        LocalByDifOne(useToolsTransList, useToolsTransList[1], () =>
        {
            if (string.IsNullOrEmpty(m_waterLoopId))
            {
                m_waterLoopId = AudioManager.Instance.PlayMusic("Tools/water");
            }
            m_isLeft = true;
            Lv4Controller.Instance.ui.ShowProgress(true);
            Lv4Controller.Instance.ui.SetProgress(clipValue);
            Transform targetTrans = useToolsTransList[1];
            targetTrans.Find("lineObj").gameObject.SetActive(true);
            targetTrans.Find("ps").GetComponent<ParticleSystem>().Play();
        }, () =>
        {
            if (!string.IsNullOrEmpty(m_waterLoopId))
            {
                AudioManager.Instance.StopMusicByGUID(m_waterLoopId);
                m_waterLoopId = string.Empty;
            }
            m_isLeft = true;
            Lv4Controller.Instance.ui.ShowProgress(false);
            Transform targetTrans = useToolsTransList[1];
            targetTrans.Find("lineObj").gameObject.SetActive(false);
            targetTrans.Find("ps").GetComponent<ParticleSystem>().Stop();
            UnlockStep(pzTrans.Find("pz1Tool"), "SprinklerTool/RightSpr", useToolsTransList[2].GetComponent<SpriteRenderer>(), HairStep.Blower, HairStep.Comb);
        }, () =>
        {
            //为了水管掉头
            Transform targetTrans = useToolsTransList[1];
            // The hose is flipped only when it crosses world x = 0, and m_isLeft records the flip
            // so the rotation is not reassigned on every move. Facing left and moving right of 0
            // turns it 180° about y; facing right and moving left of 0 turns it back.
            if (m_isLeft)
            {
                if (targetTrans.position.x > 0)
                {
                    targetTrans.localEulerAngles = new Vector3(0, 180, 0);
                    m_isLeft = false;
                }
            }
            else
            {
                if (targetTrans.position.x < 0)
                {
                    targetTrans.localEulerAngles = Vector3.zero;
                    m_isLeft = true;
                }
            }
        });
    }

    private void BlowerToolListener()
    {
        // The start callback begins the dryer loop and shows progress. The end callback hides both
        // wind effects, stops the loop, restores hair scale and the breathing animation, then
        // re-checks the blower's mark. The per-move callback chooses the wind side and calls
        // OnBlowerChange.
        LocalByDifOne(useToolsTransList, useToolsTransList[2], () =>
        {
            if (string.IsNullOrEmpty(m_dryLoopId))
            {
                m_dryLoopId = AudioManager.Instance.PlayMusic("Tools/dry");
            }
            Transform targetTrans = useToolsTransList[2];
            Lv4Controller.Instance.ui.ShowProgress(true);
            Lv4Controller.Instance.ui.SetProgress(clipValue); 
        }, () =>
        {
            windRObj.SetActive(false);
            windLObj.SetActive(false);
            if (!string.IsNullOrEmpty(m_dryLoopId))
            {
                AudioManager.Instance.StopMusicByGUID(m_dryLoopId);
                m_dryLoopId = string.Empty;
            }
            foreach (Transform childTrans in hairMirrorList)
            {
                childTrans.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            backGirlArm.GetComponent<Animator>().Play("girl_back_straight_breath");
            Lv4Controller.Instance.ui.ShowProgress(false);
            UnlockStep(pzTrans.Find("pz2Tool"), "BlowerTool/RightSpr", useToolsTransList[3].GetComponent<SpriteRenderer>(), HairStep.Comb, HairStep.HairCurler);
        }, () =>
        {
            Transform targetTrans = useToolsTransList[2];
            // Left of x = 0 shows the left wind and turns the blower 180° about y. Right of 0
            // shows the right wind with no rotation. At exactly 0 nothing changes, but
            // OnBlowerChange still runs.
            if (targetTrans.position.x < 0)
            {
                if (!windLObj.activeSelf)
                {
                    windLObj.SetActive(true);
                }
                if (windRObj.activeSelf)
                {
                    windRObj.SetActive(false);
                }
                targetTrans.localEulerAngles = new Vector3(0, 180, 0);
            }
            else if (targetTrans.position.x > 0)
            {
                if (!windRObj.activeSelf)
                {
                    windRObj.SetActive(true);
                }
                if (windLObj.activeSelf)
                {
                    windLObj.SetActive(false);
                }
                targetTrans.localEulerAngles = Vector3.zero;
            }
            OnBlowerChange();
        });
    }

    private void HairCurlerToolListener()
    {
        // Each curler gets its own drag handler; their drop callbacks are attached separately in
        // ToolListener.
        DragLister(hairCur1Trans);
        DragLister(hairCur2Trans);
        DragLister(hairCur3Trans);
        DragLister(hairCur4Trans);
    }

    private void RebondingToolListener()
    {
        // The start callback also shows gzObj, and the end callback hides it. The per-move
        // callback does nothing, because progress comes from the Rebonding coroutine.
        LocalByDifOne(useToolsTransList, useToolsTransList[5], () =>
        {
            Lv4Controller.Instance.ui.ShowProgress(true);
            Lv4Controller.Instance.ui.SetProgress(clipValue);
            gzObj.SetActive(true);
        }, () =>
        {
            gzObj.SetActive(false);
            Lv4Controller.Instance.ui.ShowProgress(false);
            UnlockStep(pzTrans.Find("pz3Tool"), "RebondingTool/RightSpr", useToolsTransList[6].GetComponent<SpriteRenderer>(), HairStep.HeadStyle, HairStep.HighLights);
        },()=> { return; });
    }


    /// <summary>
    /// Receives lathering progress from the object's SpriteAddBubbleTool and ignores objects
    /// without one. At 1, the shampoo returns to its tray. The sprinkler's SpriteRemoveBubbleTool
    /// is then linked to this bubble tool, so rinsing reports to OnRemoveBullesChange. After GOStar
    /// the sprinkler is unlocked and progress is reset.
    /// </summary>
    public void OnAddBubblesChange(GameObject ob)
    {
        var tool = ob.GetComponent<SpriteAddBubbleTool>();
        if (null == tool)
        {
            return;
        }

        // clipValue still holds the previous progress here, so this compares old and new values
        // before overwriting, and plays the voice line only on the first change.
        if (clipValue != tool.progress && !aPath1)
        {
            aPath1 = true;
            AudioManager.Instance.PlaySoundEffect("Tools/hair1");
        }
        clipValue = tool.progress;
        Debug.LogError("cv:" + clipValue);
        Lv4Controller.Instance.ui.SetProgress(clipValue, "Tools/pp");

        if (clipValue >= 1)
        {
            // The completion branch runs only while the shampoo still has its BoxCollider2D, and
            // RemoveSdAndBc2d is the first call inside it.
            var tools = useToolsTransList[0];
            if (null != tools.GetComponent<BoxCollider2D>())
            {
                RemoveSdAndBc2d(tools);
                SpriteRenderer sr = tools.GetComponent<SpriteRenderer>();
                sr.sprite = bubbleSpr;
                tools.localScale = Vector3.one * 0.5f;
                tools.transform.DOKill();
                tools.DOLocalMove(Vector3.zero, 1f).OnComplete(() =>
                {
                    if (null != sr)
                    {
                        sr.sortingOrder = 33;
                    }
                    pzTrans.Find("pz1Tool/ShampooTool/RightSpr").gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou");

                    var ui = Lv4Controller.Instance.ui;
                    var bubbleRemover = useToolsTransList[1].GetComponent<SpriteRemoveBubbleTool>();
                    bubbleRemover.bubbleTool = tool;
                    bubbleRemover.onProgress += OnRemoveBullesChange;
                    ui.GOStar(() =>
                    {
                        UnlockStep(pzTrans.Find("pz1Tool"), "ShampooTool/RightSpr", useToolsTransList[1].GetComponent<SpriteRenderer>(), HairStep.Sprinkler, HairStep.Blower);
                        clipValue = 0;
                        Lv4Controller.Instance.ui.SetProgress(clipValue);
                    });
                });
            }
        }
    }

    /// <summary>
    /// Rinsing progress from the sprinkler. The water layer's alpha follows progress capped at 1,
    /// so 0.4 gives 40% opacity. At 1 the sprinkler is retired inside a collider guard: its remover
    /// component is destroyed and the water loop and particles stop. After 0.5 s the check mark,
    /// GOStar and the tray's move to x = 8 lead to UnlockStep for the blower.
    /// </summary>
    public void OnRemoveBullesChange(float value)
    {
        clipValue = value;
        // The bar gets the raw value before capping, so 1.2 reaches SetProgress as 1.2 while the
        // alpha uses 1.
        Lv4Controller.Instance.ui.SetProgress(clipValue);
        if (clipValue >= 1)
        {
            clipValue = 1;
        }
        waterSr.color = new Color(1, 1, 1, clipValue);
        if (clipValue >= 1)
        {
            clipValue = 0;

            Transform targetTrans = useToolsTransList[1];
            if (null != targetTrans.GetComponent<BoxCollider2D>())
            {
                RemoveSdAndBc2d(targetTrans);
                DestroyObject(targetTrans.GetComponent<SpriteRemoveBubbleTool>());
                if (!string.IsNullOrEmpty(m_waterLoopId))
                {
                    AudioManager.Instance.StopMusicByGUID(m_waterLoopId);
                    m_waterLoopId = string.Empty;
                }
                targetTrans.localEulerAngles = Vector3.zero;
                targetTrans.DOKill();
                targetTrans.Find("ps").GetComponent<ParticleSystem>().Stop();
                SpriteRenderer sr = targetTrans.GetComponent<SpriteRenderer>();
                if (null != sr)
                {
                    sr.sortingOrder = 33;
                }
                AfterTime(0.5f, () =>
                {
                    targetTrans.Find("lineObj").gameObject.SetActive(false);
                    pzTrans.Find("pz1Tool/SprinklerTool/RightSpr").gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou");

                    var ui = Lv4Controller.Instance.ui;
                    ui.GOStar(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect("Tools/fly");
                        ToolFly(pzTrans, new Vector3(8, 0, 0), () =>
                        {
                            UnlockStep(pzTrans.Find("pz1Tool"), "SprinklerTool/RightSpr", useToolsTransList[2].GetComponent<SpriteRenderer>(), HairStep.Blower, HairStep.Comb);
                            Lv4Controller.Instance.ui.SetProgress(clipValue);
                        });
                    });
                });
            }
        }
    }

    /// <summary>
    /// Called on every blower move. While the blower's flag is up, each call adds 0.003, so about
    /// 334 calls reach 1 (334 × 0.003 = 1.002, capped to 1). Meanwhile the water layer fades as 1 -
    /// progress and _dySr appears as progress. With the flag down, it only makes sure the breathing
    /// animation is playing.
    /// </summary>
    public void OnBlowerChange()
    {
        Transform targetTrans = useToolsTransList[2];
        // The flag is read but not cleared here, so progress grows on each move for as long as it
        // stays raised.
        if (m_toolsTriggerList[2] && targetTrans != null)
        {
            clipValue += 0.003f;
            // Hair is mirrored to y = -1 while the blower is left of x = 0 and restored on the
            // right. At exactly 0 the scale is left unchanged.
            if (targetTrans.position.x > 0)
            {
                foreach (var childTrans in hairMirrorList)
                {
                    childTrans.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            else if (targetTrans.position.x < 0)
            {
                foreach (var childTrans in hairMirrorList)
                {
                    childTrans.transform.localScale = new Vector3(1f, -1f, 1f);
                }
            }

            // Play is called only when the current state differs, so the blowing state is not
            // requested again on every call.
            int hash = Animator.StringToHash("girl_back_straight_chui");
            if (backGirlArm.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash != hash)
            {
                backGirlArm.GetComponent<Animator>().Play("girl_back_straight_chui");
            }
            Lv4Controller.Instance.ui.SetProgress(clipValue);
            if (clipValue >= 1)
            {
                clipValue = 1;
            }

            waterSr.color = new Color(1, 1, 1, 1 - clipValue);
            _dySr.color = new Color(1, 1, 1, clipValue);
            if (clipValue >= 1)
            {
                hairPs.Play();
                AudioManager.Instance.PlaySoundEffect("Tools/particle");
                foreach (var childTrans in hairMirrorList)
                {
                    childTrans.transform.localScale = new Vector3(1f, 1f, 1f);
                }

                backGirlArm.GetComponent<Animator>().Play("girl_back_straight_breath");
                clipValue = 0;

                // The collider guard keeps the tray return and UnlockStep from running a second
                // time once the blower's collider has been handled.
                if (null != targetTrans.GetComponent<BoxCollider2D>())
                {
                    RemoveSdAndBc2d(targetTrans);
                    windRObj.SetActive(false);
                    windLObj.SetActive(false);
                    if (!string.IsNullOrEmpty(m_dryLoopId))
                    {
                        AudioManager.Instance.StopMusicByGUID(m_dryLoopId);
                        m_dryLoopId = string.Empty;
                    }
                    targetTrans.Find("BlowerTriggerPos").gameObject.SetActive(false);
                    targetTrans.localEulerAngles = new Vector3(0, 0, 28);
                    targetTrans.transform.DOKill();
                    targetTrans.localScale = Vector3.one * 0.5f;
                    targetTrans.localEulerAngles = Vector3.zero;
                    targetTrans.DOLocalMove(Vector3.zero, 1f).OnComplete(() =>
                    {
                        SpriteRenderer sr = targetTrans.GetComponent<SpriteRenderer>();
                        if (null != sr)
                        {
                            sr.sortingOrder = 33;
                        }
                        pzTrans.Find("pz2Tool/BlowerTool/RightSpr").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect("Tools/gou");

                        var ui = Lv4Controller.Instance.ui;
                        ui.GOStar(() =>
                        {
                            UnlockStep(pzTrans.Find("pz2Tool"), "BlowerTool/RightSpr", useToolsTransList[3].GetComponent<SpriteRenderer>(), HairStep.Comb, HairStep.HairCurler);
                            Lv4Controller.Instance.ui.SetProgress(clipValue);
                        });
                    });
                }
            }
        }
        else
        {

            int hash = Animator.StringToHash("girl_back_straight_breath");
            if (backGirlArm.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash != hash)
            {
                backGirlArm.GetComponent<Animator>().Play("girl_back_straight_breath");
            }
        }


    }

    /// <summary>
    /// Handles one curler drop. It claims the shared flag, freezes every curler's drag and moves
    /// the curler under saveTrans to a landing spot chosen by m_hairCurCount. It then swaps the
    /// hair slots and adds 0.25 progress. Drags come back two seconds later, after the one-second
    /// move and a one-second wait.
    /// </summary>
    public void OnHairCurlerChange()
    {
        // m_droppedCurlerTrans is filled by whichever curler's trigger callback fired; all four
        // curlers share trigger slot 4. It is cleared only at the end of the 2-second sequence below.
        Transform targetTrans = m_droppedCurlerTrans;
        if (m_droppedCurlerTrans != null && m_toolsTriggerList[4])
        {
            // Cleared at once, so a second release during the animation does not start the
            // sequence again.
            m_toolsTriggerList[4] = false;
            hairBc2dList[m_hairCurCount].enabled = false;
            RemoveSdAndBc2d(targetTrans);
            if (hairCur1Trans.GetComponent<SpriteDrag>()!=null)
            {
                hairCur1Trans.GetComponent<SpriteDrag>().enabled = false;
            }
            if (hairCur2Trans.GetComponent<SpriteDrag>() != null)
            {
                hairCur2Trans.GetComponent<SpriteDrag>().enabled = false;
            }
            if (hairCur3Trans.GetComponent<SpriteDrag>() != null)
            {
                hairCur3Trans.GetComponent<SpriteDrag>().enabled = false;
            }
            if (hairCur4Trans.GetComponent<SpriteDrag>() != null)
            {
                hairCur4Trans.GetComponent<SpriteDrag>().enabled = false;
            }
            // Parenting to saveTrans is what later lets OnDown find placed curlers. The landing
            // spots below are in saveTrans's space.
            targetTrans.parent = saveTrans;
            Vector3 curlerSpot = Vector3.zero;
            // Spots for placements 0 to 3 run left to right; any other count leaves the spot at
            // the origin.
            switch (m_hairCurCount)
            {
                case 0:
                    curlerSpot = new Vector3(-0.97f, 0.43f);
                    break;
                case 1:
                    curlerSpot = new Vector3(-0.07f, 0.24f);
                    break;
                case 2:
                    curlerSpot = new Vector3(0.59f, 0.54f);
                    break;
                case 3:
                    curlerSpot = new Vector3(1.18f, 0.71f);
                    break;
                default:
                    break;
            }


            targetTrans.transform.DOKill();
            AudioManager.Instance.PlaySoundEffect("Tools/pc");
            targetTrans.DOLocalMove(curlerSpot, 1).OnComplete(() =>
             {
                 targetTrans.gameObject.SetActive(false);
                 Debug.LogError("WHY:" + "girl_back_straight" + ( m_hairCurCount+ 1));
                 // Only the first landing actually changes the colour, since it is already white
                 // after that.
                 if (_changeArmObj.GetComponent<Armature>().color != Color.white)
                 {
                     _changeArmObj.GetComponent<Armature>().color = Color.white;
                 }
                 // slotIndex is taken before the increment. For the first curler (count 0) it is 2
                 // and the animation is girl_back_straight1, and the delayed step uses count - 1
                 // after the increment to reach list index 0.
                 int slotIndex = m_hairCurCount+2;
                 transform.Find("CaracterObj/ani4 (1)/slots/straight_" + slotIndex + "/straight_" + slotIndex).gameObject.SetActive(false);
                 backGirlArm.GetComponent<Animator>().Play("girl_back_straight" + (m_hairCurCount + 1));
                 m_hairCurCount++;
                 // Progress reads 0.25, 0.5, 0.75 and 1.0 across the four drops. 0.25 is exact in
                 // binary floating point, so the fourth drop meets the >= 1 test without rounding
                 // drift.
                 clipValue = clipValue + 0.25f;
                 // One second after landing, the roll art for this strip appears under ani4 (1)
                 // and the matching straight slot under ani4 is hidden.
                 AfterTime(1,()=> {
                     int tempIndex = m_hairCurCount - 1;
                     _rollObjList[tempIndex].SetActive(true);
                     transform.Find("CaracterObj/ani4 (1)/slots/straight_" + slotIndex + "/straight_show").gameObject.SetActive(true);
                     _straightObjList[tempIndex].SetActive(false);
                     transform.Find("CaracterObj/ani4/slots/straight_" + slotIndex).gameObject.SetActive(false);
                     if (hairCur1Trans.GetComponent<SpriteDrag>()!=null)
                     {
                         hairCur1Trans.GetComponent<SpriteDrag>().enabled = true;
                     }
                     if (hairCur2Trans.GetComponent<SpriteDrag>()!= null)
                     {
                         hairCur2Trans.GetComponent<SpriteDrag>().enabled = true;
                     }
                     if (hairCur3Trans.GetComponent<SpriteDrag>()!= null)
                     {
                         hairCur3Trans.GetComponent<SpriteDrag>().enabled = true;
                     }
                     if (hairCur4Trans.GetComponent<SpriteDrag>()!= null)
                     {
                         hairCur4Trans.GetComponent<SpriteDrag>().enabled = true;
                     }
                     // Only the fourth landing reaches 1. Progress is reset and the curler check
                     // shown before GOStar, and UnlockStep then reveals rebonding while locking
                     // from the hairstyle onward.
                     if (clipValue >= 1)
                     {
                         clipValue = 0;
                         var ui = Lv4Controller.Instance.ui;
                         pzTrans.Find("pz3Tool/HaircurlerTool/RightSpr").gameObject.SetActive(true);
                         ui.GOStar(() =>
                         {
                             UnlockStep(pzTrans.Find("pz3Tool"), "HaircurlerTool/RightSpr", useToolsTransList[5].GetComponent<SpriteRenderer>(), HairStep.Rebonding, HairStep.HeadStyle);
                             Lv4Controller.Instance.ui.SetProgress(clipValue);
                         });
                     }
                     m_droppedCurlerTrans = null;
                 });
             });
        }
        
    }

    /// <summary>
    /// After the rebonding tool is dropped, it moves over the head, smoke starts and the wave art
    /// is loaded onto changeArm while the Rebonding coroutine counts progress to 1. The coroutine's
    /// callback returns the tool to its tray. After GOStar the strips are opened for tapping and
    /// the hint finger is shown.
    /// </summary>
    private void OnRebondingChange()
    {
        Transform targetTrans = useToolsTransList[5];
        if (m_toolsTriggerList[5] && targetTrans != null)
        {
            m_toolsTriggerList[5] = false;
            RemoveSdAndBc2d(targetTrans);
            // While moving, the tool is parented to rebondingRootTrans, so (-0.04, 4.05, 0) is in
            // that object's space. It goes back under RebondingTool once it arrives, keeping its
            // world position.
            targetTrans.parent = rebondingRootTrans;
            targetTrans.transform.DOKill();
            targetTrans.DOLocalMove(new Vector3(-0.04f, 4.05f, 0), 1f).OnComplete(() =>
             {
                 targetTrans.parent = pzTrans.Find("pz3Tool/RebondingTool");
                 rebondingRootTrans.Find("Smoke").gameObject.SetActive(true);
                 gzObj.GetComponent<SpriteRenderer>().sortingOrder = 42;
                 AudioManager.Instance.PlaySoundEffect("Tools/thair");

                 
                 Transform hairRoll2Trans = changeArm.transform.Find("slots/roll_straight_2/roll_straight_2");
                 Transform hairRoll3Trans = changeArm.transform.Find("slots/roll_straight_3/roll_straight_3");
                 Transform hairRoll4Trans = changeArm.transform.Find("slots/roll_straight_4/roll_straight_4");
                 Transform hairRoll5Trans = changeArm.transform.Find("slots/roll_straight_5/roll_straight_5");

                 hairRoll2Trans.localPosition = new Vector3(0.58f, 0.390f);
                 hairRoll3Trans.localPosition = new Vector3(0.546f, -0.024f);
                 hairRoll4Trans.localPosition = new Vector3(0.161f, 0.371f);
                 hairRoll5Trans.localPosition = new Vector3(0.032f, 0.107f);

                 Transform straight1Trans = changeArm.transform.Find("slots/straight_1/straight_1");
                 straight1Trans.localPosition = new Vector3(2.426f, -0.013f);
                 straight1Trans.localScale = Vector3.one * 0.9f;

                 Transform straight2ShowTrans = changeArm.transform.Find("slots/straight_2/straight_show");
                 Transform straight3ShowTrans = changeArm.transform.Find("slots/straight_3/straight_show");
                 Transform straight4ShowTrans = changeArm.transform.Find("slots/straight_4/straight_show");
                 Transform straight5ShowTrans = changeArm.transform.Find("slots/straight_5/straight_show");
                 // The straight_show meshes that OnHairCurlerChange turned on are hidden again, so
                 // only the replaced slot images show.
                 straight2ShowTrans.GetComponent<MeshRenderer>().enabled = false;
                 straight3ShowTrans.GetComponent<MeshRenderer>().enabled = false;
                 straight4ShowTrans.GetComponent<MeshRenderer>().enabled = false;
                 straight5ShowTrans.GetComponent<MeshRenderer>().enabled = false;

               

                 LoadT2DReplaceFrame("CTW0022/Lv4/rollhair/head_2.png", changeArm, "head");
                 LoadT2DReplaceFrame("CTW0022/Lv4/rollhair/wave_1.png", changeArm, "straight_1");
                 LoadT2DReplaceFrame("CTW0022/Lv4/rollhair/roll_wave1.png", changeArm, "roll_straight_2");
                 LoadT2DReplaceFrame("CTW0022/Lv4/rollhair/roll_wave2.png", changeArm, "roll_straight_3");
                 LoadT2DReplaceFrame("CTW0022/Lv4/rollhair/roll_wave3.png", changeArm, "roll_straight_4");
                 LoadT2DReplaceFrame("CTW0022/Lv4/rollhair/roll_wave4.png", changeArm, "roll_straight_5");

                 
                 Transform backStright2Trans = backGirlArm.transform.Find("slots/straight_2/straight_2");
                 Transform backStright5Trans = backGirlArm.transform.Find("slots/straight_5/straight_5");
                 backStright2Trans.transform.localPosition = new Vector3(0.142f, 0.129f);
                 backStright5Trans.transform.localPosition = new Vector3(0.65f, -0.03f);

                 // Starts heating from 0; the callback runs once the coroutine has passed 1.
                 StartCoroutine(Rebonding(0, () =>
                 {
                     gzObj.GetComponent<SpriteRenderer>().sortingOrder = 42;
                     rebondingRootTrans.gameObject.SetActive(false);
                     targetTrans.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                     targetTrans.transform.DOKill();
                     targetTrans.transform.DOScale(Vector3.one * 0.25f,1f);
                     // The RebondingTool tray moves to (-1.7, 0.64, 0) while the tool shrinks to
                     // 0.25 and returns to the tray's origin, both over one second.
                     pzTrans.Find("pz3Tool/RebondingTool").DOLocalMove(new Vector3(-1.7f, 0.64f, 0), 1f);
                     targetTrans.DOLocalMove(Vector3.zero, 1f).OnComplete(() =>
                    {
                        gzObj.SetActive(false);
                        SpriteRenderer sr = targetTrans.GetComponent<SpriteRenderer>();
                        if (null != sr)
                        {
                            sr.sortingOrder = 33;
                        }
                        pzTrans.Find("pz3Tool/RebondingTool/RightSpr").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect("Tools/gou");
                        var ui = Lv4Controller.Instance.ui;
                        ui.GOStar(() =>
                        {
                            // Strip colliders are enabled and _strandTapsOpen is set here, which
                            // opens the strip-tapping phase handled in OnDown.
                            foreach (Collider2D sc2d in hairBc2dList)
                            {
                                sc2d.enabled = true;
                            }
                            clipValue = 0;
                            UnlockStep(pzTrans.Find("pz3Tool"), "RebondingTool/RightSpr", useToolsTransList[6].GetComponent<SpriteRenderer>(), HairStep.HeadStyle, HairStep.HighLights);
                            Lv4Controller.Instance.ui.SetProgress(clipValue);
                            ui.ShowStarProgress(true);
                            _strandTapsOpen = true;
                            foreach (Collider2D c2d in hairBc2dList)
                            {
                                c2d.enabled = true;
                            }
                             FingerScaleByOne(new Vector3(-0.7f, 1.35f, 0));
                        });
                    });
                }));
             });
        }
    }

    /// <summary>
    /// When the hairstyle tool has been dropped, it is hidden and reset, the bar flies to
    /// (-1,-5.5,0) and the tool reappears. A new GameObject named item_1 is then passed to
    /// OnHeadStyleClick, which reads 1 from the name. Because it has no Icon child, style 1 is
    /// applied without changing m_colorSetIndex.
    /// </summary>
    private void OnHeadStyleChange()
    {
        var tools = useToolsTransList[6];
        if (m_toolsTriggerList[6] && tools != null)
        {
            m_toolsTriggerList[6] = false;
            tools.GetComponent<SpriteDrag>().enabled = false;
            tools.GetComponent<BoxCollider2D>().enabled = false;
            tools.gameObject.SetActive(false);
            tools.localPosition = Vector3.zero;
            tools.localScale = Vector3.one;
            ToolFly(toolsTrans, new Vector3(-1, -5.5f, 0), () =>
            {
                SpriteRenderer sr = tools.GetComponent<SpriteRenderer>();
                if (null != sr)
                {
                    sr.sortingOrder = 33;
                }
                tools.gameObject.SetActive(true);
                GameObject ob = new GameObject();
                ob.name = "item_1";
                OnHeadStyleClick(ob);
            });
        }
    }

    /// <summary>
    /// Same pattern as the hairstyle drop, plus the tmObj effect for one second; the item_1 object
    /// makes OnHighLightsClick apply choice 1.
    /// </summary>
    private void OnHighLightsChange()
    {
        var tools = useToolsTransList[7];
        if (m_toolsTriggerList[7] && tools != null)
        {
            m_toolsTriggerList[7] = false;
            tools.GetComponent<SpriteDrag>().enabled = false;
            tools.GetComponent<BoxCollider2D>().enabled = false;
            tools.gameObject.SetActive(false);
            tools.localPosition = Vector3.zero;
            tools.localScale = Vector3.one;

            tmObj.transform.localPosition = new Vector3(-0.35f, 10.2f + 0.1f, 0);
            tmObj.SetActive(true);
            AfterTime(1, () => {
                tmObj.SetActive(false);
            });

            ToolFly(toolsTrans, new Vector3(-1, -5.5f, 0), () =>
            {
                SpriteRenderer sr = tools.GetComponent<SpriteRenderer>();
                if (null != sr)
                {
                    sr.sortingOrder = 33;
                }
                tools.gameObject.SetActive(true);
                GameObject ob = new GameObject();
                ob.name = "item_1";
                OnHighLightsClick(ob);
            });
        }
    }

    /// <summary>
    /// Same pattern as the hairstyle drop; the item_1 object makes OnHairDyeClick apply choice 1
    /// with the current m_colorSetIndex.
    /// </summary>
    private void OnHairDyeChange()
    {
        var tools = useToolsTransList[8];
        if (m_toolsTriggerList[8] && tools != null)
        {
            m_toolsTriggerList[8] = false;
            tools.GetComponent<SpriteDrag>().enabled = false;
            tools.GetComponent<BoxCollider2D>().enabled = false;
            tools.gameObject.SetActive(false);
            tools.localPosition = Vector3.zero;
            tools.localScale = Vector3.one;
            ToolFly(toolsTrans, new Vector3(-1, -5.5f, 0), () =>
            {
                SpriteRenderer sr = tools.GetComponent<SpriteRenderer>();
                if (null != sr)
                {
                    sr.sortingOrder = 33;
                }
                tools.gameObject.SetActive(true);
                GameObject ob = new GameObject();
                ob.name = "item_1";
                OnHairDyeClick(ob);
            });

        }
    }

    /// <summary>
    /// Counts heating progress. Every 0.02 s it adds 0.005, caps the value at 1, copies it into
    /// clipValue and the progress bar, and starts a new copy of itself. About 200 ticks (200 ×
    /// 0.005 = 1), at least four seconds, reach 1. The next tick then calls cb once and the chain
    /// stops.
    /// </summary>
    private IEnumerator Rebonding(float value, Action cb)
    {
        yield return new WaitForSeconds(0.02f);

        if (value >= 1)
        {
            if (cb != null)
            {
                cb();
            }
        }
        else
        {
            value += 0.005f;

            // The voice line plays on the first tick only, because aPath2 stays true afterwards.
            if (!aPath2)
            {
                aPath2 = true;
                AudioManager.Instance.PlaySoundEffect("Tools/So warm");
            }
            if (value >= 1)
            {
                value = 1;
            }
            clipValue = value;
            Lv4Controller.Instance.ui.SetProgress(clipValue);
            StartCoroutine(Rebonding(value, cb));
        }
    }


    #region Offline 选择发色発型
    /// <summary>
    /// Applies hairstyle N, taken from the object's name after the first underscore: item_3 gives
    /// "3", and a name without an underscore uses the whole name. Each MainRole path is written
    /// inside its load's callback. The closing OnHairDyeResetClick sets the colour paths back to
    /// set 9, so of the Icon branch's colour changes only the HIC sprite and m_colorSetIndex
    /// remain.
    /// </summary>
    public void OnHeadStyleClick(GameObject ob)
    {
        RandomPlaySound();

        Lv4Controller.Instance.ui.StarJudge();
        string index = ob.name.Substring(ob.name.IndexOf("_") + 1);
        // Only menu items that have an "Icon" child update the colour paths and m_colorSetIndex.
        // A made-up object without one keeps the previous m_colorSetIndex.
        if (ob.transform.Find("Icon") != null)
        {
            Lv4Controller.Instance.ui.SetHICSprite(Lv4Controller.Instance.ui.GetHairImage(ob.transform.Find("Icon")));
            MainRole.Instance.headColorFrontPath = string.Format("CTW0022/Lv4/haircolor/front/haircolor_front_{0}.png", index);
            MainRole.Instance.headColorPath1 = string.Format("CTW0022/Lv4/haircolor/head1/haircolor_head1_{0}.png", index);
            MainRole.Instance.headColorPath2 = string.Format("CTW0022/Lv4/haircolor/head2/haircolor_head2_{0}.png", index);
            MainRole.Instance.headColorPath3 = string.Format("CTW0022/Lv4/haircolor/head3/haircolor_head3_{0}.png", index);
            // int.Parse throws FormatException for a non-numeric suffix.
            m_colorSetIndex = int.Parse(index);
        }
        LoadOrReplaceTex(string.Format("CTW0022/Lv4/hairstyle/front/hairstyle_front_{0}.png", index), frontHc, t =>
        {
            MainRole.Instance.headStyleFront = string.Format("CTW0022/Lv4/hairstyle/front/hairstyle_front_{0}.png", index);
        });

        // Slot mapping: the front_d image goes to head1_hair2, head1 images to head2_*, head2
        // images to head3_*, and head3 to head4_hair1, each slot one number above its art set.
        LoadTexture2DReplaceCloth(string.Format("CTW0022/Lv4/hairstyle/front/hairstyle_front_d_{0}.png", index), girlArm, "head1_hair2", () =>
        {
            MainRole.Instance.headStyleFrontD = string.Format("CTW0022/Lv4/hairstyle/front/hairstyle_front_d_{0}.png", index);
        });

        LoadTexture2DReplaceCloth(string.Format("CTW0022/Lv4/hairstyle/head1/hairstyle_head1_{0}.png", index), girlArm, "head2_hair1", () =>
        {
            MainRole.Instance.headStyle1Path = string.Format("CTW0022/Lv4/hairstyle/head1/hairstyle_head1_{0}.png", index);
        });
        LoadTexture2DReplaceCloth(string.Format("CTW0022/Lv4/hairstyle/head1/hairstyle_head1_d_{0}.png", index), girlArm, "head2_hair2", () =>
        {
            MainRole.Instance.headStyle1DPath = string.Format("CTW0022/Lv4/hairstyle/head1/hairstyle_head1_d_{0}.png", index);
        });
        LoadTexture2DReplaceCloth(string.Format("CTW0022/Lv4/hairstyle/head2/hairstyle_head2_{0}.png", index), girlArm, "head3_hair1", () =>
        {
            MainRole.Instance.headStyle2Path = string.Format("CTW0022/Lv4/hairstyle/head2/hairstyle_head2_{0}.png", index);
        });
        LoadTexture2DReplaceCloth(string.Format("CTW0022/Lv4/hairstyle/head2/hairstyle_head2_d_{0}.png", index), girlArm, "head3_hair2", () =>
        {
            MainRole.Instance.headStyle2DPath = string.Format("CTW0022/Lv4/hairstyle/head2/hairstyle_head2_d_{0}.png", index);
        });
        LoadTexture2DReplaceCloth(string.Format("CTW0022/Lv4/hairstyle/head3/hairstyle_head3_{0}.png", index), girlArm, "head4_hair1", () =>
        {
            MainRole.Instance.headStyle3Path = string.Format("CTW0022/Lv4/hairstyle/head3/hairstyle_head3_{0}.png", index);
        });

        OnHairDyeResetClick();
    }

    /// <summary>
    /// Restores hairstyle and colour to set 9 on the same slots OnHeadStyleClick uses, and
    /// refreshes the small HIC sprite from hc1 once the front colour texture loads. Unlike
    /// OnHeadStyleClick, it leaves m_colorSetIndex unchanged.
    /// </summary>
    public void OnHeadStyleResetClick()
    {
        MainRole.Instance.headColorFrontPath = "CTW0022/Lv4/haircolor/front/haircolor_front_9.png";
        MainRole.Instance.headColorPath1 = "CTW0022/Lv4/haircolor/head1/haircolor_head1_9.png";
        MainRole.Instance.headColorPath2 = "CTW0022/Lv4/haircolor/head2/haircolor_head2_9.png";
        MainRole.Instance.headColorPath3 = "CTW0022/Lv4/haircolor/head3/haircolor_head3_9.png";

        LoadOrReplaceTex("CTW0022/Lv4/haircolor/front/haircolor_front_9.png", hc1, t =>
        {
            Lv4Controller.Instance.ui.SetSmallHICSprite(hc1.sprite);
        });

        LoadOrReplaceTex("CTW0022/Lv4/hairstyle/front/hairstyle_front_9.png", frontHc, t =>
        {
            MainRole.Instance.headStyleFront = "CTW0022/Lv4/hairstyle/front/hairstyle_front_9.png";
        });

        LoadTexture2DReplaceCloth("CTW0022/Lv4/hairstyle/front/hairstyle_front_d_9.png", girlArm, "head1_hair2", () =>
        {
            MainRole.Instance.headStyleFrontD = "CTW0022/Lv4/hairstyle/front/hairstyle_front_d_9.png";
        });

        LoadTexture2DReplaceCloth("CTW0022/Lv4/hairstyle/head1/hairstyle_head1_9.png", girlArm, "head2_hair1", () =>
        {
            MainRole.Instance.headStyle1Path = "CTW0022/Lv4/hairstyle/head1/hairstyle_head1_9.png";
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv4/hairstyle/head1/hairstyle_head1_d_9.png", girlArm, "head2_hair2", () =>
        {
            MainRole.Instance.headStyle1DPath = "CTW0022/Lv4/hairstyle/head1/hairstyle_head1_d_9.png";
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv4/hairstyle/head2/hairstyle_head2_9.png", girlArm, "head3_hair1", () =>
        {
            MainRole.Instance.headStyle2Path = "CTW0022/Lv4/hairstyle/head2/hairstyle_head2_9.png";
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv4/hairstyle/head2/hairstyle_head2_d_9.png", girlArm, "head3_hair2", () =>
        {
            MainRole.Instance.headStyle2DPath = "CTW0022/Lv4/hairstyle/head2/hairstyle_head2_d_9.png";
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv4/hairstyle/head3/hairstyle_head3_9.png", girlArm, "head4_hair1", () =>
        {
            MainRole.Instance.headStyle3Path = "CTW0022/Lv4/hairstyle/head3/hairstyle_head3_9.png";
        });
    }

    /// <summary>
    /// Ends the hairstyle step. The bar flies back to (0.63,-5.5,0), the hairstyle tool's collider
    /// comes back on, and its check mark is shown before UnlockStep reads that mark.
    /// </summary>
    public void OnHairUpCompelete()
    {
        var targetTrans = useToolsTransList[6];
        ToolFly(toolsTrans, new Vector3(0.63f, -5.5f, 0), () =>
         {
             targetTrans.GetComponent<BoxCollider2D>().enabled = true;
             toolsTrans.Find("HairstyleTool/RightSpr").gameObject.SetActive(true);
             AudioManager.Instance.PlaySoundEffect("Tools/gou");
             // Highlights are revealed and everything up to them becomes usable; the dye tool stays
             // locked until highlights complete.
             UnlockStep(toolsTrans, "HairstyleTool/RightSpr", useToolsTransList[7].GetComponent<SpriteRenderer>(), HairStep.HighLights, HairStep.HairDye);
         });
    }

    /// <summary>
    /// Maps the choice number to a fixed hue and saturation pair. Choice 3 is the only one with
    /// saturation 0, and numbers outside 1 to 8 keep hue 0 and saturation 1, the same as the reset.
    /// The pair is stored as MainRole.headH/headS and pushed to both hair materials.
    /// </summary>
    public void OnHighLightsClick(GameObject ob)
    {

        RandomPlaySound();

        Lv4Controller.Instance.ui.StarJudge();
        string index = ob.name.Substring(ob.name.IndexOf("_") + 1);
        float tHValue = 0;
        float tSValue = 1;
        // int.Parse throws FormatException if the name's suffix is not a number.
        switch (int.Parse(index))
        {
            case 1:
                tHValue = 292;
                tSValue = 1;
                break;
            case 2:
                tHValue = 17;
                tSValue = 1;
                break;
            case 3:
                tHValue = 0;
                tSValue = 0;
                break;
            case 4:
                tHValue = 215;
                tSValue = 1;
                break;
            case 5:
                tHValue = 0;
                tSValue = 1;
                break;
            case 6:
                tHValue = 138;
                tSValue = 1;
                break;
            case 7:
                tHValue = 235;
                tSValue = 1;
                break;
            case 8:
                tHValue = 330;
                tSValue = 1;
                break;
            default:
                break;
        }
        
        MainRole.Instance.headH = tHValue;
        MainRole.Instance.headS = tSValue;

        if (null != hairMt)
        {
            hairMt.SetFloat("_Hue", MainRole.Instance.headH);
            hairMt.SetFloat("_Saturation", MainRole.Instance.headS);

            hairOtherMt.SetFloat("_Hue", MainRole.Instance.headH);
            hairOtherMt.SetFloat("_Saturation", MainRole.Instance.headS);
        }

        hhairPs.Play();
    }

    /// <summary>
    /// Hue 0 and saturation 1 are the same values an unlisted choice gives; PreLoad calls this, so
    /// each visit starts from them.
    /// </summary>
    public void OnHighLightsResetClick()
    {
        MainRole.Instance.headH = 0;
        MainRole.Instance.headS = 1;
        if (null != hairMt)
        {
            hairMt.SetFloat("_Hue", MainRole.Instance.headH);
            hairMt.SetFloat("_Saturation", MainRole.Instance.headS);
            hairOtherMt.SetFloat("_Hue", MainRole.Instance.headH);
            hairOtherMt.SetFloat("_Saturation", MainRole.Instance.headS);
        }
    }

    /// <summary>
    /// No next step is passed, so UnlockStep ends in UnLockTools and every tool is left unlocked
    /// once the highlights check mark is active.
    /// </summary>
    public void OnHighLightsCompelete()
    {
        var targetTrans = useToolsTransList[7];
        ToolFly(toolsTrans, new Vector3(0.63f, -5.5f, 0), () =>
         {
             targetTrans.GetComponent<BoxCollider2D>().enabled = true;
             toolsTrans.Find("HighlightsTool/RightSpr").gameObject.SetActive(true);
             AudioManager.Instance.PlaySoundEffect("Tools/gou");
             UnlockStep(toolsTrans, "HighlightsTool/RightSpr", useToolsTransList[8].GetComponent<SpriteRenderer>(), HairStep.HairDye);
         });
    }

    /// <summary>
    /// A voice line plays when the counter is already 3 or more on entry, and then the counter
    /// restarts. Starting from 0, that is the 4th call and then every 3rd (7th, 10th and so on).
    /// Random.Range with int bounds excludes the upper bound, so the clip is Com/1 to Com/5.
    /// </summary>
    public void RandomPlaySound()
    {
        if(m_soundCount>=3)
        {
            int rIndex = UnityEngine.Random.Range(1, 6);
            AudioManager.Instance.PlaySoundEffect("Com/" + rIndex);
            m_soundCount = 0; 
        }
        m_soundCount++;
    }

    /// <summary>
    /// Uses the same hue table as highlights, but writes headColorH/headColorS and hairColorMt,
    /// then reloads all four colour textures for m_colorSetIndex.
    /// </summary>
    public void OnHairDyeClick(GameObject ob)
    {
        RandomPlaySound();
        Lv4Controller.Instance.ui.StarJudge();
        string index = ob.name.Substring(ob.name.IndexOf("_") + 1);

        float tHValue = 0;
        float tSValue = 1;
        switch (int.Parse(index))
        {
            case 1:
                tHValue = 292;
                tSValue = 1;
                break;
            case 2:
                tHValue = 17;
                tSValue = 1;
                break;
            case 3:
                tHValue = 0;
                tSValue = 0;
                break;
            case 4:
                tHValue = 215;
                tSValue = 1;
                break;
            case 5:
                tHValue = 0;
                tSValue = 1;
                break;
            case 6:
                tHValue = 138;
                tSValue = 1;
                break;
            case 7:
                tHValue = 235;
                tSValue = 1;
                break;
            case 8:
                tHValue = 330;
                tSValue = 1;
                break;
            default:
                break;
        }

        MainRole.Instance.headColorH = tHValue;
        MainRole.Instance.headColorS = tSValue;
        if (null != hairMt)
        {
            hairColorMt.SetFloat("_Hue", MainRole.Instance.headColorH);
            hairColorMt.SetFloat("_Saturation", MainRole.Instance.headColorS);
        }


        // The colour textures follow m_colorSetIndex, the last chosen style, not the dye index.
        // The dye only changes hue and saturation.
        MainRole.Instance.headColorFrontPath = string.Format("CTW0022/Lv4/haircolor/front/haircolor_front_{0}.png", m_colorSetIndex);
        MainRole.Instance.headColorPath1 = string.Format("CTW0022/Lv4/haircolor/head1/haircolor_head1_{0}.png", m_colorSetIndex);
        MainRole.Instance.headColorPath2 = string.Format("CTW0022/Lv4/haircolor/head2/haircolor_head2_{0}.png", m_colorSetIndex);
        MainRole.Instance.headColorPath3 = string.Format("CTW0022/Lv4/haircolor/head3/haircolor_head3_{0}.png", m_colorSetIndex);

        LoadOrReplaceTex(MainRole.Instance.headColorFrontPath, hc1, t =>
        {
            hhairPs.Play();
        });
        LoadOrReplaceTex(MainRole.Instance.headColorPath1, hc2, t =>
        {
           
        });
        LoadOrReplaceTex(MainRole.Instance.headColorPath2, hc3, t =>
        {
            
        });
        LoadOrReplaceTex(MainRole.Instance.headColorPath3, hc4, t =>
        {
            
        });

        
    }

    /// <summary>
    /// Copies the highlight hue and saturation into the colour values, so without a dye the colour
    /// layer follows the highlights; for example, highlights at hue 17 give colour hue 17. The
    /// colour paths return to set 9, but only the front texture on hc1 is reloaded.
    /// </summary>
    public void OnHairDyeResetClick()
    {
        MainRole.Instance.headColorH = MainRole.Instance.headH;
        MainRole.Instance.headColorS = MainRole.Instance.headS;
        if (null != hairMt)
        {
            hairColorMt.SetFloat("_Hue", MainRole.Instance.headColorH);
            hairColorMt.SetFloat("_Saturation", MainRole.Instance.headColorS);
        }

        MainRole.Instance.headColorFrontPath = "CTW0022/Lv4/haircolor/front/haircolor_front_9.png";
        MainRole.Instance.headColorPath1 = "CTW0022/Lv4/haircolor/head1/haircolor_head1_9.png";
        MainRole.Instance.headColorPath2 = "CTW0022/Lv4/haircolor/head2/haircolor_head2_9.png";
        MainRole.Instance.headColorPath3 = "CTW0022/Lv4/haircolor/head3/haircolor_head3_9.png";

        LoadOrReplaceTex(MainRole.Instance.headColorFrontPath, hc1);

    }

    /// <summary>
    /// The last step. After the bar returns and the dye check shows, the UI's AllCopmelete is
    /// called instead of UnlockStep.
    /// </summary>
    public void OnHairDyeCompelete()
    {
        var targetTrans = useToolsTransList[8];
        ToolFly(toolsTrans, new Vector3(0.63f, -5.5f, 0), () =>
         {
             targetTrans.GetComponent<BoxCollider2D>().enabled = true;
             toolsTrans.Find("HairDyeTool/RightSpr").gameObject.SetActive(true);
             AudioManager.Instance.PlaySoundEffect("Tools/gou");
             Lv4Controller.Instance.ui.AllCopmelete();
         });
    }
    #endregion


    /// <summary>
    /// Consumes one comb trigger report per call, and counts it as a stroke only if the comb has
    /// moved more than 0.1 local units since the previous check. Each counted stroke lowers _dySr's
    /// alpha by 0.01 and raises progress by 0.01, so from a fully visible layer about 100 strokes
    /// finish the step.
    /// </summary>
    private void DealComb()
    {
        var targetTrans = useToolsTransList[3];

        if (null != targetTrans && m_toolsTriggerList[3])
        {
            m_toolsTriggerList[3] = false;
            Vector3 currentV = targetTrans.localPosition;
            float pathX = currentV.x - combOldV.x;
            float pathY = currentV.y - combOldV.y;
            // Squaring the absolute value equals squaring, so this is the straight-line distance.
            // From (0,0) to (0.08,0.07) it is sqrt(0.0064 + 0.0049) ≈ 0.106, which counts.
            float powX = Mathf.Pow(Mathf.Abs(pathX), 2);
            float powY = Mathf.Pow(Mathf.Abs(pathY), 2);
            float strokeLength = Mathf.Sqrt(powX + powY);
            // Updated on every check, even short ones, so slow movement in many small steps never
            // adds up to a stroke.
            combOldV = currentV;
            if (strokeLength > 0.1f)
            {
                float delta = 0.01f;
                float alpha = _dySr.GetComponent<SpriteRenderer>().color.a;
                alpha -= delta;
                if (alpha < 0)
                {
                    alpha = 0;
                }
                clipValue += delta;
                Lv4Controller.Instance.ui.SetProgress(clipValue, "Tools/swab");
                if (clipValue >= 1f)
                {
                    clipValue = 1;
                }
                _dySr.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
                // Completion depends on the layer's alpha reaching 0, not on clipValue, which is
                // only capped at 1 after the bar has been updated.
                if (alpha <= 0f)
                {
                    DealCombBySelf();
                }
            }
        }
    }

    /// <summary>
    /// Retires the comb inside a collider guard. It is returned to its tray and marked, and after
    /// GOStar the tray flies to x = 16 before UnlockStep reveals the curlers.
    /// </summary>
    private void DealCombBySelf()
    {
        var targetTrans = useToolsTransList[3];
        if (targetTrans.GetComponent<BoxCollider2D>() != null)
        {
            RemoveSdAndBc2d(targetTrans);
            targetTrans.localEulerAngles = Vector3.zero;
            targetTrans.transform.DOKill();
            targetTrans.localScale = Vector3.one * 0.5f;
            targetTrans.localEulerAngles = Vector3.zero;
            targetTrans.DOLocalMove(Vector3.zero, 1f).OnComplete(() =>
            {
                SpriteRenderer sr = targetTrans.GetComponent<SpriteRenderer>();
                if (null != sr)
                {
                    sr.sortingOrder = 33;
                }
                pzTrans.Find("pz2Tool/CombTool/RightSpr").gameObject.SetActive(true);
                AudioManager.Instance.PlaySoundEffect("Tools/gou");

                var ui = Lv4Controller.Instance.ui;
                ui.GOStar(() =>
                {
                    clipValue = 0;
                    ToolFly(pzTrans, new Vector3(16, 0, 0), () =>
                     {
                        // With Rebonding as the next step, rebonding and every later tool stay
                        // locked while the curlers become usable.
                        UnlockStep(pzTrans.Find("pz2Tool"), "CombTool/RightSpr", useToolsTransList[4].GetComponent<SpriteRenderer>(), HairStep.HairCurler, HairStep.Rebonding);
                        Lv4Controller.Instance.ui.SetProgress(clipValue);
                     });
                });
            });
        }
    }

    
}
