/*
 * Runs the makeup level's screen. PreLoad finds child objects by path and fills their images with
 * sprites from streaming assets. Picking a category resets its shade toggles and slides in the
 * shade list. Picking a shade loads that shade's texture into the matching draggable tool and
 * slides the tool in. Shared fields carry the open category, the tool on screen and a hiding flag
 * between handlers, so JudgeFinish ticks a category only when another is chosen or the panel
 * closes. Every second shade pick flies a star into the progress bar, and once all six categories
 * are ticked, JudgeFinish calls ShowFinishBtn.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Bones2D;

/// <summary>
/// buttonFinish, firSelectTrans, secSelectTrans, ShowSecSelect and the dialog helpers used below
/// are not declared in this class, so they are members inherited from CommonUIManager.
/// </summary>
public class Lv2Ui : CommonUIManager
{
    /// <summary>
    /// Full progress value.
    /// </summary>
    const float ALLCOMPELETE = 100;
    /// <summary>
    /// 当前选择的化妆品
    /// </summary>
    private MakeUpType m_muType = MakeUpType.None;
    /// <summary>
    /// 进度条每次增加值
    /// </summary>
    private float m_compeleteAdd = 10f;
    /// <summary>
    /// Set from the start of HideTool's slide-out until its completion, or until ShowMakeUpTool
    /// interrupts it. While it is set, ShowMakeUpTool treats the current tool as hidden even though
    /// it is still active, and slides it in again.
    /// </summary>
    private bool m_isHideTool;
    /// <summary>
    /// Besides playing named states, its GameObject carries the Armature whose eye_shadow mesh
    /// receives the painted texture in BackFirSelectByMakeUp.
    /// </summary>
    public Animator girlAnimator;
    private Transform m_coathTrans;
    /// <summary>
    /// Anchored position of toStarRTrans read once in Start. FlyStar uses it as the end point of
    /// each star after reparenting the star to toObj.
    /// </summary>
    private Vector2 m_toStarPos;
    /// <summary>
    /// Receives the fraction m_compeleteCur / ALLCOMPELETE after each star lands, and its txt/cur
    /// child shows the raw value, for example 30 beside a fraction of 0.3.
    /// </summary>
    public ProgressBar bar;
    /// <summary>
    /// 当前完成度
    /// </summary>
    private float m_compeleteCur;
    /// <summary>
    /// Counts shade picks across all categories and is never reset here. StarJudge flies a star on
    /// every even value.
    /// </summary>
    public int m_curClickCount = 0;
    /// <summary>
    /// 是否已经获得星星
    /// </summary>
    private bool m_star;

    private int m_soundCount = 0;//声音播放的次数，播三次放一次动画
    #region 变量
    /// <summary>
    /// Switched off while eye shadow or lashes are being applied, and switched back on when the
    /// second panel closes.
    /// </summary>
    public MeshRenderer eyeMr;
    public List<Sprite> lipList;
    /// <summary>
    /// Draggable tools, one per category. A shade pick loads that shade's texture into the tool's
    /// sourceTex slot, and for lipstick also into sourceTex2, then slides the tool in.
    /// </summary>
    public MakeupTool browTool;
    public MakeupTool blusherTool;
    public MakeupTool eyelineTool;
    public MakeupTool eyeshadowTool;
    public MakeupTool eyelashTool;
    public MakeupTool lipstickTool;
    /// <summary>
    /// Shade lists, one per category. PreLoad fills their child images by name, each category
    /// handler clears their toggles, and ShowSecSelect receives them.
    /// </summary>
    public RectTransform browIcons;
    public RectTransform eyeLinerIcons;
    public RectTransform eyeShadowIcons;
    public RectTransform lashIcons;
    public RectTransform blusherIcons;
    public RectTransform lipstickIcons;
    /// <summary>
    /// Tool currently shown or sliding. ShowMakeUpTool writes it through its ref parameter, and
    /// HideTool clears it only if no other tool replaced it meanwhile.
    /// </summary>
    private RectTransform m_CurTool;
    public RectTransform toStarRTrans;

    /// <summary>
    /// 当前选择的图片列表
    /// </summary>
    private RectTransform m_curIcons;
    #endregion

    #region UI组件
    /// <summary>
    /// Bottom-right tool images, found by BindController and given their tool sprites in PreLoad.
    /// </summary>
    private Image _browImg;
    private Image _blusherImg;
    private Image _eyeLinerImg;
    private Image _shadowImg;
    private Image _lashImg;
    private Image _lipstickImg;

    private Image _sp2Img;
    private Image _sp1Img;
    private Image _spDoneImg;
    private Image _sp2UpImg;
    private Image _sp2DownImg;

    /// <summary>
    /// Each category cell in the first panel has four images: ring2 as sbg, ring1 as bg, the
    /// category icon, and the shared tick sprite as done.
    /// </summary>
    private Image _browSbgImg;
    private Image _browbgImg;
    private Image _browIconImg;
    private Image _browDoneImg;

    private Image _eyeLinerSbgImg;
    private Image _eyeLinerBgImg;
    private Image _eyeLinerIconImg;
    private Image _eyeLinerDoneImg;

    private Image _eyeShadowSbgImg;
    private Image _eyeShadowBgImg;
    private Image _eyeShadowIconImg;
    private Image _eyeShadowDoneImg;

    private Image _lashSbgImg;
    private Image _lashBgImg;
    private Image _lashIconImg;
    private Image _lashDoneImg;

    private Image _blusherSbgImg;
    private Image _blusherBgImg;
    private Image _blusherIconImg;
    private Image _blusherDoneImg;

    private Image _lipstickSbgImg;
    private Image _lipstickBgImg;
    private Image _lipstickIconImg;
    private Image _lipstickDoneImg;

    private Image _cameraImg;
    private Image _mapImg;

    private Image _doneImg;

    private Image _starProBgImg;
    private Image _starImg;
    private Image _starProImg;
    private Image _centerStarImg;
    /// <summary>
    /// JudgeFinish relies on each tick object's activeSelf as its only record that a category is
    /// done. All six active leads to the finish button.
    /// </summary>
    public GameObject browDoneObj;
    public GameObject eyeLinerDoneObj;
    public GameObject eyeShadowDoneObj;
    public GameObject lashDoneObj;
    public GameObject blusherDoneObj;
    public GameObject lipstickDoneObj;

    /// <summary>
    /// Turned on by OverPlayCoatch when the guide character is put away.
    /// </summary>
    public GameObject hideObj1;
    public GameObject hideObj2;
    public GameObject hideObj3;
    /// <summary>
    /// Template copied once per flying star. The copy is destroyed when its flight ends.
    /// </summary>
    public GameObject starCloneObj;
    /// <summary>
    /// The star starts under fromObj, which must carry a ParticleSystem, and then moves under toObj
    /// for the flight to m_toStarPos.
    /// </summary>
    public GameObject toObj;
    public GameObject fromObj;

    /// <summary>
    /// Painting surface shown during eye shadow. When the panel closes, its RenderTexturePainter
    /// canvas material is handed to the armature's eye_shadow mesh.
    /// </summary>
    public GameObject eShadowObj;
    #endregion
    /// <summary>
    /// Guide dialog, built on the first Lv2Guid1 call if the inspector left it empty, and reused
    /// after that.
    /// </summary>
    public Transform _carolTrans;

    /// <summary>
    /// Dialog arrow parts that BindController finds by path. PreLoad sets their sprites through
    /// SpriteRenderer, so each one needs that component.
    /// </summary>
    private Transform _dUpTrans;
    private Transform _dDownTrans;
    private Transform _dLeftTrans;
    private Transform _dRightTrans;

    /// <summary>
    /// Switched off while eye shadow is painted and on while lashes are applied.
    /// </summary>
    public MeshRenderer shadowMr;

    #region Unity回掉
    void Start ()
    {
        // Read only once, so moving toStarRTrans afterwards does not change where later stars
        // land.
        m_toStarPos = toStarRTrans.anchoredPosition;
    }
    #endregion
    #region 加载图片资源
    /// <summary>
    /// BindController must run first because every image set below is a field it assigns. Each
    /// category cell reuses the same ring and tick files, fetched once per cell.
    /// </summary>
    public override void PreLoad()
    {
        BindController();
        _browImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Lv2/makeup/tools/eyebrow_pen.png", ResManager.AssetPath.StreamingAssets).sprite;
        _blusherImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Lv2/makeup/tools/blusher_brush.png", ResManager.AssetPath.StreamingAssets).sprite;
        _eyeLinerImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Lv2/makeup/tools/eyeline_pen.png", ResManager.AssetPath.StreamingAssets).sprite;
        _shadowImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Lv2/makeup/tools/eyeshadow_pen.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lashImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Lv2/makeup/tools/eyelash_brush.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lipstickImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Lv2/makeup/tools/lipstick_1.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        _sp2Img.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/uibar2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _sp1Img.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/uibar1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _spDoneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/xuanze.png", ResManager.AssetPath.StreamingAssets).sprite;
        _sp2UpImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/up.png", ResManager.AssetPath.StreamingAssets).sprite;
        _sp2DownImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/down.png", ResManager.AssetPath.StreamingAssets).sprite;

        _browSbgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _browbgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _browIconImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Icon/tools/brow.png", ResManager.AssetPath.StreamingAssets).sprite;
        _browDoneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        _eyeLinerSbgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _eyeLinerBgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _eyeLinerIconImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Icon/tools/eyeline.png", ResManager.AssetPath.StreamingAssets).sprite;
        _eyeLinerDoneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        _eyeShadowSbgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _eyeShadowBgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _eyeShadowIconImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Icon/tools/eyeshadow.png", ResManager.AssetPath.StreamingAssets).sprite;
        _eyeShadowDoneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        _lashSbgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lashBgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lashIconImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Icon/tools/eyelash.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lashDoneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        _blusherSbgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _blusherBgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _blusherIconImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Icon/tools/brush.png", ResManager.AssetPath.StreamingAssets).sprite;
        _blusherDoneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        _lipstickSbgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lipstickBgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lipstickIconImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/Icon/tools/lipstick.png", ResManager.AssetPath.StreamingAssets).sprite;
        _lipstickDoneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        _cameraImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/camera.png", ResManager.AssetPath.StreamingAssets).sprite;
        _mapImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/map.png", ResManager.AssetPath.StreamingAssets).sprite;
        _doneImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/yes.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starProBgImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/jdt1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _centerStarImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starProImg.sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/jdt2.png", ResManager.AssetPath.StreamingAssets).sprite;

        // These four dialog parts use SpriteRenderer rather than UI Image, so their sprite is set
        // through that component.
        _dUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dLeftTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.
            GetAsset("DALMELIA0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets).sprite;

        // Each shade list is filled from its children's names. LoadIconByUI turns a cell name into
        // a file number appended to the given prefix.
        LoadIconByUI(browIcons, "DALMELIA0022/Icon/brow/brow_");
        LoadIconByUI(eyeLinerIcons, "DALMELIA0022/Icon/eyeline/eyeline_");
        LoadIconByUI(blusherIcons, "DALMELIA0022/Icon/blusher/blusher_");
        LoadIconByUI(eyeShadowIcons, "DALMELIA0022/Icon/eyeshadow/eyeshadow_");
        LoadIconByUI(lashIcons, "DALMELIA0022/Icon/eyelash/eyelash_");
        LoadIconByUI(lipstickIcons, "DALMELIA0022/Icon/mouth/mouth_");
    }
    /// <summary>
    /// Calls ResManager.DisposeAll with false when this screen's object is destroyed, tying that
    /// call to the screen's lifetime.
    /// </summary>
    void OnDestroy()
    {
        ResManager.Instance.DisposeAll(false);
    }
    /// <summary>
    /// Looks up fixed child paths under this transform. Find returns null for a path that does not
    /// exist, so renaming or moving an object in the hierarchy makes the following GetComponent
    /// call throw.
    /// </summary>
    public override void BindController()
    {
        #region 底部工具
        _browImg = transform.Find("Bottom_Right_Anchor/EyebrowTool/u").GetComponent<Image>();
        _blusherImg = transform.Find("Bottom_Right_Anchor/BlusherTool/u").GetComponent<Image>();
        _eyeLinerImg = transform.Find("Bottom_Right_Anchor/EyelinerTool/u").GetComponent<Image>();
        _shadowImg = transform.Find("Bottom_Right_Anchor/EyeshadowTool/u").GetComponent<Image>();
        _lashImg = transform.Find("Bottom_Right_Anchor/EyelashTool/u").GetComponent<Image>();
        _lipstickImg = transform.Find("Bottom_Right_Anchor/LipstickTool/u").GetComponent<Image>();
        #endregion
        #region 选择面板
        _sp1Img = transform.Find("Anchor_Left/UIbar/1stSelectPanel").GetComponent<Image>();
        _sp2Img = transform.Find("Anchor_Left/UIbar/2ndSelectPanel").GetComponent<Image>();
        _spDoneImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/BtnDone/Img").GetComponent<Image>();
        _sp2UpImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/UpArrow").GetComponent<Image>();
        _sp2DownImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/DownArrow").GetComponent<Image>();

        _browSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Brow/sbg").GetComponent<Image>();
        _browbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Brow/bg").GetComponent<Image>();
        _browIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Brow/Icon").GetComponent<Image>();
        _browDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Brow/done").GetComponent<Image>();

        _eyeLinerSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeLiner/sbg").GetComponent<Image>();
        _eyeLinerBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeLiner/bg").GetComponent<Image>();
        _eyeLinerIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeLiner/Icon").GetComponent<Image>();
        _eyeLinerDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeLiner/done").GetComponent<Image>();

        _eyeShadowSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeShadow/sbg").GetComponent<Image>();
        _eyeShadowBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeShadow/bg").GetComponent<Image>();
        _eyeShadowIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeShadow/Icon").GetComponent<Image>();
        _eyeShadowDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/EyeShadow/done").GetComponent<Image>();

        _lashSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lash/sbg").GetComponent<Image>();
        _lashBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lash/bg").GetComponent<Image>();
        _lashIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lash/Icon").GetComponent<Image>();
        _lashDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lash/done").GetComponent<Image>();

        _blusherSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Blusher/sbg").GetComponent<Image>();
        _blusherBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Blusher/bg").GetComponent<Image>();
        _blusherIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Blusher/Icon").GetComponent<Image>();
        _blusherDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Blusher/done").GetComponent<Image>();

        _lipstickSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lipstick/sbg").GetComponent<Image>();
        _lipstickBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lipstick/bg").GetComponent<Image>();
        _lipstickIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lipstick/Icon").GetComponent<Image>();
        _lipstickDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Lipstick/done").GetComponent<Image>();
        #endregion
        #region 右上左上按钮
        _cameraImg = transform.Find("AnchorLetTop/BtnCamera").GetComponent<Image>();
        _mapImg = transform.Find("AnchorTopRight/Map").GetComponent<Image>();
        _doneImg = transform.Find("AnchorTopRight/DoneObj/Done").GetComponent<Image>();
        _starProBgImg = transform.Find("AnchorTop/ProgressObj/bgImage").GetComponent<Image>();
        _starImg = transform.Find("AnchorTop/ProgressObj/bgImage/star").GetComponent<Image>();
        _centerStarImg = transform.Find("AnchorCenter/star").GetComponent<Image>();
        _starProImg = transform.Find("AnchorTop/ProgressObj/bgImage/bar").GetComponent<Image>();
        #endregion
        _dUpTrans = transform.Find("Show/Dialog/Up");
        _dDownTrans = transform.Find("Show/Dialog/Down");
        _dLeftTrans = transform.Find("Show/Dialog/Left");
        _dRightTrans = transform.Find("Show/Dialog/Right");
    }

    /// <summary>
    /// Visits every Image under rtf, including rtf itself, but skips inactive children because
    /// GetComponentsInChildren is called without true. It picks a sprite by the image's own name:
    /// bg, selectd or Icon. Every visited image is then resized to its sprite's native size,
    /// including images that matched no name.
    /// </summary>
    private void LoadIconByUI(RectTransform rtf, string path)
    {
        foreach (Image image in rtf.GetComponentsInChildren<Image>())
        {
            if (image.name.Equals("bg"))
            {
                image.sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/ring3.png",
                    ResManager.AssetPath.StreamingAssets).sprite;
            }
            if (image.name.Equals("selectd"))
            {
                image.sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/ring4.png",
                    ResManager.AssetPath.StreamingAssets).sprite;
            }
            if (image.name.Equals("Icon"))
            {
                string name = image.transform.parent.name;
                if (name.Contains("Item"))
                {
                    // Parses the text after the first underscore of the parent's name. A parent
                    // named Item_07 with prefix brow/brow_ gives brow/brow_7.png. A name without
                    // an underscore makes IndexOf return -1, so the whole name is parsed and
                    // int.Parse throws.
                    int index = int.Parse(name.Substring(name.IndexOf("_") + 1));
                    string url = path + index + ".png";
                    image.sprite = ResManager.Instance.GetAsset(url,
                        ResManager.AssetPath.StreamingAssets).sprite;
                }
                else
                {
                    // Icon images whose parent name lacks Item get the reset icon instead of a
                    // numbered shade.
                    image.sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/reset.png",
                        ResManager.AssetPath.StreamingAssets).sprite;
                }
            }
            image.SetNativeSize();
        }
    }
    #endregion
    #region 点击事件
    /// <summary>
    /// Plays the click sound and sets buttonFinish.enabled to false right after the tween starts.
    /// The button slides 60 units on local X over half a second. When the slide ends, the first
    /// panel is hidden, the saved level value is raised, the alert is shown and the finish button
    /// is hidden.
    /// </summary>
    public override void OnClickFinish()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f, true);
        buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            HideFirSelect();
            // Only raises the stored value. A stored value already at 3 or above is kept, and an
            // unset key reads as 1.
            if (PlayerPrefs.GetInt("OpenLv", 1) < 3)
            {
                PlayerPrefs.SetInt("OpenLv", 3);
            }
            RoleJfController.CreateAlert().Show(null);
            HideFinishBtn();
        });
        buttonFinish.enabled = false;
    }
    /// <summary>
    /// 退出选择收个界面
    /// </summary>
    public void BackFirSelectByMakeUp()
    {
        // Returns before changing anything when the controller has no view.
        Lv2View view = Lv2Controller.Instance.view;
        if (view == null)
            return;
        // Runs on every close, whatever category was open. The painter's canvas material and its
        // main texture go to the eye_shadow mesh before eShadowObj is deactivated, so the painted
        // strokes stay on the face.
        girlAnimator.GetComponent<Armature>().ChangeSpriteMesh("eye_shadow",
            eShadowObj.GetComponent<RenderTexturePainter>().canvasMat.mainTexture,
            eShadowObj.GetComponent<RenderTexturePainter>().canvasMat, true);
        eShadowObj.SetActive(false);
        eyeMr.enabled = true;
        // Plays 022_girl_breath, replacing girl_close or girl_open set by the eye handlers.
        girlAnimator.Play("022_girl_breath");
        HideTool();
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f, true);
        // Each panel's running tweens are killed before its new slide, so an unfinished slide does
        // not fight the new one. The first panel moves to 465 only after the second reaches 0.
        DOTween.Kill(secSelectTrans);
        secSelectTrans.DOAnchorPosX(0, 0.75f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            DOTween.Kill(firSelectTrans);
            firSelectTrans.DOAnchorPosX(465, 0.75f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                // JudgeFinish runs only after both slides finish, so the tick for the category
                // being left appears last.
                JudgeFinish();
            });
            if (m_curIcons != null && m_curIcons.gameObject != null)
            {
                DestroyImmediate(m_curIcons.gameObject);
            }
        });
    }
    /// <summary>
    /// 解锁所有内容
    /// </summary>
    public void UnlockContents()
    {
        // Passes true so inactive icons in all six lists are unlocked as well.
        foreach (ToolIconButton icon in browIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            icon.Unlock();
        }
        foreach (ToolIconButton icon in blusherIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            icon.Unlock();
        }
        foreach (ToolIconButton icon in eyeLinerIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            icon.Unlock();
        }
        foreach (ToolIconButton icon in eyeShadowIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            icon.Unlock();
        }
        foreach (ToolIconButton icon in lipstickIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            icon.Unlock();
        }
        foreach (ToolIconButton icon in lashIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            icon.Unlock();
        }
    }
    /// <summary>
    /// 解锁关卡
    /// </summary>
    public void UnlockLevels()
    {
    }
    /// <summary>
    /// 选择眉毛化妆品按钮的响应
    /// </summary>
    public void OnBrowToolSelect()
    {
        AudioManager.Instance.PlaySoundEffect("Tools/meimao", 1f, 0f, true);
        // JudgeFinish runs before m_muType is overwritten, so it ticks the category being left,
        // not brow. On the very first pick m_muType is None and nothing is ticked.
        JudgeFinish();
        m_muType = MakeUpType.Brow;

        // Clearing every toggle needs allowSwitchOff, or the ToggleGroup refuses to turn off its
        // last active toggle. The group is locked again afterwards so one toggle stays on once the
        // user picks.
        browIcons.GetComponent<ToggleGroup>().allowSwitchOff = true;
        foreach (Toggle tog in browIcons.GetComponentsInChildren<Toggle>())
        {
            tog.isOn = false;
        }
        browIcons.GetComponent<ToggleGroup>().allowSwitchOff = false;
        ShowSecSelect(browIcons);
    }

    /// <summary>
    /// 选择眼线按钮的响应
    /// </summary>
    public void OnEyeLinerToolSelect()
    {
        AudioManager.Instance.PlaySoundEffect("Tools/yanxian", 1f, 0f, true);
        // Same order as the brow handler: the category being left is ticked, then the liner list
        // is cleared and shown.
        JudgeFinish();
        m_muType = MakeUpType.Liner;
        eyeLinerIcons.GetComponent<ToggleGroup>().allowSwitchOff = true;
        foreach (Toggle tog in eyeLinerIcons.GetComponentsInChildren<Toggle>())
        {
            tog.isOn = false;
        }
        eyeLinerIcons.GetComponent<ToggleGroup>().allowSwitchOff = false;
        ShowSecSelect(eyeLinerIcons);
    }

    /// <summary>
    /// 选择眼影化妆品按钮的响应
    /// </summary>
    public void OnEyeShadowToolSelect()
    {
        AudioManager.Instance.PlaySoundEffect("Tools/Which eye shadow should I pick", 1f, 0f, true);
        // Hides the eye and shadow renderers and shows the painting surface. The girl's eyes are
        // set to the girl_close state before the list opens.
        eyeMr.enabled = false;
        shadowMr.enabled = false;
        eShadowObj.SetActive(true);
        JudgeFinish();
        m_muType = MakeUpType.Shadow;
        girlAnimator.Play("girl_close");
        eyeShadowIcons.GetComponent<ToggleGroup>().allowSwitchOff = true;
        foreach (Toggle tog in eyeShadowIcons.GetComponentsInChildren<Toggle>())
        {
            tog.isOn = false;
        }
        eyeShadowIcons.GetComponent<ToggleGroup>().allowSwitchOff = false;
        ShowSecSelect(eyeShadowIcons);
    }

    public void OnEyeLashToolSelect()
    {
        // Keeps the eye renderer off but turns the shadow renderer on. The girl plays girl_open
        // for lash application.
        eyeMr.enabled = false;
        shadowMr.enabled = true;
        JudgeFinish();
        m_muType = MakeUpType.Lash;
        girlAnimator.Play("girl_open");
        lashIcons.GetComponent<ToggleGroup>().allowSwitchOff = true;
        foreach (Toggle tog in lashIcons.GetComponentsInChildren<Toggle>())
        {
            tog.isOn = false;
        }
        lashIcons.GetComponent<ToggleGroup>().allowSwitchOff = false;
        ShowSecSelect(lashIcons);
    }

    /// <summary>
    /// 选择腮红化妆品按钮的响应
    /// </summary>
    public void OnBlusherToolSelect()
    {
        // Same order as the brow handler: the category being left is ticked, then the blusher list
        // is cleared and shown.
        AudioManager.Instance.PlaySoundEffect("Tools/saihong", 1f, 0f, true);
        JudgeFinish();
        m_muType = MakeUpType.Blusher;

        blusherIcons.GetComponent<ToggleGroup>().allowSwitchOff = true;
        foreach (Toggle tog in blusherIcons.GetComponentsInChildren<Toggle>())
        {
            tog.isOn = false;
        }
        blusherIcons.GetComponent<ToggleGroup>().allowSwitchOff = false;
        ShowSecSelect(blusherIcons);
    }

    /// <summary>
    /// 选择唇膏化妆品按钮的响应
    /// </summary>
    public void OnLipstickToolSelect()
    {
        // Same order as the brow handler, ending with the lipstick list shown.
        AudioManager.Instance.PlaySoundEffect("Tools/chuncai", 1f, 0f, true);
        JudgeFinish();
        m_muType = MakeUpType.Lipstick;
        lipstickIcons.GetComponent<ToggleGroup>().allowSwitchOff = true;
        foreach (Toggle tog in lipstickIcons.GetComponentsInChildren<Toggle>())
        {
            tog.isOn = false;
        }
        lipstickIcons.GetComponent<ToggleGroup>().allowSwitchOff = false;
        ShowSecSelect(lipstickIcons);
    }
    /// <summary>
    /// 协程改变化妆棉贴图
    /// </summary>
    /// <param name="url">图片url.</param>
    /// <param name="tool">对应的工具.</param>
    /// <param name="index">是u还是d，主要用与口红.</param>
    /// <param name="callBack">Call back.</param>
    private void ChangSourecTexAboutTool(string url, MakeupTool tool, int index = 0,
        System.Action callBack = null)
    {
        // Starts ChangeToolSourceTex on this component, so the load stops if this GameObject is
        // deactivated or destroyed.
        StartCoroutine(ChangeToolSourceTex(url, tool, index, callBack));
    }

    /// <summary>
    /// Loads the streaming-asset path plus url. Index 0 replaces the tool's sourceTex slot and
    /// index 1 replaces sourceTex2; these are the only slots handled. When two picks come quickly,
    /// two coroutines run, and whichever finishes last holds the slot.
    /// </summary>
    IEnumerator ChangeToolSourceTex(string url, MakeupTool tool, int index = 0,
        System.Action callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {

            if (index == 0 && tool.sourceTex)
            {
                // The previous texture in the slot is destroyed before the new one is stored, so
                // each pick leaves one texture per slot.
                DestroyImmediate(tool.sourceTex, false);
            }
            else if (index == 1 && tool.sourceTex2)
            {
                DestroyImmediate(tool.sourceTex2, false);
            }
            // textureNonReadable gives a texture that cannot be read back with GetPixels. Clamp
            // wrap stops edge pixels from repeating when the tool samples beyond 0 to 1.
            Texture2D tex = www.textureNonReadable;
            tex.wrapMode = TextureWrapMode.Clamp;
            if (index == 0)
            {
                tool.sourceTex = tex;
            }
            else if (index == 1)
            {
                tool.sourceTex2 = tex;
            }
            if (callBack != null)
                callBack();
        }
        // An error is only printed, after the texture step. The request is disposed in every case.
        if (www.error != null && www.error.Length > 0)
        {
            print(www.error);
        }
        www.Dispose();
    }
    /// <summary>
    /// 协成改变第二选择栏图片
    /// </summary>
    /// <param name="url">图片url.</param>
    /// <param name="icon">图片对应的Image组件.</param>
    private void ChangeIconAboutTool(string url, Image icon)
    {
        StartCoroutine(ChangeToolIcon(url, icon));
    }
    /// <summary>
    /// Loads an image and wraps it in a new full-rect sprite pivoted at the centre. It is set as
    /// overrideSprite, which the Image draws in place of sprite while leaving sprite unchanged.
    /// </summary>
    IEnumerator ChangeToolIcon(string url, Image icon)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            // The sprite of the previous pick and its texture are destroyed before the new sprite
            // is made, so each shade change does not leave the previous icon texture behind. The
            // overrideSprite falls back to the shared base sprite, which stays.
            if (icon && icon.overrideSprite != icon.sprite && icon.overrideSprite.texture)
            {
                DestroyImmediate(icon.overrideSprite.texture, false);
            }
            if (icon && icon.overrideSprite != icon.sprite)
            {
                DestroyImmediate(icon.overrideSprite, false);
            }

            Texture2D tex = www.textureNonReadable;
            tex.wrapMode = TextureWrapMode.Clamp;
            // At 100 pixels per unit, a 200 by 120 image becomes a sprite 2 by 1.2 units wide.
            icon.overrideSprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f,
                100f, 1, SpriteMeshType.FullRect);
        }
        if (www.error != null && www.error.Length > 0)
        {
            print(www.error);
        }
        www.Dispose();
    }

    /// <summary>
    /// 显示化妆工具
    /// </summary>
    /// <param name="curTool">当前显示的化妆工具</param>
    /// <param name="targetTool">要显示的化妆工具</param>
    /// <param name="dx">选择后的位置</param>
    /// <param name="time">动画时间</param>
    private void ShowMakeUpTool(ref RectTransform curTool, MakeupTool targetTool, float dx, float time)
    {
        // The ref parameter writes the new tool into m_CurTool before any slide, so a HideTool
        // started afterwards targets this tool.
        curTool = targetTool.transform as RectTransform;
        // A tool that is active and not sliding out only plays its jump animation. Otherwise it is
        // activated with dragging disabled and slid to dx with an OutBack ease, and dragging is
        // enabled again only when the slide ends.
        if (!targetTool.gameObject.activeSelf || m_isHideTool)
        {
            targetTool.gameObject.SetActive(true);
            targetTool.GetComponent<UGUIDrag>().enabled = false;
            AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0f, true);
            // Kills any slide-out still running on this tool so the slide-in wins. Its completion
            // then never runs, so the hiding flag is cleared here.
            DOTween.Kill(targetTool.transform as RectTransform);
            m_isHideTool = false;
            (targetTool.transform as RectTransform).DOAnchorPosX(dx, time).SetEase(Ease.OutBack).OnComplete(() =>
            {
                targetTool.GetComponent<UGUIDrag>().enabled = true;
            });
        }
        else
        {
            targetTool.PlayJumpAnim();
        }
    }
    /// <summary>
    /// 藏起化妆品
    /// </summary>
    public void HideTool()
    {
        // Slides the current tool to 120 on X over half a second with dragging disabled, then
        // deactivates it. Does nothing when no tool is current.
        if (m_CurTool)
        {
            DOTween.Kill(m_CurTool);
            m_isHideTool = true;
            m_CurTool.GetComponent<UGUIDrag>().enabled = false;
            // The local copy keeps the completion acting on this tool even if m_CurTool changes
            // during the slide.
            RectTransform tool = m_CurTool;
            m_CurTool.DOAnchorPosX(120, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                tool.gameObject.SetActive(false);
                // A tool shown meanwhile stays the current one.
                if (m_CurTool == tool)
                {
                    m_CurTool = null;
                }
                m_isHideTool = false;
            });
        }
    }
    /// <summary>
    /// 选择眉毛化妆棉
    /// </summary>
    /// <param name="i">编号</param>
    public void OnBrowSelect(string i)
    {
        // Each shade pick plays a random line, may play a girl animation and counts toward a star.
        // It then loads the brow texture for shade i into browTool and brings the tool in at x
        // -150 over 0.7 seconds.
        Lv2Controller.Instance.view.RandomPlaySound();
        RandomPlayAnimatorByGirl();
        StarJudge();
        // i is spliced into the path as text, so 3 gives brow_3.png and 03 gives brow_03.png.
        string url = "DALMELIA0022/Lv2/makeup/brow/brow_" + i + ".png";
        StartCoroutine(ChangeToolSourceTex(url, browTool));
        ShowMakeUpTool(ref m_CurTool, browTool, -150, 0.7f);
    }
    /// <summary>
    /// 选择眼线化妆棉
    /// </summary>
    public void OnEyeLinerSelect(string i)
    {
        Lv2Controller.Instance.view.RandomPlaySound();
        RandomPlayAnimatorByGirl();
        StarJudge();
        string url = "DALMELIA0022/Lv2/makeup/eyeline/eyeline_" + i + ".png";
        StartCoroutine(ChangeToolSourceTex(url, eyelineTool));
        ShowMakeUpTool(ref m_CurTool, eyelineTool, -150, 0.7f);
    }

    /// <summary>
    /// 选择眼影化妆棉
    /// </summary>
    public void OnEyeShoadowSelect(string i)
    {
        // This handler has no RandomPlayAnimatorByGirl call, so the girl_close state set by
        // OnEyeShadowToolSelect is not replaced here.
        Lv2Controller.Instance.view.RandomPlaySound();
        StarJudge();
        string url = "DALMELIA0022/Lv2/makeup/eyeshadow/eyeshadow_" + i + ".png";
        StartCoroutine(ChangeToolSourceTex(url, eyeshadowTool));
        ShowMakeUpTool(ref m_CurTool, eyeshadowTool, -150, 0.7f);
    }
    /// <summary>
    /// 选择睫毛化妆棉
    /// </summary>
    /// <param name="i">Number.</param>
    public void OnEyeLashSelect(string i)
    {
        Lv2Controller.Instance.view.RandomPlaySound();
        // As with eye shadow, the girl's animation is not changed here, so girl_open keeps
        // playing.
        StarJudge();
        string url = "DALMELIA0022/Lv2/makeup/eyelash/eyelash_" + i + ".png";
        StartCoroutine(ChangeToolSourceTex(url, eyelashTool));
        ShowMakeUpTool(ref m_CurTool, eyelashTool, -150, 0.7f);
    }
    /// <summary>
    /// 选择腮红化妆棉
    /// </summary>
    public void OnBlusherSelect(string i)
    {
        Lv2Controller.Instance.view.RandomPlaySound();
        RandomPlayAnimatorByGirl();
        StarJudge();
        string url = "DALMELIA0022/Lv2/makeup/blusher/blusher_" + i + ".png";
        StartCoroutine(ChangeToolSourceTex(url, blusherTool));
        ShowMakeUpTool(ref m_CurTool, blusherTool, -150, 0.7f);
    }
    /// <summary>
    /// 选择口红化妆棉，由于口红有上唇和下唇所以有两个图片
    /// </summary>
    public void OnLipstickSelect(string i)
    {
        Lv2Controller.Instance.view.RandomPlaySound();
        RandomPlayAnimatorByGirl();
        StarJudge();
        // Three loads run at once. The tool's u image gets the shade's lipstick picture as an
        // override sprite, slot 0 gets the upper-lip texture and slot 1 the lower-lip texture. The
        // tool stops at -138 rather than -150.
        string url = "DALMELIA0022/Lv2/makeup/tools/lipstick_" + i + ".png";
        StartCoroutine(ChangeToolIcon(url, lipstickTool.transform.Find("u").GetComponent<Image>()));
        url = "DALMELIA0022/Lv2/makeup/lipstick/mouth_u_" + i + ".png";
        StartCoroutine(ChangeToolSourceTex(url, lipstickTool));
        url = "DALMELIA0022/Lv2/makeup/lipstick/mouth_d_" + i + ".png";
        StartCoroutine(ChangeToolSourceTex(url, lipstickTool, 1));
        ShowMakeUpTool(ref m_CurTool, lipstickTool, -138, 0.7f);
    }

    /// <summary>
    /// 第一次进入显示对话
    /// </summary>
    /// <param name="cb">回掉函数</param>
    public void Lv2Guid1(System.Action cb = null)
    {
        // Built from the ani3 character only when the field is empty. It is deactivated during
        // setup and activated again below, so later calls reuse it.
        if (null == _carolTrans)
        {
            _carolTrans = CloneShowDialog("ani3", Vector2.zero);
            SetCaracterInfo(_carolTrans, "DALMELIA0022/ani3", "022_girl_breath", 1f, new Vector2(-175f, -953f), null);
            _carolTrans.gameObject.SetActive(false);
        }
        _carolTrans.gameObject.SetActive(true);
        SetTxtInfo(_carolTrans, "A cool makeup style \ngoes well with our \nroller skating style.",
            new Vector2(-78f, 80f));
        SetDialogInfo(_carolTrans, Vector2.one * 100f, new Vector2(-82f, 107f),
            new Vector2(-82f, 49f), new Vector2(-204f, 49f), true);
        // Once the character is shown, the guide animation and voice play and the dialog scales
        // in.
        ShowCaracter(_carolTrans, () =>
        {
            _carolTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_makeup");
            AudioManager.Instance.PlaySoundEffect(
                "VO/3 - guide/(makeup)A cool makeup style goes well with our roller skating style", 1f, 0f, true);
            ScaleDialogOnly(_carolTrans, true);
        });
        // Both AfterTime calls are started here, not inside ShowCaracter's callback, so their 4.5
        // and 5 second delays count from this call.
        AfterTime(4.5f, () =>
        {
            ScaleDialogOnly(_carolTrans, false);
        });
        AfterTime(5, () =>
        {
            if (cb != null)
            {
                cb();
            }
        });
    }

    /// <summary>
    /// Shows the three objects again and hides the guide. _carolTrans is read without a null check,
    /// so Lv2Guid1 must have run first or the field must be set in the inspector.
    /// </summary>
    public void OverPlayCoatch()
    {
        hideObj1.SetActive(true);
        hideObj2.SetActive(true);
        hideObj3.SetActive(true);
        _carolTrans.gameObject.SetActive(false);
    }
    /// <summary>
    /// The star spawns at zero scale, pops to double size in 0.2 seconds, then spins one turn and
    /// flies to m_toStarPos in 0.5 seconds while shrinking back. Progress is added only when the
    /// flight ends, so a star destroyed mid-flight adds nothing.
    /// </summary>
    private void FlyStar(GameObject fromObj)
    {
        GameObject starObj = Instantiate(starCloneObj);
        // anchoredPosition is reset after parenting, so the star starts at fromObj's anchor
        // whatever its prior position.
        starObj.transform.parent = fromObj.transform;
        starObj.transform.localScale = Vector3.zero;
        starObj.transform.localEulerAngles = Vector3.zero;
        starObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        DOTween.Kill(starObj.transform);
        fromObj.GetComponent<ParticleSystem>().Play();
        AudioManager.Instance.PlaySoundEffect("Tools/particle", 1f, 0f, true);
        starObj.transform.DOScale(Vector3.one * 2, 0.2f).OnComplete(() =>
        {
            // Reparenting through transform.parent keeps world position, so the flight starts
            // where the pop ended.
            starObj.transform.parent = toObj.transform;
            starObj.transform.DOScale(Vector3.one, 0.7f);
            starObj.transform.DOLocalRotate(new Vector3(0, 0, -360), 0.5f, RotateMode.FastBeyond360);
            starObj.GetComponent<RectTransform>().DOAnchorPos(m_toStarPos, 0.5f).OnComplete(() =>
            {
                Destroy(starObj);
                starObj = null;
                // Adds 10 per star. After nine stars the value is 90, and the tenth reaches 100
                // and awards the saved star once through m_star. Each later star adds 10 and is
                // clamped back to 100.
                m_compeleteCur += m_compeleteAdd;
                if (m_compeleteCur >= ALLCOMPELETE)
                {
                    m_compeleteCur = ALLCOMPELETE;
                    if (!m_star)
                    {
                        m_star = true;

                        // The saved count goes up by one and is capped at 3, so a stored 2 becomes
                        // 3 and a stored 3 stays 3.
                        int currentStar = PlayerPrefs.GetInt("GYMStar", 0);
                        currentStar++;
                        if (currentStar >= 3)
                        {
                            currentStar = 3;
                        }
                        PlayerPrefs.SetInt("GYMStar", currentStar);
                    }
                }
                // Passes 0.1 with the fraction, for example 70 / 100 = 0.7. The label shows the
                // float as text, such as 70.
                bar.SetProgressValue(0.1f, m_compeleteCur / ALLCOMPELETE);
                bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
            });
        });
    }
    public void StarJudge()
    {
        m_curClickCount++;
        // Picks 1 and 3 earn nothing, while picks 2 and 4 each fly one star. Filling the bar takes
        // ten stars, which is twenty picks.
        if (m_curClickCount % 2 == 0)
        {
            FlyStar(fromObj);
        }
    }
    private void JudgeFinish()
    {
        // Ticks the category in m_muType with a sound the first time only, using the tick's active
        // state as the record. None matches no case.
        switch (m_muType)
        {
            case MakeUpType.Blusher:
                if (!blusherDoneObj.activeSelf)
                {
                    blusherDoneObj.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou", 1f, 0f, true);
                }
                break;
            case MakeUpType.Brow:
                if (!browDoneObj.activeSelf)
                {
                    browDoneObj.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou", 1f, 0f, true);
                }
                break;
            case MakeUpType.Lash:
                if (!lashDoneObj.activeSelf)
                {
                    lashDoneObj.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou", 1f, 0f, true);
                }
                break;
            case MakeUpType.Liner:
                if (!eyeLinerDoneObj.activeSelf)
                {
                    eyeLinerDoneObj.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou", 1f, 0f, true);
                }
                break;
            case MakeUpType.Lipstick:
                if (!lipstickDoneObj.activeSelf)
                {
                    lipstickDoneObj.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou", 1f, 0f, true);
                }
                break;
            case MakeUpType.Shadow:
                if (!eyeShadowDoneObj.activeSelf)
                {
                    eyeShadowDoneObj.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou", 1f, 0f, true);
                }
                break;
        }
        // Reads the six ticks on every call, so ShowFinishBtn is called again each time once all
        // six are active.
        if (blusherDoneObj.activeSelf && browDoneObj.activeSelf && lashDoneObj.activeSelf &&
            eyeLinerDoneObj.activeSelf && lipstickDoneObj.activeSelf && eyeShadowDoneObj.activeSelf)
        {
            ShowFinishBtn();
        }
    }

    /// <summary>
    /// 播放人物动画
    /// </summary>
    public void RandomPlayAnimatorByGirl()
    {
        // The check comes before the increment. From 0 the count reaches 3 after three calls, the
        // fourth call plays an animation and leaves the count at 1, and later calls play one on
        // every third call, such as the seventh and tenth.
        if (m_soundCount >= 3)
        {
            // Random.Range with int arguments excludes the upper bound, so index is 1, 2 or 3.
            int index = Random.Range(1, 4);
            girlAnimator.Play("022_girl_lv2_breath_" + index);
            m_soundCount = 0;
        }
        m_soundCount++;
    }
    #endregion
}
