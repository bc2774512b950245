/*
 * Runs a timed tapping mini-game: choosing a difficulty sets the miss window, the spawn gap and
 * the score gained per hit, the tips window follows, and closing it starts a 3-2-1-GO countdown
 * that calls StartTraning. While training runs, FixedUpdate loops random girl animations and
 * flashes the red light, and m_btnState moves each target through Out, InWait, In and OutWait
 * using delayed AfterTime callbacks. A hit raises the score and sends a star to the progress bar.
 * A miss lowers the score by 1 and plays a trip clip before training restarts. The first star to
 * land on a full bar records a star and unlocks level 6 in PlayerPrefs, then offers a replay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// The score lives in m_compeleteCur. The bar, its "txt/cur" label and the end-of-round check all
/// read it, and every change to it clamps it to the range 0..ALLCOMPELETE.
/// </summary>
public class Lv5Ui : CommonUIManager
{
    /// <summary>
    /// Score that ends the round. The bar fill is m_compeleteCur divided by this value, so a score
    /// of 45 fills it to 0.45.
    /// </summary>
    private const float ALLCOMPELETE = 100;
    /// <summary>
    /// Easy gain per hit: 100 / 5 = 20 hits fill the bar with no misses. Each red half counts as
    /// its own hit, so clearing a red pair gives twice this.
    /// </summary>
    private const float EASYCOMPELETE = 5;
    /// <summary>
    /// Normal gain per hit: 33 hits reach 99, and the 34th is clamped to 100.
    /// </summary>
    private const float NORMALCOMPELETE = 3;
    /// <summary>
    /// Hard gain per hit: 50 clean hits fill the bar.
    /// </summary>
    private const float HARDCOMPELETE = 2;

    /// <summary>
    /// Seconds a target stays live before it counts as a miss. The ring shrinks for 0.2 s less, so
    /// on easy it is gone at 2.8 s and the miss is judged at 3 s.
    /// </summary>
    private const float EASYMISSTIME = 3;
    private const float NORMALMISSTIME = 2.5f;
    private const float HARDMISSTIME = 2;

    /// <summary>
    /// Seconds before each spawn, counted from StartTraning or from the hit that cleared the last
    /// target.
    /// </summary>
    private const float EASYGAPTIME = 2;
    private const float NORMALGAPTIME = 1.5f;
    private const float HARDGAPTIME = 1;

    public GameObject tipObj;

    public GameObject difficultObj;

    public Sprite timeOut3Sr;

    public Sprite timeOut2Sr;

    public Sprite timeOut1Sr;

    public Sprite timeOutGoSr;

    public Sprite timeOutXXSr;

    public Transform timeTrans;

    public Animator girlAnimator;

    public RectTransform blueBtn;

    public RectTransform redBtn;

    public RectTransform red1Btn;

    public RectTransform red2Btn;

    public Sprite blueSpr;

    public Sprite redSpr;

    /// <summary>
    /// Spawn-cycle state. Out means no target and none scheduled, InWait means a spawn is
    /// scheduled, In means a target was just armed, OutWait means the miss timer is running, and
    /// None means the round is over. Taps count only in In or OutWait, and every delayed callback
    /// checks this again before it acts.
    /// </summary>
    TrainingBtnState m_btnState = TrainingBtnState.Out;

    /// <summary>
    /// Picks the click sound, cycling through 1, 2 and 3. It is wrapped back to 1 before use once
    /// it passes 3.
    /// </summary>
    private int m_clickSoundIndex = 1;

    /// <summary>
    /// Number (1–3) of the last train_ clip played, so a miss plays the trip clip with the same
    /// number.
    /// </summary>
    private int _tripIndex = 1;

    void Start()
    {
        // Cached before any star can fly, because FlyStar tweens every star to this stored point.
        m_toStarPos = toStarRTrans.anchoredPosition;
    }
    public override void PreLoad()
    {
        // Must run first: every later line writes through an Image or Transform field that
        // BindController fills. Each sprite is loaded from StreamingAssets through ResManager, and
        // OnDestroy disposes the same paths.
        BindController();
        _cameraImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/camera.png", ResManager.AssetPath.StreamingAssets).sprite;
        _mapImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/map.png", ResManager.AssetPath.StreamingAssets).sprite;
        _doneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/yes.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starProBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _centerStarImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starProImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _timeImg.sprite = ResManager.Instance.GetAsset("CTW0022/Lv5/xxx.png", ResManager.AssetPath.StreamingAssets).sprite;
        _bBtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/an1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _bOutBtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/quan.png", ResManager.AssetPath.StreamingAssets).sprite;
        _r1BtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/an2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _r2BtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/an2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _r1OutBtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/quan.png", ResManager.AssetPath.StreamingAssets).sprite;
        _r2OutBtnImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/quan.png", ResManager.AssetPath.StreamingAssets).sprite;
        _difBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/choosedifficultylevel.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dif1Img.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/easy.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dif2Img.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/medium.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dif3Img.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/hard.png", ResManager.AssetPath.StreamingAssets).sprite;
        _tipBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/Dialog/howtoplay.png", ResManager.AssetPath.StreamingAssets).sprite;
        _tipCloseImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/no2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dLeftTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets).sprite;
    }
    void OnDestroy()
    {
        // One DisposeAsset call mirrors each GetAsset call in PreLoad, repeats included: star1
        // twice, an2 twice and quan three times. Any change to one list needs the same change in
        // the other.
        ResManager.Instance.DisposeAsset("CTW0022/UI/camera.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/map.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/yes.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/jdt1.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/jdt2.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Lv5/xxx.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/an1.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/quan.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/an2.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/an2.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/quan.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/quan.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/choosedifficultylevel.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/easy.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/medium.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/hard.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/Dialog/howtoplay.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/no2.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAsset("CTW0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets);

        // Runs after the per-path releases.
        ResManager.Instance.DisposeAll();

        // StartTraning turns multitouch on, so it is switched back off when this screen goes away.
        Input.multiTouchEnabled = false;
    }
    public override void BindController()
    {
        // Transform.Find returns null for a missing path, so a renamed node in the hierarchy makes
        // the chained GetComponent throw a NullReferenceException here.
        _cameraImg = transform.Find("AnchorLetTop/BtnCamera").GetComponent<Image>();
        _mapImg=transform.Find("AnchorTopRight/Map").GetComponent<Image>();
        _doneImg=transform.Find("AnchorTopRight/DoneObj/Done").GetComponent<Image>();
        _starProBgImg=transform.Find("AnchorTop/ProgressObj/bgImage").GetComponent<Image>();
        _starImg=transform.Find("AnchorTop/ProgressObj/bgImage/star").GetComponent<Image>();
        _centerStarImg = transform.Find("AnchorCenter/star").GetComponent<Image>();
        _starProImg=transform.Find("AnchorTop/ProgressObj/bgImage/bar").GetComponent<Image>();
        _dUpTrans = transform.Find("Show/Dialog/Up");
        _dDownTrans = transform.Find("Show/Dialog/Down");
        _dLeftTrans = transform.Find("Show/Dialog/Left");
        _dRightTrans = transform.Find("Show/Dialog/Right");
        _timeImg=transform.Find("AnchorCenter/TimeObj/TimeSr").GetComponent<Image>();
        _bBtnImg=transform.Find("AnchorCenter/TraningGame/BlueObj/btn").GetComponent<Image>();
        _bOutBtnImg=transform.Find("AnchorCenter/TraningGame/BlueObj/btn/btnOut").GetComponent<Image>();
        _r1BtnImg=transform.Find("AnchorCenter/TraningGame/RedObj/RedBtn/btn1").GetComponent<Image>();
        _r2BtnImg=transform.Find("AnchorCenter/TraningGame/RedObj/RedBtn/btn2").GetComponent<Image>();
        _r1OutBtnImg=transform.Find("AnchorCenter/TraningGame/RedObj/RedBtn/btn1/btnOut").GetComponent<Image>();
        _r2OutBtnImg=transform.Find("AnchorCenter/TraningGame/RedObj/RedBtn/btn2/btnOut").GetComponent<Image>();
        _difBgImg=transform.Find("AnchorCenter/DifficultObj/BgImg").GetComponent<Image>();
        _lightImg=transform.Find("AnchorCenter/TraningGame/RedObj/RedBtn/Light").GetComponent<Image>();
        _dif1Img=transform.Find("AnchorCenter/DifficultObj/DifficultBtn_1").GetComponent<Image>();
        _dif2Img=transform.Find("AnchorCenter/DifficultObj/DifficultBtn_2").GetComponent<Image>();
        _dif3Img=transform.Find("AnchorCenter/DifficultObj/DifficultBtn_3").GetComponent<Image>();
        _tipBgImg=transform.Find("AnchorCenter/TraingTipObj/BgImg").GetComponent<Image>();
        _tipCloseImg=transform.Find("AnchorCenter/TraingTipObj/CloseBtn").GetComponent<Image>();
    }
    public override void OnClickFinish()
    {
        // The button is disabled at once, so repeat taps during the 0.5 s slide to local x 60
        // (InBack ease) start no extra tweens. HideFinishBtn runs only when the slide completes.
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0.0f, true);
        buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            this.HideFinishBtn();
        });
        buttonFinish.enabled = false;
    }
	public void UnlockContents()
    {
        
    }

	public void UnlockLevels()
    {

    }
    private bool m_clickBtnHave = false;

    private bool m_clickTime = false;

    /// <summary>
    /// Miss window in seconds, set when a difficulty is chosen. It stays 0 until then.
    /// </summary>
    private float m_missTime;

    /// <summary>
    /// Spawn gap in seconds, set when a difficulty is chosen.
    /// </summary>
    private float m_gapTime;

    /// <summary>
    /// Current score, kept between 0 and ALLCOMPELETE. Hits add m_compeleteAdd, each missed target
    /// subtracts 1, and the replay path in OverGame resets it to 0.
    /// </summary>
    private float m_compeleteCur = 0;

    /// <summary>
    /// Score gained per hit target at the chosen difficulty.
    /// </summary>
    private float m_compeleteAdd = 0;

    public GameObject starCloneObj;

    public GameObject toObj;

    public RectTransform toStarRTrans;

    /// <summary>
    /// Anchored position of toStarRTrans recorded in Start. Each star moves to this point after it
    /// is re-parented under toObj.
    /// </summary>
    private Vector2 m_toStarPos;

    public ProgressBar bar;

    #region 动画播放
    /// <summary>
    /// Time elapsed in the current girl clip. FixedUpdate compares it with m_targetTime and picks a
    /// new random clip once it is reached.
    /// </summary>
    private float m_curTime;

    /// <summary>
    /// Length of the current clip, taken from ActionNameToTime. It starts at 0, so the first
    /// FixedUpdate after StartTraning plays a clip at once.
    /// </summary>
    private float m_targetTime;

    private bool m_playAnimator = false;

    /// <summary>
    /// True while the red target's light is flashing. It is set by OpenRedLight and cleared by
    /// CloseRedLight.
    /// </summary>
    private bool m_playRedLight;

    public Sprite sd1sr;

    public Sprite sd2sr;

    public Sprite sd3sr;

    public Image lightImg;

    /// <summary>
    /// Flash frame counter, running 0 to 3. Frame 0 only waits for the next step.
    /// </summary>
    private int m_lightFrame;

    private float m_redCurTime;

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so both timers advance by
        // that step on each call.
        if (m_playAnimator)
        {
            if (m_curTime >= m_targetTime)
            {
                // The timer resets before the new clip is chosen. TraningAnimator resets it as
                // well and sets the new length.
                m_curTime = 0;
                TraningAnimator();
            }
            m_curTime += Time.deltaTime;
        }
        // Cycles the light through sd1sr, sd2sr and sd3sr, changing every 0.1 s, so a full loop
        // takes about 0.3 s. m_lightFrame wraps from 3 back to 0.
        if (m_playRedLight)
        {
            if(m_redCurTime>= 0.1f)
            {
                m_redCurTime = 0;
                m_lightFrame += 1;
                if (m_lightFrame == 1)
                {
                    lightImg.sprite = sd1sr;
                }
                if (m_lightFrame == 2)
                {
                    lightImg.sprite = sd2sr;
                }
                if (m_lightFrame == 3)
                {
                    lightImg.sprite = sd3sr;
                    m_lightFrame = 0;
                }
            }
            m_redCurTime += Time.deltaTime;

        }
    }

    private void OpenRedLight()
    {
        // The counters reset so every flash starts at sd1sr, 0.1 s after opening. Until then
        // lightImg keeps whatever sprite it last had.
        m_redCurTime = 0;
        m_lightFrame = 0;
        m_playRedLight=true;
        lightImg.gameObject.SetActive(true);
    }
    private void CloseRedLight()
    {
        // Called on the first tap of a red half, on a red miss and in OverGame, so the light stops
        // as soon as either half is dealt with.
        m_playRedLight = false;
        lightImg.gameObject.SetActive(false);
    }
    #endregion
    public void TipWindowCloseByTraining()
    {
        // The close button is disabled before the window animates out, so a second tap cannot
        // start a second countdown chain. The countdown begins only in the close callback.
        tipObj.transform.Find("CloseBtn").GetComponent<Button>().enabled = false;
        TipWindowClose(tipObj, () =>
        {
            TimeAbout(timeOut3Sr);
        });
    }

    public void DifWindowCloseByTraining(GameObject ob)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0.0f, true);
        // All three difficulty buttons are disabled first, so only one choice is applied.
        difficultObj.transform.Find("DifficultBtn_1").GetComponent<Button>().enabled = false;
        difficultObj.transform.Find("DifficultBtn_2").GetComponent<Button>().enabled = false;
        difficultObj.transform.Find("DifficultBtn_3").GetComponent<Button>().enabled = false;
        TipWindowClose(difficultObj, () => {
            // The number after "_" in the tapped object's name picks the row. For example,
            // "DifficultBtn_2" parses to 2, which sets a 2.5 s miss window, a 1.5 s gap and +3 per
            // hit. A number outside 1–3 leaves the previous values, and a name with no digits
            // after "_" makes int.Parse throw.
            switch (int.Parse(ob.name.Substring(ob.name.IndexOf("_") + 1)))
            {
                case 1: m_missTime = EASYMISSTIME; m_gapTime = EASYGAPTIME; m_compeleteAdd = EASYCOMPELETE; break;
                case 2: m_missTime = NORMALMISSTIME; m_gapTime = NORMALGAPTIME; m_compeleteAdd = NORMALCOMPELETE; break;
                case 3: m_missTime = HARDMISSTIME; m_gapTime = HARDGAPTIME; m_compeleteAdd = HARDCOMPELETE; break;
            }
            // The tips window opens only after the difficulty window has closed. Closing the tips
            // runs TipWindowCloseByTraining, which starts the countdown.
            TipWindowOpen(tipObj, null);
        });
    }

    public void TimeAbout(Sprite sr)
    {
        // Shows one countdown step and plays its voice cue. The cues are matched by sprite
        // reference, so only these four sprites trigger sound and chaining.
        timeTrans.Find("TimeSr").GetComponent<Image>().sprite = sr;
        if (sr == timeOut3Sr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/3", 1f, 0.0f, true);
        }
        if (sr == timeOut2Sr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/2", 1f, 0.0f, true);
        }
        if(sr==timeOut1Sr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/1", 1f, 0.0f, true);
        }
        if (sr == timeOutGoSr)
        {
            AudioManager.Instance.PlaySoundEffect("Time/GO", 1f, 0.0f, true);
        }
        // Each step grows timeTrans to 0.8 over 1 s, snaps it back to 0.5 and calls this method
        // with the next sprite: 3 → 2 → 1 → GO, about 4 s in total. After GO the sprite is
        // replaced by timeOutXXSr and StartTraning runs. Any other sprite gets one scale tween and
        // nothing after it.
        timeTrans.DOScale(Vector3.one*0.8f, 1).OnComplete(() => {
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
                StartTraning();
            }
        });
    }

    #region 训练游戏
    /// <summary>
    /// 根据动作名称获取时间
    /// </summary>
    /// <param name="actionName"></param>
    /// <returns></returns>
    private float ActionNameToTime(string actionName)
    {
        // Clip lengths in seconds, keyed by animator state name, used both to time the training
        // loop and to delay restarts after a miss. An unknown name returns 0.
        float t = 0;
        switch (actionName)
        {
            case "022_girl_breath": t = 1.33f;break;
            case "trip1": t = 1.73f; break;
            case "trip2": t = 1.93f; break;
            case "trip3": t = 2.67f; break;
            case "train_1": t = 4.6f; break;
            case "train_2": t = 4.34f; break;
            case "train_3": t = 7.26f; break;
        }
        return t;
    }

    private void StartTraning()
    {
        // This is the entry point after the countdown, after each miss's trip clip and after a
        // replay. Multitouch lets both red halves be tapped at once.
        Input.multiTouchEnabled = true;
        // Clears running coroutines before the state is forced to Out. The state check inside the
        // callback also drops the spawn if a tap or OverGame changes the state first.
        this.StopAllCoroutines();
        m_btnState = TrainingBtnState.Out;
        m_playAnimator = true;
        // This is always true right after the assignment above. It is the same Out → InWait step
        // that the click handlers use to schedule the next target.
        if (m_btnState == TrainingBtnState.Out)
        {
            m_btnState = TrainingBtnState.InWait;
            AfterTime(m_gapTime, ()=>{
                if (m_btnState == TrainingBtnState.InWait)
                {
                    TraningBtn();
                }
            });
        }
    }

    private void TraningAnimator()
    {
        // Integer Random.Range excludes the maximum, so t is 1, 2 or 3. For example, t = 3 plays
        // train_3, stores 3 for the trip clip and waits 7.26 s before the next pick.
        int t = UnityEngine.Random.Range(1, 4);
        string actionName = "train_" + t;
        girlAnimator.Play(actionName);
        _tripIndex = t;
        m_curTime = 0;
        m_targetTime = ActionNameToTime(actionName);
    }

    private void TraningBtn()
    {
        // t runs from 1 to 9, and t % 3 is 0 only for 3, 6 and 9. So red is chosen for 3 of the 9
        // values and blue for 6.
        int t = UnityEngine.Random.Range(1, 10);
        // Both targets are hidden first, so only the chosen one is shown.
        blueBtn.gameObject.SetActive(false);
        redBtn.gameObject.SetActive(false);
        if(t % 3 != 0)
        {
            BlueBtnOut();
        }
        else
        {
            RedBtnOut();
        }
    }

    private void RedBtnOut()
    {
        // Spawns only from InWait, so a spawn whose state was changed by a tap, a miss or OverGame
        // does nothing.
        if (m_btnState != TrainingBtnState.InWait)
        {
            return;
        }
        redBtn.gameObject.SetActive(true);
        // Integer range, so y is between -250 and 349. The horizontal position is kept.
        float y = UnityEngine.Random.Range(-250, 350);
        float x = redBtn.anchoredPosition.x;
        Transform redBtn1Trans = redBtn.transform.Find("btn1");
        Transform redBtn2Trans = redBtn.transform.Find("btn2");
        bool btn1Active = redBtn1Trans.GetComponent<Button>().enabled;
        bool btn2Active = redBtn2Trans.GetComponent<Button>().enabled;
        // Both halves are repositioned and re-armed only when neither is still live. Only this
        // branch moves the state to In, and only from In does the miss timer start.
        if (btn1Active == false && btn2Active == false)
        {
            redBtn.anchoredPosition = new Vector2(x, y);
            redBtn1Trans.GetComponent<Button>().enabled = true;
            redBtn1Trans.GetComponent<Image>().sprite = redSpr;
            // The size is reset to 100×100 because a miss calls SetNativeSize while missSpr is
            // shown.
            redBtn1Trans.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            redBtn2Trans.GetComponent<Button>().enabled = true;
            redBtn2Trans.GetComponent<Image>().sprite = redSpr;
            redBtn2Trans.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            OpenRedLight();
            m_btnState = TrainingBtnState.In;
        }
        if (m_btnState == TrainingBtnState.In)
        {
            m_btnState = TrainingBtnState.OutWait;

            Transform btnOut1 = redBtn1Trans.Find("btnOut");
            Transform btnOut2 = redBtn2Trans.Find("btnOut");
            // Each ring starts at 1.5 and shrinks to zero 0.2 s before the miss is judged, as a
            // visual deadline.
            btnOut1.localScale = Vector3.one * 1.5f;
            btnOut1.DOScale(Vector3.zero, m_missTime - 0.2f);
            btnOut2.localScale = Vector3.one * 1.5f;
            btnOut2.DOScale(Vector3.zero, m_missTime - 0.2f);
            // Clears pending delays so only this miss timer remains.
            this.StopAllCoroutines();
            AfterTime(m_missTime, ()=>{
                // Once a tap has cleared both halves the state has moved past OutWait, so no miss
                // is recorded.
                if (m_btnState == TrainingBtnState.OutWait)
                {
                    // Each half that is still enabled counts as its own miss: the combo resets and
                    // the score drops by 1 per half, with a floor of 0.
                    if (redBtn1Trans.GetComponent<Button>().enabled == true || redBtn2Trans.GetComponent<Button>().enabled == true)
                    {
                        CloseRedLight();
                        if (redBtn1Trans.GetComponent<Button>().enabled == true)
                        {
                            redBtn1Trans.GetComponent<ParticleSystem>().Play();
                            AudioManager.Instance.PlaySoundEffect("Add/miss", 1f, 0.0f, true);
                            _comboCount = 0;
                            btnOut1.DOKill(false);
                            btnOut1.localScale = Vector3.zero;
                            redBtn1Trans.GetComponent<Button>().enabled = false;
                            redBtn1Trans.GetComponent<Image>().sprite = missSpr;
                            m_compeleteCur -= 1;
                            if (m_compeleteCur <= 0)
                            {
                                m_compeleteCur = 0;
                            }
                            bar.progress = m_compeleteCur / ALLCOMPELETE;
                            this.bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
                            redBtn1Trans.GetComponent<Image>().SetNativeSize();
                            // After the 1 s fade the sprite becomes timeOutXXSr and alpha returns
                            // to 1. The Image is then opaque again when a later spawn assigns
                            // redSpr.
                            redBtn1Trans.GetComponent<Image>().DOFade(0, 1f).OnComplete(() => {
                                redBtn1Trans.GetComponent<Image>().sprite = timeOutXXSr;
                                redBtn1Trans.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                            });
                        }

                        if (redBtn2Trans.GetComponent<Button>().enabled == true)
                        {
                            redBtn2Trans.GetComponent<ParticleSystem>().Play();
                            AudioManager.Instance.PlaySoundEffect("Add/miss", 1f, 0.0f, true);
                            _comboCount = 0;
                            btnOut2.DOKill(false);
                            btnOut2.localScale = Vector3.zero;
                            redBtn2Trans.GetComponent<Button>().enabled = false;
                            redBtn2Trans.GetComponent<Image>().sprite = missSpr;
                            m_compeleteCur -= 1;
                            if (m_compeleteCur <= 0)
                            {
                                m_compeleteCur = 0;
                            }
                            bar.progress = m_compeleteCur / ALLCOMPELETE;
                            this.bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
                            redBtn2Trans.GetComponent<Image>().SetNativeSize();
                            redBtn2Trans.GetComponent<Image>().DOFade(0, 1f).OnComplete(() => { redBtn2Trans.GetComponent<Image>().sprite = timeOutXXSr; redBtn2Trans.GetComponent<Image>().color = new Color(1, 1, 1, 1); });
                        }
                        // Training pauses: the clip loop stops, the trip clip matching the last
                        // train_ clip plays, and StartTraning runs after its length. For example,
                        // _tripIndex 2 plays trip2 and resumes after 1.93 s.
                        m_btnState = TrainingBtnState.Out;
                        int t = UnityEngine.Random.Range(1, 3);
                        this.StopAllCoroutines();
                        m_playAnimator = false;
                        girlAnimator.Play("trip" + _tripIndex);
                        AfterTime(ActionNameToTime("trip" + _tripIndex), () => { if (m_btnState == TrainingBtnState.Out || m_btnState == TrainingBtnState.InWait) { StartTraning(); } });
                    }
                }
            });
        }
    }

    private void BlueBtnOut()
    {
        // Works like RedBtnOut but for a single target, and also spawns only from InWait.
        if (m_btnState != TrainingBtnState.InWait)
        {
            return;
        }
        blueBtn.gameObject.SetActive(true);
        Transform btn = blueBtn.transform.Find("btn");
        // Range(1, 11) gives 1 to 10, and 5 of those values are even, so each side is picked
        // equally often.
        bool left = UnityEngine.Random.Range(1, 11) % 2 == 0;
        float x = 0;
        float y = 0;
        // y is between -280 and 369. On the right side x is between 130 and 249.
        y = UnityEngine.Random.Range(-280, 370);
        if(left)
        {
            x = UnityEngine.Random.Range(-150, -260);
        }
        else
        {
            x = UnityEngine.Random.Range(130, 250);
        }
        // Only an idle, disabled button is placed and armed. This is the step that moves the state
        // from InWait to In.
        if (btn.GetComponent<Button>().enabled == false)
        {
            btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            btn.GetComponent<Image>().sprite = blueSpr;
            btn.GetComponent<Button>().enabled = true;
            btn.GetComponent<RectTransform>().sizeDelta = new Vector2(100,100);
            m_btnState = TrainingBtnState.In;
        }
        if (m_btnState == TrainingBtnState.In)
        {
            m_btnState = TrainingBtnState.OutWait;
            Transform btnOut = btn.Find("btnOut");
            btnOut.localScale = Vector3.one * 1.5f;
            // The ring shrinks from 1.5 to zero over m_missTime - 0.2 s.
            btnOut.DOScale(Vector3.zero, m_missTime - 0.2f);
            this.StopAllCoroutines();
            AfterTime(m_missTime, ()=>{
                // A tap in the meantime moves the state on, so the stale timer records no miss.
                if (m_btnState == TrainingBtnState.OutWait)
                {
                    if (btn.GetComponent<Button>().enabled == true)
                    {
                        btn.GetComponent<ParticleSystem>().Play();
                        AudioManager.Instance.PlaySoundEffect("Add/miss", 1f, 0.0f, true);
                        _comboCount = 0;
                        btnOut.DOKill(false);
                        btnOut.localScale = Vector3.zero;
                        btn.GetComponent<Button>().enabled = false;
                        btn.GetComponent<Image>().sprite = missSpr;
                        // Each miss costs 1 point, with a floor of 0. The bar and label update
                        // here at once, not through a star.
                        m_compeleteCur -= 1;
                        if (m_compeleteCur <= 0)
                        {
                            m_compeleteCur = 0;
                        }
                        bar.progress = m_compeleteCur / ALLCOMPELETE;
                        this.bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
                        btn.GetComponent<Image>().SetNativeSize();
                        // The fade then restores full alpha with timeOutXXSr, so the next spawn
                        // with blueSpr is visible.
                        btn.GetComponent<Image>().DOFade(0, 1f).OnComplete(() => { btn.GetComponent<Image>().sprite = timeOutXXSr; btn.GetComponent<Image>().color = new Color(1,1,1,1); });
                        m_btnState = TrainingBtnState.Out;
                        int t = UnityEngine.Random.Range(1, 3);
                        this.StopAllCoroutines();
                        m_playAnimator = false;
                        girlAnimator.Play("trip" + _tripIndex);
                        // Same pause as a red miss: the trip clip plays, then StartTraning runs
                        // after its length.
                        AfterTime(ActionNameToTime("trip" + _tripIndex), () => { if (m_btnState == TrainingBtnState.Out || m_btnState == TrainingBtnState.InWait) { StartTraning(); } });
                    }
                }
            });
        }
    }

    public void OnBlueBtnClick()
    {
        // Taps outside In and OutWait are ignored entirely, with no sound and no score.
        if (m_btnState == TrainingBtnState.In || m_btnState == TrainingBtnState.OutWait)
        {
            if (m_clickSoundIndex > 3)
            {
                m_clickSoundIndex = 1;
            }
            AudioManager.Instance.PlaySoundEffect("Tools/item_selection_" + m_clickSoundIndex, 1f, 0.0f, true);
            m_clickSoundIndex += 1;
            // Hit path: the ring is stopped, the button is disabled and hidden with timeOutXXSr,
            // the state becomes Out and the score rises with a cap of 100. The bar and label
            // update later, when the star lands in FlyStar.
            if (blueBtn.transform.Find("btn").GetComponent<Button>().enabled == true)
            {

                Transform subBtn = blueBtn.transform.Find("btn/btnOut");
                subBtn.DOKill(false);
                subBtn.localScale = Vector3.zero;
                blueBtn.transform.Find("btn").GetComponent<Button>().enabled = false;
                blueBtn.transform.Find("btn").GetComponent<Image>().sprite = timeOutXXSr;
                m_btnState = TrainingBtnState.Out;
                // On easy, 95 + 5 = 100, so the bar fills and the round ends when this star lands.
                m_compeleteCur += m_compeleteAdd;
                if (m_compeleteCur >= ALLCOMPELETE)
                {
                    m_compeleteCur = ALLCOMPELETE;
                }
                FlyStar((blueBtn.transform.Find("btn").gameObject));
                _comboCount++;
                PlayComboCallout();
            }
            // After a hit, the state moves from Out to InWait and the next target is scheduled
            // after the gap.
            if (m_btnState == TrainingBtnState.Out)
            {
                m_btnState = TrainingBtnState.InWait;
                AfterTime(m_gapTime, () => {
                    if (m_btnState == TrainingBtnState.InWait)
                    {
                        TraningBtn();
                    }
                });
            }
        }
    }

    public void OnRedBtnClick(Transform rBtn)
    {
        // rBtn is the half that was tapped. Each half is scored separately and adds the full gain.
        if (m_btnState == TrainingBtnState.In || m_btnState == TrainingBtnState.OutWait)
        {
            if (m_clickSoundIndex > 3)
            {
                m_clickSoundIndex = 1;
            }
            AudioManager.Instance.PlaySoundEffect("Tools/item_selection_" + m_clickSoundIndex, 1f, 0.0f, true);
            m_clickSoundIndex += 1;
            if (rBtn.GetComponent<Button>().enabled == true)
            {
                Transform subBtn = rBtn.Find("btnOut");
                // The light stops on the first half tapped, even while the other half is still
                // live.
                CloseRedLight();
                subBtn.DOKill(false);
                subBtn.localScale = Vector3.zero;
                rBtn.GetComponent<Button>().enabled = false;
                rBtn.GetComponent<Image>().sprite = timeOutXXSr;

                // The state reaches Out only when both red1Btn and red2Btn are disabled. Until
                // then it stays OutWait, so the miss timer can still penalise the remaining half
                // and no new target is scheduled.
                if (red1Btn.GetComponent<Button>().enabled == false && red2Btn.GetComponent<Button>().enabled == false)
                {
                    m_btnState = TrainingBtnState.Out;
                }
                m_compeleteCur += m_compeleteAdd;
                if (m_compeleteCur >= ALLCOMPELETE)
                {
                    m_compeleteCur = ALLCOMPELETE;
                }
                FlyStar((rBtn.gameObject));
                _comboCount++;
                PlayComboCallout();
            }
            if (m_btnState == TrainingBtnState.Out)
            {
                m_btnState = TrainingBtnState.InWait;
                AfterTime(m_gapTime, () => {
                    if (m_btnState == TrainingBtnState.InWait)
                    {
                        TraningBtn();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Count of hits since the last miss or the last 8-hit callout.
    /// </summary>
    private int _comboCount = 0;

    public Image czTxt;

    public Sprite sr1;

    public Sprite sr2;

    public Sprite sr3;

    public ParticleSystem perfectPs;
    private void PlayComboCallout()
    {
        // Callouts fire at exactly 3, 5 and 8 hits in a row. At 8 the counter resets to 0, so a
        // streak of 16 shows each callout twice. Each callout makes czTxt opaque at y 0, then
        // fades it out over 2 s while it rises to 150.
        if (_comboCount == 3)
        {
            AudioManager.Instance.PlaySoundEffect("Lv5/1", 1f, 0.0f, true);
            czTxt.sprite = sr1;
            czTxt.color = new Color(1, 1, 1, 1);
            czTxt.GetComponent<RectTransform>().SetAnchoredPosY(0);
            czTxt.DOFade(0, 2f);
            czTxt.GetComponent<RectTransform>().DOAnchorPosY(150, 2f);
        }
        else if (_comboCount == 5)
        {
            AudioManager.Instance.PlaySoundEffect("Lv5/2", 1f, 0.0f, true);
            czTxt.sprite = sr2;
            czTxt.color = new Color(1, 1, 1, 1);
            czTxt.GetComponent<RectTransform>().SetAnchoredPosY(0);
            czTxt.DOFade(0, 2f);
            czTxt.GetComponent<RectTransform>().DOAnchorPosY(150, 2f);
        }
        else if (_comboCount == 8)
        {
            // Random.Range(1, 5) picks cheer sound 1, 2, 3 or 4.
            AudioManager.Instance.PlaySoundEffect("Add/CHEERS" + UnityEngine.Random.Range(1, 5), 1f, 0, true);
            perfectPs.Play();
            AudioManager.Instance.PlaySoundEffect("Lv5/3", 1f, 0.0f, true);
            czTxt.sprite = sr3;
            _comboCount = 0;
            czTxt.color = new Color(1, 1, 1, 1);
            czTxt.GetComponent<RectTransform>().SetAnchoredPosY(0);
            czTxt.DOFade(0, 2f);
            czTxt.GetComponent<RectTransform>().DOAnchorPosY(150, 2f);
        }
    }
    private void FlyStar(GameObject fromObj)
    {
        // The star grows from 0 to 2 on the hit button in 0.2 s. It is then re-parented under
        // toObj and moves to m_toStarPos in 0.5 s while shrinking to 1 over 0.7 s.
        GameObject starObj = Instantiate(starCloneObj);
        starObj.transform.parent = fromObj.transform;
        starObj.transform.localScale = Vector3.zero;
        starObj.transform.localEulerAngles = Vector3.zero;
        starObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        starObj.transform.DOKill(false);
        // The hit button's own particle system plays at the moment of the hit.
        fromObj.GetComponent<ParticleSystem>().Play();
        starObj.transform.DOScale(Vector3.one * 2, 0.2f).OnComplete(() => {
            starObj.transform.parent = toObj.transform;
            starObj.transform.DOScale(Vector3.one, 0.7f);
            starObj.GetComponent<RectTransform>().DOAnchorPos(m_toStarPos, 0.5f).OnComplete(() => {
                Destroy(starObj);
                starObj = null;
                // m_compeleteCur is read when the star lands, not when the hit happened. With
                // several stars in flight, each one shows the latest score.
                bar.SetProgressValue(0.1f, m_compeleteCur / ALLCOMPELETE);
                this.bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
                // The first star to land on a full bar ends the round. GYMStar is raised by 1 with
                // a cap of 3, at most once per lifetime of this component, because m_star is never
                // reset. m_isFinish makes later landings harmless.
                if (m_compeleteCur >= ALLCOMPELETE)
                {
                    if (m_star == false)
                    {
                        m_star = true;
                        int star = PlayerPrefs.GetInt("GYMStar", 0);
                        star += 1;
                        if (star >= 3)
                        {
                            star = 3;
                        }
                        PlayerPrefs.SetInt("GYMStar", star);
                    }
                    OverGame();
                }
            });
        });
    }

    /// <summary>
    /// 妮基开场引入
    /// </summary>
    public void Lv5Guid1(Action cb = null)
    {
        // The character is created once and kept hidden until it is shown below.
        if (null == _nickiTrans)
        {
            _nickiTrans = base.CloneShowDialog("ani2");
            base.SetCaracterInfo(_nickiTrans, "CTW0022/ani2", "022_girl_breath", 1f, new Vector2(-175f, -953f));
            _nickiTrans.gameObject.SetActive(false);
        }
        _nickiTrans.gameObject.SetActive(true);
        base.SetTxtInfo(_nickiTrans, "We can't forget we\nhave to train. It's super\nimportant for us.", new Vector2(-78f, 80f));
        base.SetDialogInfo(_nickiTrans, new Vector2(100, 100), new Vector2(-82f, 107f), new Vector2(-82f, 49f), new Vector2(-204f, 49f), true);
        // When ShowCaracter completes, the guide animation and voice line play and the bubble
        // scales in.
        base.ShowCaracter(_nickiTrans, () => {
            _nickiTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_traning");
            AudioManager.Instance.PlaySoundEffect("VO/3 - guide/(training)We can't forget we have to train. It's super important for us", 1f, 0, true);
            base.ScaleDialogOnly(_nickiTrans, true);
        });
        // These delays run from this call, not from the end of ShowCaracter: the bubble scales out
        // at 4.5 s and cb runs at 5 s.
        AfterTime(4.5f, () => {
            base.ScaleDialogOnly(_nickiTrans, false);
        });
        base.AfterTime(5f, () => {
            if (cb != null)
            {
                cb();
            }
        });
    }

    private Transform m_coathTrans;

    public GameObject hideObj1;

    public GameObject hideObj2;

    public GameObject hideObj3;

    public void OverPlayCoatch()
    {
        // _nickiTrans must already be set, by Lv5Guid1 or in the Inspector, or this line throws.
        _nickiTrans.gameObject.SetActive(false);   
        
        //教练
        hideObj1.SetActive(true);
        hideObj2.SetActive(true);
        hideObj3.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Set once a full bar has added to GYMStar, so replays in the same session do not add more.
    /// </summary>
    private bool m_star = false;

    /// <summary>
    /// Guards OverGame so only the first full-bar landing ends the round. It is cleared when a
    /// replay is accepted.
    /// </summary>
    private bool m_isFinish=false;

    /// <summary>
    /// Shown on a missed target and sized with SetNativeSize before it fades out.
    /// </summary>
    public Sprite missSpr;

    private void OverGame()
    {
        // Makes OverGame run its body only once per round.
        if (m_isFinish)
        {
            return;
        }
        m_isFinish = true;

        this.StopAllCoroutines();
        // None blocks taps, since they need In or OutWait, and fails the state checks in any
        // pending callbacks.
        m_btnState = TrainingBtnState.None;
        blueBtn.gameObject.SetActive(false);
        redBtn.gameObject.SetActive(false);
        // A red half still live when the bar fills is disarmed, so the next round's red spawn
        // re-arms the pair.
        red1Btn.GetComponent<Button>().enabled = false;
        red2Btn.GetComponent<Button>().enabled = false;
        CloseRedLight();
        m_playAnimator = false;
        girlAnimator.Play("022_girl_breath");
        // OpenLv is raised to 6 only when it is lower, so progress already past level 6 is kept.
        if (PlayerPrefs.GetInt("OpenLv", 1) < 6)
        {
            PlayerPrefs.SetInt("OpenLv", 6);
        }

        AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop", 1f, 0.0f, true);
        ConfirmPopUpController.CreateAlert().Show("You've passed today's training. Wanna do another round?", delegate(bool resut)
        {
            if (resut == true)
            {
                // Replay keeps the chosen difficulty, resets the score and bar to 0 and restarts
                // the countdown. Declining opens the RoleJfController alert instead.
                m_isFinish = false;
                m_compeleteCur = 0;
                this.bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
                bar.progress = 0f;
                TimeAbout(timeOut3Sr);
            }
            else
            {
                RoleJfController.CreateAlert().Show(null);
            }
        });

    }

    private Image _cameraImg;

    private Image _mapImg;

    private Image _doneImg;

    private Image _starProBgImg;

    private Image _starImg;

    private Image _starProImg;
    /// <summary>
    /// 中央
    /// </summary>
    private Image _centerStarImg;

    private Transform _carolTrans;

    private Transform _dUpTrans;

    private Transform _dDownTrans;

    private Transform _dLeftTrans;

    private Transform _dRightTrans;

    private Image _timeImg;

    private Image _bBtnImg;

    private Image _bOutBtnImg;

    private Image _r1BtnImg;

    private Image _r2BtnImg;

    private Image _r1OutBtnImg;

    private Image _r2OutBtnImg;

    private Image _lightImg;

    private Image _difBgImg;

    private Image _difTxtImg;

    private Image _dif1Img;

    private Image _dif2Img;

    private Image _dif3Img;

    private Image _tipBgImg;

    private Image _tipCloseImg;

    /// <summary>
    /// Intro character, created the first time Lv5Guid1 runs and hidden by OverPlayCoatch.
    /// </summary>
    public Transform _nickiTrans;
}
