/*
 * Drives the on-screen interface of a dance-contest level: a sliding level-select book, selection
 * panels, a dance-move editor whose slots are filled by icons that fly into place, a 3-2-1-GO
 * countdown, and timed character dialogs. PreLoad must run first, because it calls BindController
 * to look up the child Images and Transforms before loading their sprites from StreamingAssets.
 * The field m_matchFinishType moves from Part1 to Part2 to Part3 as the finish button is clicked,
 * and each step chooses how the screen changes next. Most work is done with DOTween tweens whose
 * OnComplete callbacks chain the next step. Scene-wide actions such as stopping animations, moving
 * the camera and playing the edited dance are passed on to Lv7Controller.Instance.view.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class Lv7Ui : CommonUIManager
{
    /// <summary>
    /// 第二关的背景音乐
    /// </summary>

    public AudioClip secBgMusic;


    /// <summary>
    /// Buttons of the move editor; SetBtnList turns off every one of them at once.
    /// </summary>
    public List<Button> editorBtnList;

    /// <summary>
    /// Containers whose ToolIconButton children, including inactive ones, are unlocked by
    /// UnlockContents; OnZSSelect and OnTXSelect open the zsIcons and txIcons containers as the
    /// second-level selection.
    /// </summary>
    public RectTransform floorColorIcons, floorShadeIcons, bannerIcons,
                          txIcons, zsIcons;

    public GameObject colorDoneObj, styleDoneObj, bannerDoneObj;

    /// <summary>
    /// Bottom editor panel: ShowDanceAnimatorEditor raises it to y 150, and AfterEditorCanPlay
    /// lowers it to y -100.
    /// </summary>
    public RectTransform bottomDanceRTrans;

    /// <summary>
    /// Top panel: ShowDanceAnimatorEditor moves it to y -735, and the Part1 finish step moves it to
    /// y -535.
    /// </summary>
    public RectTransform topDanceRTrans;

    /// <summary>
    /// Sprites for the editor slots, indexed by move id minus one, so move id 1 uses element 0.
    /// </summary>
    public List<Sprite> skillIconsList;

    public Transform cloneTrans;

    /// <summary>
    /// The six editor slots that FlyIconToEditor targets, chosen by index 1 to 6.
    /// </summary>
    public RectTransform skillIcon1, skillIcon2, skillIcon3, skillIcon4, skillIcon5, skillIcon6;

    /// <summary>
    /// Slot positions recorded in Start, so flying icons aim at where the slots first sat even if
    /// the slots move later.
    /// </summary>
    Vector2 m_skill1Pos, m_skill2Pos, m_skill3Pos, m_skill4Pos, m_skill5Pos, m_skill6Pos;

    public RectTransform EditorPlayBtn;

    /// <summary>
    /// Play-button sprites for the enabled and disabled states; the sprite and Button.enabled are
    /// always changed together.
    /// </summary>
    public Sprite canClickSpr, notCanClickSpr;

    Transform m_coathTrans;

    public GameObject hideObj1, hideObj2;

    /// <summary>
    /// Countdown sprites. TimeAbout compares against them by reference to decide which sound to
    /// play and which sprite comes next.
    /// </summary>
    public Sprite timeOut3Sr, timeOut2Sr, timeOut1Sr, timeOutGoSr, timeOutXXSr;

    public Transform timeTrans;

    public GameObject sbtn1, sbtn2, sbtn4, sbtn5;

    /// <summary>
    /// Two trails that share a colour; OnTxClick sets the colour and shows them, and SetTrActive
    /// hides them.
    /// </summary>
    public TrailRenderer tr1, tr2;

    /// <summary>
    /// Arrows that ShowDanceAnimatorEditor sets to blink by fading their alpha to 0 and back
    /// without end.
    /// </summary>
    public Image leftArrow, rightArrow;

    public RectTransform bottomRectTrans;

    /// <summary>
    /// Move buttons in the editor, unlocked together with the icon containers.
    /// </summary>
    public List<ToolIconButton> animatorList;

    /// <summary>
    /// Bar that holds a ProgressBar component; OnShowBarRect slides it into view at y -61 and
    /// OnHideBarRect slides it out to y 175.
    /// </summary>
    public RectTransform barRectTrans;

    Image _cameraImg, _mapImg, _doneImg;

    /// <summary>
    /// Guide character's dialog root. Lv7Guid1 creates it on first use and reuses it afterwards;
    /// OverPlayCoatch needs it to be set already.
    /// </summary>
    public Transform _carolTrans;

    Transform _dUpTrans, _dDownTrans,
                            _dLeftTrans, _dRightTrans;

    /// <summary>
    /// UI Images found by BindController and given sprites in PreLoad; they stay null until
    /// BindController runs.
    /// </summary>
    Image _editorImg, _leftBtnImg, _rightBtnImg, _skill1BgImg,
                            _skill2BgImg, _skill3BgImg, _skill4BgImg, _skill5BgImg,
                            _skill6BgImg, _skill7BgImg, _skill8BgImg, _skill9BgImg,
                            _skill10BgImg, _skill11BgImg, _skill12BgImg,
                            _skill1IconImg, _skill2IconImg, _skill3IconImg,
                            _skill4IconImg, _skill5IconImg, _skill6IconImg,
                            _skill7IconImg, _skill8IconImg, _skill9IconImg,
                            _skill10IconImg, _skill11IconImg, _skill12IconImg,
                            _animatorPlayBgImg, _a1Img, _a2Img, _a3Img, _a4Img, _a5Img,
                            _a6Img, _playImg, _proBgImg, _proPreBgImg;

    public RectTransform bookRt;

    /// <summary>
    /// 关卡按钮列表
    /// </summary>
    public List<Transform> LvbtnList;
    /// <summary>
    /// Book object whose AutoFlip component turns to the saved page when the player has progressed
    /// past the first page.
    /// </summary>
    public GameObject bookObj;
    /// <summary>
    /// Canvas that InBook switches to ScreenSpaceCamera once the book has slid in.
    /// </summary>
    public Canvas cv;
    Image _htpImg, _closeImg;

    public Image lvImg;

    /// <summary>
    /// Progress of the finish button: Part1 on the first click, Part2 on the second, Part3 after
    /// that.
    /// </summary>
    MatchFinishType m_matchFinishType = MatchFinishType.Part1;

    /// <summary>
    /// 界面进场
    /// </summary>
    public void InBook()
    {


        // The buttons are collected before the tween starts, so the completion callback enables
        // the same set that OutBook disables.
        var buttons = bookRt.Find("btnObj").GetComponentsInChildren<Button>();
        AudioManager.Instance.PlaySoundEffect("Tools/fly");
        // Slides the book in to x -20 over one second, with an OutBack overshoot; everything after
        // this waits for the slide to end.
        bookRt.DOAnchorPosX(-20, 1f).SetEase(Ease.OutBack).OnComplete(delegate ()
        {

            cv.renderMode = RenderMode.ScreenSpaceCamera;
            // Saved progress under the key "airPort", defaulting to 1 when nothing has been saved
            // yet.
            int reachedPage = PlayerPrefs.GetInt("airPort", 1);
            // Page 1 makes the buttons on the visible page clickable and pops the play button; any
            // other value makes AutoFlip turn to that page instead.
            if (reachedPage == 1)
            {

                foreach (var button in buttons)
                {
                    button.enabled = true;
                }

                // The play button scales up to full size with a bounce, and only then becomes
                // clickable, so it cannot be pressed while still growing.
                bookRt.transform.Find("playBtn").transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce).OnComplete(delegate ()
                {
                    bookRt.transform.Find("playBtn").GetComponent<Button>().enabled = true;
                    AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop");
                    // Pulses the play button between scale 1 and 0.9 every second, back and forth,
                    // until something kills the tween.
                    bookRt.transform.Find("playBtn").transform.DOScale(Vector3.one * .9f, 1f).SetLoops(-1, LoopType.Yoyo);
                });
            }
            else
            {
                bookObj.GetComponent<AutoFlip>().GoPage(reachedPage);
            }
        });



    }

    public void OutBook(System.Action cb = null)
    {
        // Buttons are disabled before the slide starts, so nothing can be clicked while the book
        // leaves the screen.
        bookRt.transform.Find("playBtn").GetComponent<Button>().enabled = false;
        var buttons = bookRt.Find("btnObj").GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            button.enabled = false;
        }
        AudioManager.Instance.PlaySoundEffect("Tools/fly");
        // Slides the book out to x -450; the optional callback runs only after the slide has
        // finished.
        bookRt.DOAnchorPosX(-450, 1f).OnComplete(() =>
        {
            if (cb != null) cb();
        });

    }



    public void OnShowBarRect()
    {
        barRectTrans.DOAnchorPosY(-61, 1);
    }

    public void OnHideBarRect()
    {
        barRectTrans.DOAnchorPosY(175, 1);
    }

    void Start()
    {
        // Records where each slot starts, for FlyIconToEditor. This relies on the six skillIcon
        // fields being assigned before Start runs.
        m_skill1Pos = skillIcon1.anchoredPosition;
        m_skill2Pos = skillIcon2.anchoredPosition;
        m_skill3Pos = skillIcon3.anchoredPosition;
        m_skill4Pos = skillIcon4.anchoredPosition;
        m_skill5Pos = skillIcon5.anchoredPosition;
        m_skill6Pos = skillIcon6.anchoredPosition;
    }

    public override void PreLoad()
    {
        // Must come first: every Image used below is found by BindController and is null until
        // then.
        BindController();

        lvImg.sprite = ResManager.Instance.GetAsset("CTW0022/Lv7/lx.png", ResManager.AssetPath.StreamingAssets).sprite;
        _cameraImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/camera.png", ResManager.AssetPath.StreamingAssets).sprite;
        _mapImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/map.png", ResManager.AssetPath.StreamingAssets).sprite;
        _doneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/yes.png", ResManager.AssetPath.StreamingAssets).sprite;

        _dUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dLeftTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets).sprite;

        // The editor background and the animator-play background use the same sprite file.
        _editorImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/12.png", ResManager.AssetPath.StreamingAssets).sprite;

        _skill1IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill2IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill3IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill4IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_4.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill5IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_5.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill6IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_6.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill7IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_7.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill8IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_8.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill9IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_9.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill10IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_10.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill11IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_11.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill12IconImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dzan_12.png", ResManager.AssetPath.StreamingAssets).sprite;

        _leftBtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/an1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _rightBtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/an2.png", ResManager.AssetPath.StreamingAssets).sprite;

        // All twelve slot backgrounds and all six preview icons share a single background sprite.
        _skill1BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill2BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill3BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill4BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill5BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill6BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill7BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill8BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill9BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill10BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill11BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _skill12BgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;

        _animatorPlayBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/12.png", ResManager.AssetPath.StreamingAssets).sprite;

        _a1Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _a2Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _a3Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _a4Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _a5Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;
        _a6Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/3.png", ResManager.AssetPath.StreamingAssets).sprite;

        _playImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/queding2.png", ResManager.AssetPath.StreamingAssets).sprite;

        _proPreBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _proBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/2.png", ResManager.AssetPath.StreamingAssets).sprite;

        _htpImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/howtoplay2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _closeImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/no.png", ResManager.AssetPath.StreamingAssets).sprite;



        // With reached = 3, the Images of LvbtnList[0], [1] and [2] become fully transparent.
        // LvbtnList needs at least as many entries as the saved value.
        var reached = PlayerPrefs.GetInt("airPort", 1);
        for (int i = 0; i < reached; i++)
        {
            LvbtnList[i].GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }

    }

    /// <summary>
    /// Releases everything loaded through ResManager when this UI object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        ResManager.Instance.DisposeAll();
    }

    /// <summary>
    /// Finds child objects by fixed hierarchy paths; renaming or moving any of these children in
    /// the scene breaks this lookup.
    /// </summary>
    public override void BindController()
    {
        _cameraImg = transform.Find("AnchorLetTop/BtnCamera").GetComponent<Image>();
        _mapImg = transform.Find("AnchorTopRight/Map").GetComponent<Image>();
        _doneImg = transform.Find("AnchorTopRight/DoneObj/Done").GetComponent<Image>();

        _dUpTrans = transform.Find("Show/Dialog/Up");
        _dDownTrans = transform.Find("Show/Dialog/Down");
        _dLeftTrans = transform.Find("Show/Dialog/Left");
        _dRightTrans = transform.Find("Show/Dialog/Right");

        // Slots Animator_1 to Animator_12 each hold an "sbg" background and an "Icon" image.
        _skill1BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_1/sbg").GetComponent<Image>();
        _skill2BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_2/sbg").GetComponent<Image>();
        _skill3BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_3/sbg").GetComponent<Image>();
        _skill4BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_4/sbg").GetComponent<Image>();
        _skill5BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_5/sbg").GetComponent<Image>();
        _skill6BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_6/sbg").GetComponent<Image>();
        _skill7BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_7/sbg").GetComponent<Image>();
        _skill8BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_8/sbg").GetComponent<Image>();
        _skill9BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_9/sbg").GetComponent<Image>();
        _skill10BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_10/sbg").GetComponent<Image>();
        _skill11BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_11/sbg").GetComponent<Image>();
        _skill12BgImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_12/sbg").GetComponent<Image>();
        _skill1IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_1/Icon").GetComponent<Image>();
        _skill2IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_2/Icon").GetComponent<Image>();
        _skill3IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_3/Icon").GetComponent<Image>();
        _skill4IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_4/Icon").GetComponent<Image>();
        _skill5IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_5/Icon").GetComponent<Image>();
        _skill6IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_6/Icon").GetComponent<Image>();
        _skill7IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_7/Icon").GetComponent<Image>();
        _skill8IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_8/Icon").GetComponent<Image>();
        _skill9IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_9/Icon").GetComponent<Image>();
        _skill10IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_10/Icon").GetComponent<Image>();
        _skill11IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_11/Icon").GetComponent<Image>();
        _skill12IconImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/ScrollView/View/content/Animator_12/Icon").GetComponent<Image>();

        _editorImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg").GetComponent<Image>();
        _leftBtnImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/LeftBtn").GetComponent<Image>();
        _rightBtnImg = transform.Find("AnchorBottom/AnimatorEditor/AnimatorBg/RightBtn").GetComponent<Image>();

        _animatorPlayBgImg = transform.Find("AnchorTop/AnimatorPlayPre/AnimatorPPBg").GetComponent<Image>();
        // The preview icons are numbered from 0 in the hierarchy but from 1 in the field names.
        _a1Img = transform.Find("AnchorTop/AnimatorPlayPre/AnimatorPPBg/AnimatorIcon_0").GetComponent<Image>();
        _a2Img = transform.Find("AnchorTop/AnimatorPlayPre/AnimatorPPBg/AnimatorIcon_1").GetComponent<Image>();
        _a3Img = transform.Find("AnchorTop/AnimatorPlayPre/AnimatorPPBg/AnimatorIcon_2").GetComponent<Image>();
        _a4Img = transform.Find("AnchorTop/AnimatorPlayPre/AnimatorPPBg/AnimatorIcon_3").GetComponent<Image>();
        _a5Img = transform.Find("AnchorTop/AnimatorPlayPre/AnimatorPPBg/AnimatorIcon_4").GetComponent<Image>();
        _a6Img = transform.Find("AnchorTop/AnimatorPlayPre/AnimatorPPBg/AnimatorIcon_5").GetComponent<Image>();
        _playImg = transform.Find("AnchorTop/AnimatorPlayPre/PlayBtn").GetComponent<Image>();

        _proPreBgImg = transform.Find("AnchorTop/ShowLoading").GetComponent<Image>();
        _proBgImg = transform.Find("AnchorTop/ShowLoading/ImgBar").GetComponent<Image>();

        _htpImg = transform.Find("AnchorCenter/HowToPlayObj/BgSr").GetComponent<Image>();
        _closeImg = transform.Find("AnchorCenter/HowToPlayObj/CloseBtn").GetComponent<Image>();
    }

    public override void OnClickFinish()
    {
        // The finish button slides to local x 60 with an InBack ease, and the state change waits
        // until that slide ends.
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        buttonFinish.transform.DOLocalMoveX(60, .5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // First click: the dancing stops, the three girls go back to their breathing
            // animation, the top panel drops to y -535, and only after that drop does LastPart
            // run.
            if (m_matchFinishType == MatchFinishType.Part1)
            {
                m_matchFinishType = MatchFinishType.Part2;

                Lv7Controller.Instance.view.StopLh();
                Lv7Controller.Instance.view.StopAllCoroutines();
                Lv7Controller.Instance.view.girlArm.GetComponent<Animator>().Play("022_girl_breath");
                Lv7Controller.Instance.view.girl2.GetComponent<Animator>().Play("022_girl_breath");
                Lv7Controller.Instance.view.girl3.GetComponent<Animator>().Play("022_girl_breath");
                // DOKill cancels any tween still running on the panel, so the new move does not
                // compete with an older one.
                topDanceRTrans.DOKill();
                topDanceRTrans.DOAnchorPosY(-535f, 1f).SetEase(Ease.OutCirc).OnComplete(() =>
                {
                    LastPart();
                });
            }
            else if (m_matchFinishType == MatchFinishType.Part2)
            {
                m_matchFinishType = MatchFinishType.Part3;
                LastPart();
            }


            // Runs in every state, after the branch has scheduled its work.
            HideFinishBtn();
        });

        // Runs at once, before the slide ends, so a second click during the animation cannot move
        // the state forward twice.
        buttonFinish.enabled = false;
    }

    void LastPart()
    {
        // Hides the first selection and starts the camera move right away; the button swap follows
        // three seconds later.
        HideFirSelect();

        AfterTime(3f, () =>
         {
             // Sets the second list's content height to 600, then swaps the visible second-level
             // buttons from sbtn1 and sbtn2 to sbtn4 and sbtn5.
             secondContent.sizeDelta = new Vector2(0, 600);

             sbtn1.SetActive(false);
             sbtn2.SetActive(false);

             sbtn4.SetActive(true);
             sbtn5.SetActive(true);
         });

        Lv7Controller.Instance.view.Camera2DMoveByShow();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    #region Event Handler
    /// <summary>
    /// 跳回第一场选择界面
    /// </summary>
    public void BackFirSelectByMatch()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        // Slides the second selection back to x 0, and only after that slide brings the first
        // selection to x 465, so the two moves play one after the other.
        secSelectTrans.DOKill();
        secSelectTrans.DOAnchorPosX(0, .75f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            firSelectTrans.DOKill();
            firSelectTrans.DOAnchorPosX(465, .75f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
            });
        });
    }
    #endregion

    public void ShowDanceAnimatorEditor()
    {
        // The bottom panel rises to y 150. bottomRectTrans jumps to x -320 and, once the panel
        // arrives, glides to x 320 over two seconds while the right arrow starts blinking.
        bottomDanceRTrans.DOKill();
        leftArrow.DOFade(0, .5f).SetLoops(-1, LoopType.Yoyo);

        bottomRectTrans.anchoredPosition = new Vector2(-320, 0);
        bottomDanceRTrans.DOAnchorPosY(150f, 1f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            bottomRectTrans.DOAnchorPosX(320, 2f);
            rightArrow.DOFade(0, .5f).SetLoops(-1, LoopType.Yoyo);
        });

        topDanceRTrans.DOKill();
        topDanceRTrans.DOAnchorPosY(-735f, 1f).SetEase(Ease.OutCirc);
    }

    public void UnlockContents()
    {
        // The true argument includes inactive children, so icons that are hidden at the moment are
        // also unlocked.
        foreach (ToolIconButton t in txIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            t.Unlock();
        }

        foreach (ToolIconButton t in zsIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            t.Unlock();
        }

        foreach (ToolIconButton t in floorShadeIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            t.Unlock();
        }

        foreach (ToolIconButton t in floorColorIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            t.Unlock();
        }

        foreach (ToolIconButton t in bannerIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            t.Unlock();
        }

        foreach (ToolIconButton t in animatorList)
        {
            t.Unlock();
        }
    }

    public void UnlockLevels()
    {

    }

    public void OnZSSelect()
    {
        ShowSecSelect(zsIcons);
    }

    public void OnTXSelect()
    {
        ShowSecSelect(txIcons);
    }

    /// <summary>
    /// Makes a copy of the chosen icon, flies it to editor slot index (1 to 6), then gives the slot
    /// the sprite skillIconsList[sId - 1] and destroys the copy.
    /// </summary>
    public void FlyIconToEditor(GameObject obj, int index, int sId)
    {
        GameObject iconObj = obj.transform.Find("Icon").gameObject;
        GameObject flyObj = GameObject.Instantiate(iconObj);

        // The copy is placed under the source button with its scale and rotation reset and its
        // anchored position copied, so it starts exactly on top of the original icon.
        flyObj.transform.parent = obj.transform;
        flyObj.transform.localScale = Vector3.one;
        flyObj.transform.eulerAngles = Vector3.zero;
        flyObj.GetComponent<RectTransform>().anchoredPosition = iconObj.GetComponent<RectTransform>().anchoredPosition;

        Vector2 flyPos = Vector2.zero;
        RectTransform skill = null;
        // Only indices 1 to 6 select a slot; the target is the position recorded in Start, not the
        // slot's current position.
        switch (index)
        {
            case 1:
                flyPos = m_skill1Pos;
                skill = skillIcon1;
                break;
            case 2:
                flyPos = m_skill2Pos;
                skill = skillIcon2;
                break;
            case 3:
                flyPos = m_skill3Pos;
                skill = skillIcon3;
                break;
            case 4:
                flyPos = m_skill4Pos;
                skill = skillIcon4;
                break;
            case 5:
                flyPos = m_skill5Pos;
                skill = skillIcon5;
                break;
            case 6:
                flyPos = m_skill6Pos;
                skill = skillIcon6;
                break;
        }

        // Assigning the parent keeps the world position, so the copy leaves from where it is and
        // moves in the slot's parent space while scaling back to 1.
        flyObj.transform.parent = skill.transform.parent;
        flyObj.transform.DOScale(Vector3.one, 1.5f);
        flyObj.GetComponent<RectTransform>().DOAnchorPos(flyPos, 1.5f).OnComplete(() =>
        {
            skill.GetComponent<Image>().sprite = skillIconsList[sId - 1];
            GameObject.Destroy(flyObj);
        });
    }

    public void AfterEditorCanPlay()
    {
        bottomDanceRTrans.DOKill();
        // The editor panel drops to y -100, and only then does the play button get its enabled
        // sprite and accept clicks.
        bottomDanceRTrans.DOAnchorPosY(-100f, 1f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            EditorPlayBtn.GetComponent<Image>().sprite = canClickSpr;
            EditorPlayBtn.GetComponent<Button>().enabled = true;
        });
    }

    public void EditorCanNotPlay()
    {
        // The sprite and the Button's enabled flag are switched together, so how the button looks
        // always matches whether it can be clicked.
        EditorPlayBtn.GetComponent<Image>().sprite = notCanClickSpr;
        EditorPlayBtn.GetComponent<Button>().enabled = false;
    }

    public void EditorCanPlay()
    {
        EditorPlayBtn.GetComponent<Image>().sprite = canClickSpr;
        EditorPlayBtn.GetComponent<Button>().enabled = true;
    }

    #region Dialog Event Handler
    public void Lv7Guid1(System.Action cb = null)
    {
        // The guide dialog is built once and reused on later calls; it is kept hidden until the
        // text, the dialog box and the character have been set up.
        if (null == _carolTrans)
        {
            _carolTrans = CloneShowDialog("ani3", Vector2.zero);
            SetCaracterInfo(_carolTrans, "CTW0022/ani3", "022_girl_breath", 1, new Vector2(-175, -953), null);
            _carolTrans.gameObject.SetActive(false);
        }
        _carolTrans.gameObject.SetActive(true);
        SetTxtInfo(_carolTrans, "Ready to show our moves.", new Vector2(-78, 80));
        SetDialogInfo(_carolTrans, new Vector2(100, 100), new Vector2(-82, 107),
             new Vector2(-82, 49), new Vector2(-204, 49), true);

        // When the character has appeared, it plays the competition animation and voice line and
        // the dialog bubble grows in.
        ShowCaracter(_carolTrans, () =>
        {
            _carolTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_compitition");
            AudioManager.Instance.PlaySoundEffect("VO/3 - guide/(competition)Ready to show our moves");
            ScaleDialogOnly(_carolTrans);
        });

        // The bubble shrinks at 2.67 seconds and the callback runs at 3.17 seconds, half a second
        // after the shrink is scheduled.
        AfterTime(2.67f, () =>
         {
             ScaleDialogOnly(_carolTrans, false);
         });

        AfterTime(3.17f, () =>
        {
            if (cb != null)
                cb();
        });
    }

    /// <summary>
    /// 到达第二场景教练对话
    /// </summary>
    /// <param name="cb"></param>
    public void CoatchD2(System.Action cb = null)
    {
        // Unlike the guide dialog, this one is created again on every call, and m_coathTrans is
        // overwritten each time.
        m_coathTrans = CloneShowDialog("Coach", Vector2.zero);
        SetTxtInfo(m_coathTrans, "Gain more experience \nafter each contest.", new Vector2(-78, 80));
        SetDialogInfo(m_coathTrans, new Vector2(100, 100), new Vector2(-82, 107),
                      new Vector2(-82, 49), new Vector2(-204, 49), true);
        SetCaracterInfo(m_coathTrans, "Coach", "blink_stand", 0.8f, new Vector2(-150, -950), null);

        ShowCaracter(m_coathTrans, () =>
        {
            // Sets the armature's sortingOrder to 2 before the animation and voice line start.
            m_coathTrans.Find("Caracter/cObj").GetComponent<Bones2D.Armature>().sortingOrder = 2;
            m_coathTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("0019_coach_contest_3");
            AudioManager.Instance.PlaySoundEffect("VO/guide-coach/contest 1");
            ScaleDialogOnly(m_coathTrans, true);
        });

        // The bubble shrinks at 3.8 seconds and the callback runs half a second later, at 4.3
        // seconds.
        AfterTime(3.8f, () =>
      {
          ScaleDialogOnly(m_coathTrans, false);
      });

        AfterTime(4.3f, () =>
      {
          if (cb != null)
              cb();
      });
    }

    public void OverPlayCoatch()
    {
        // Shows the two objects kept in hideObj1 and hideObj2 and hides the guide character;
        // _carolTrans must already be set, either in the inspector or by Lv7Guid1.
        hideObj1.SetActive(true);
        hideObj2.SetActive(true);
        _carolTrans.gameObject.SetActive(false);
    }

    public void BeChange(ref GameObject ob, Sprite sr)
    {
        // Puts the given sprite on the object's Image component.
        ob.GetComponent<Image>().sprite = sr;

    }

    public void SetBtnList()
    {
        foreach (Button t in editorBtnList)
        {
            // Disabling a Button stops it from taking clicks but leaves it visible.
            t.enabled = false;
        }
    }

    /// <summary>
    /// Shows one countdown step and calls itself again for the next one: 3, then 2, then 1, then
    /// GO, one second per step. After GO it shows the final sprite, fills the progress bar and
    /// plays the edited dance.
    /// </summary>
    public void TimeAbout(Sprite sr)
    {


        timeTrans.Find("TimeSr").GetComponent<Image>().sprite = sr;



        // The sprite is compared by reference, so a sprite that is not one of the countdown fields
        // gets no sound and does not continue the chain.
        if (sr == timeOut3Sr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/3");
        }
        if (sr == timeOut2Sr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/2");
        }
        if (sr == timeOut1Sr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/1");
        }
        if (sr == timeOutGoSr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/GO");
        }

        // Each step grows the counter from its current scale to 0.6 over one second, then snaps it
        // back to 0.5 before the next step begins.
        timeTrans.DOScale(Vector3.one * 0.6f, 1).OnComplete(() =>
        {

            timeTrans.localScale = Vector3.one * 0.5f;

            if (sr == timeOut3Sr)
            {
                TimeAbout(timeOut2Sr);
            }
            if (sr == timeOut2Sr)
            {
                TimeAbout(timeOut1Sr);
            }
            if (sr == timeOut1Sr)
            {
                TimeAbout(timeOutGoSr);
            }
            if (sr == timeOutGoSr)
            {
                timeTrans.Find("TimeSr").GetComponent<Image>().sprite = timeOutXXSr;
                // The progress bar gets the view's total dance time and 1, and then the edited
                // dance starts, so both begin together when the countdown ends.
                barRectTrans.GetComponent<ProgressBar>().SetProgressValue(Lv7Controller.Instance.view.GetAllTime(), 1);
                Lv7Controller.Instance.view.PlayEditorAnimator();

            }
        });
    }

    public void OnTxClick(GameObject ob)
    {
        // Reads the number after the first underscore of the object's name, for example "Tx_3"
        // gives 3, which sets a green-to-white trail. A name without an underscore is parsed as a
        // whole.
        string colorNumber = ob.name.Substring(ob.name.IndexOf("_") + 1);
        switch (int.Parse(colorNumber))
        {
            // Each case sets the same start colour on both trails, fading to white at the end.
            // Numbers other than 1 to 4 keep the previous colours, but the trails are still shown.
            case 1:
                tr1.startColor = new Color(1, 0.5176471f, 0);
                tr1.endColor = new Color(1, 1, 1);

                tr2.startColor = new Color(1, 0.5176471f, 0);
                tr2.endColor = new Color(1, 1, 1);
                break;
            case 2:
                tr1.startColor = new Color(1, 0, 0.84705883f);
                tr1.endColor = new Color(1, 1, 1);

                tr2.startColor = new Color(1, 0, 0.84705883f);
                tr2.endColor = new Color(1, 1, 1);
                break;
            case 3:
                tr1.startColor = new Color(0, 1, 0.29803923f);
                tr1.endColor = new Color(1, 1, 1);

                tr2.startColor = new Color(0, 1, 0.29803923f);
                tr2.endColor = new Color(1, 1, 1);
                break;
            case 4:
                tr1.startColor = new Color(0.07450981f, 0.6392157f, 1);
                tr1.endColor = new Color(1, 1, 1);

                tr2.startColor = new Color(0.07450981f, 0.6392157f, 1);
                tr2.endColor = new Color(1, 1, 1);
                break;
        }

        tr1.gameObject.SetActive(true);
        tr2.gameObject.SetActive(true);

    }

    public void SetTrActive()
    {
        // Hides both trails; OnTxClick shows them again with a new colour.
        tr1.gameObject.SetActive(false);
        tr2.gameObject.SetActive(false);
    }
    #endregion
}
