/*
 * Runs a dance level: the player fills six move slots, previews them, then plays the routine while
 * each frame is captured to disk and progress preferences are updated. PreLoad binds background
 * transforms, builds the eight-entry move list and the capture texture, and picks first-run or
 * book scenery from the SJ preference; StartUp then shows either the guide or the book.
 * PlayEditorAnimator starts ScreenPlayShow beside the SceneAndCameraShowByNew chain, and the
 * chain's last step clears m_isVCR to end the capture. m_rollerLoopId tracks the single looping
 * sound across all steps, and Update turns pages by swipe while canRL is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Bones2D;
using DG.Tweening;

public class Lv7View : CommonViewManager
{
    private RenderTexture m_Rt = null;
    public Transform girlTrans = null;
    /// <summary>
    /// Eight entries: six editable slots that hold the placeholder "xxx" until a move is picked,
    /// then the fixed ending and breath clips. Its order is the play order for both the preview and
    /// the recorded show.
    /// </summary>
    private List<string> m_playAnimatorList = null;
    public Sprite oldSr = null;
    private Dictionary<string, MatchMoveType> m_moveTypes = null;

    /// <summary>
    /// Holds the latest encoded frame between encoding and writing in ScreenPlayShow. It is nulled
    /// after each write and again in OnDestroy.
    /// </summary>
    private byte[] m_photoBytes = null;

    public List<ParticleSystem> skillParList = null;

    /// <summary>
    /// Stays -1 until ScreenPlayShow starts, which sets it to 0. Skill particles play only while it
    /// is still -1.
    /// </summary>
    private int m_play = -1;
    /// <summary>
    /// Read region for ReadPixels, sized to match m_tex2d and the temporary render texture.
    /// </summary>
    private Rect m_rect;
    /// <summary>
    /// Number of the next captured frame file. It is also saved as SaveSprCount after each write.
    /// </summary>
    private int m_picCur = 0;
    private string m_path;
    /// <summary>
    /// Half-screen readback texture, created in PreLoadScreen and destroyed in OnDestroy.
    /// </summary>
    private Texture2D m_tex2d;
    /// <summary>
    /// Keeps the capture loop in ScreenPlayShow running. The final step of SceneAndCameraShowByNew
    /// sets it false.
    /// </summary>
    private bool m_isVCR = true;

    public Transform sceneTrans = null;
    public GameObject pdObj = null;
    public Camera Camera2d = null;

    private Transform _Bg1Sr1Trans = null;
    private Transform _Bg1Sr2Trans = null;
    private Transform _Bg2Sr1Trans = null;
    private Transform _Bg2Sr2Trans = null;
    private Transform _Bg2Sr3Trans = null;
    private Transform _Bg3Sr1Trans = null;
    private Transform _Bg3Sr2Trans = null;

    private Transform _Bg4Sr1Trans = null;
    private Transform _Bg4Sr2Trans = null;

    private Transform _Bg5Sr1Trans = null;
    private Transform _Bg5Sr2Trans = null;
    private Transform _Bg5Sr3Trans = null;

    private Transform _Bg6Sr1Trans = null;
    private Transform _Bg6Sr2Trans = null;

    private Transform _Bg7Sr1Trans = null;
    private Transform _Bg7Sr2Trans = null;

    private Transform _Bg8Sr1Trans = null;
    private Transform _Bg8Sr2Trans = null;

    private Transform _BgAirPortTrans = null;
    private Transform _flyBookTrans = null;

    public Animator girl2 = null;
    public Animator girl3 = null;

    public List<GameObject> obList = null;
    public GameObject sceneObj1 = null;
    public GameObject sceneObj2 = null;

    private int _hash = 0;
    public GameObject gsObj1 = null;
    public GameObject gsObj2 = null;
    public GameObject gsObj11 = null;
    public GameObject gsobj21 = null;
    public GameObject htpObj = null;

    /// <summary>
    /// Guid of the looping roller sound; null or empty means none is playing. Every start checks
    /// it, so at most one loop is tracked at a time.
    /// </summary>
    private string m_rollerLoopId = null;

    public GameObject o1 = null;
    public GameObject o2 = null;
    public SpriteMesh smmm = null;
    public GameObject ljObj = null;

    public GameObject psObj1 = null;
    public GameObject psObj2 = null;
    public GameObject psObj3 = null;

    public Transform jzTrans = null;
    public Armature airPort = null;
    public GameObject airObj = null;
    public GameObject oObj = null;
    public GameObject nObj = null;
    public SpriteRenderer wSr = null;
    public AutoFlip af = null;
    public override void PreLoad()
    {
        // Frees assets left by the previous scene before this level loads its own.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // Must run before the sprite assignments below, which use the transforms it finds.
        BindController();

        PreLoadByCloth();

        PreLoadByMakeUp();

        PreLoadByHairUp();

        PreLoadAnimator();

        // Creates m_tex2d and m_rect, which the frame capture reads into.
        PreLoadScreen();
        
        PreLoadPath();

        ResetSoundCount();
        
        // The mall and airport sprites are loaded up front from StreamingAssets. Page backgrounds
        // are loaded later, in GoToShowScene.
        _Bg8Sr1Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv7/mall/bg.png", ResManager.AssetPath.StreamingAssets).sprite;
        _Bg8Sr2Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv7/mall/square.png", ResManager.AssetPath.StreamingAssets).sprite;
        _BgAirPortTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv7/jz/sky.png", ResManager.AssetPath.StreamingAssets).sprite;

        // SJ stays 0 until StartUp's first-run branch sets it to 1. On the first run only the last
        // entry of obList is shown, together with sceneObj2; later runs show sceneObj1 instead.
        int mySj = PlayerPrefs.GetInt("SJ", 0);
        if (mySj == 0)
        {
            sceneObj1.SetActive(false);
            sceneObj2.SetActive(true);
            foreach (GameObject ob in obList)
            {
                ob.SetActive(false);
            }
            obList[obList.Count - 1].SetActive(true);

        }
        else
        {
            sceneObj1.SetActive(true);
            sceneObj2.SetActive(false);
        }

        _hash = Animator.StringToHash("022_girl_breath");




        GameManager.Instance.canClick = true;
    }

    void OnDestroy()
    {
        // m_tex2d is a native texture that is not freed along with the component, so it is
        // destroyed here.
        if (m_tex2d != null)
        {
            DestroyImmediate(m_tex2d);
        }
        ResManager.Instance.DisposeAll(false);

        m_photoBytes = null;

        Resources.UnloadUnusedAssets();
    }

    public override void BindController()
    {
        // Children are found by fixed paths. A renamed child makes Find return null, and the later
        // GetComponent calls on it then throw.
        _Bg1Sr1Trans = transform.Find("BgObj/BgObj1/bgSpr1");
        _Bg1Sr2Trans = transform.Find("BgObj/BgObj1/bgSpr2");

        _Bg2Sr1Trans = transform.Find("BgObj/BgObj2/bgSpr1");
        _Bg2Sr2Trans = transform.Find("BgObj/BgObj2/bgSpr2");
        _Bg2Sr3Trans = transform.Find("BgObj/BgObj2/bgSpr3");

        _Bg3Sr1Trans = transform.Find("BgObj/BgObj3/bgSpr1");
        _Bg3Sr2Trans = transform.Find("BgObj/BgObj3/bgSpr2");

        _Bg8Sr1Trans = transform.Find("BgObj/BgObj8/bgSpr1");
        _Bg8Sr2Trans = transform.Find("BgObj/BgObj8/bgSpr2");

        _Bg5Sr1Trans = transform.Find("BgObj/BgObj5/bgSpr1");
        _Bg5Sr2Trans = transform.Find("BgObj/BgObj5/bgSpr2");
        _Bg5Sr3Trans = transform.Find("BgObj/BgObj5/bgSpr3");

        _Bg6Sr1Trans = transform.Find("BgObj/BgObj6/bgSpr1");
        _Bg6Sr2Trans = transform.Find("BgObj/BgObj6/bgSpr2");

        _Bg7Sr1Trans = transform.Find("BgObj/BgObj7/bgSpr1");
        _Bg7Sr2Trans = transform.Find("BgObj/BgObj7/bgSpr2");

        _Bg4Sr1Trans = transform.Find("BgObj/BgObj4/bgSpr1");
        _Bg4Sr2Trans = transform.Find("BgObj/BgObj4/bgSpr2");

        _BgAirPortTrans = transform.Find("BgObjPre/BgSpr");
        _flyBookTrans = transform.Find("BgObjPre/flyBook");
    }

    private void PreLoadPath()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            // In the editor, dataPath ends in "Assets". Cutting those 6 characters gives the
            // project folder, so "/proj/Assets" becomes "/proj/LocalSave/". Builds use the
            // persistent data folder instead.
            m_path = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "LocalSave/";
        }
        else
        {
            m_path = Application.persistentDataPath + "/LocalSave/";
        }
    }

    private void PreLoadScreen()
    {
        // Uses integer halves of the screen size, so 1920×1080 gives 960×540. RGB24 has no alpha,
        // and no mipmaps are made.
        m_tex2d = new Texture2D(Screen.width / 2, Screen.height / 2, TextureFormat.RGB24, false);
        m_rect = new Rect(0, 0, Screen.width / 2, Screen.height / 2);
    }

    private void PreLoadAnimator()
    {
        m_playAnimatorList = new List<string>();
        m_playAnimatorList.Clear();
        // "xxx" marks an empty slot. EditorAnimation fills the first one it finds, and
        // SubEditorANimation writes the placeholder back.
        m_playAnimatorList.Add("xxx");
        m_playAnimatorList.Add("xxx");
        m_playAnimatorList.Add("xxx");
        m_playAnimatorList.Add("xxx");
        m_playAnimatorList.Add("xxx");
        m_playAnimatorList.Add("xxx");

        // The fixed ending and breath clips follow the six slots, so every preview and show ends
        // on breath.
        m_playAnimatorList.Add("022_girl_ending");
        m_playAnimatorList.Add("022_girl_breath");

        // Each pickable action maps to Near and the two fixed clips map to None. Add throws if a
        // key is repeated.
        m_moveTypes = new Dictionary<string, MatchMoveType>();
        m_moveTypes.Add("action1", MatchMoveType.Near);
        m_moveTypes.Add("action2", MatchMoveType.Near);
        m_moveTypes.Add("action3", MatchMoveType.Near);
        m_moveTypes.Add("action4", MatchMoveType.Near);
        m_moveTypes.Add("action5", MatchMoveType.Near);
        m_moveTypes.Add("action6", MatchMoveType.Near);
        m_moveTypes.Add("action7", MatchMoveType.Near);
        m_moveTypes.Add("action8", MatchMoveType.Near);
        m_moveTypes.Add("action9", MatchMoveType.Near);
        m_moveTypes.Add("action10", MatchMoveType.Near);
        m_moveTypes.Add("action11", MatchMoveType.Near);
        m_moveTypes.Add("action12", MatchMoveType.Near);

        m_moveTypes.Add("022_girl_ending", MatchMoveType.None);
        m_moveTypes.Add("022_girl_breath", MatchMoveType.None);
    }

    public override void StartUp()
    {
        Lv7Ui ui = Lv7Controller.Instance.ui;
        // An sj of 0 means the first run: swiping is disabled, the guide scales in, and SJ is set
        // so later runs open the book. HSJ records which branch this session took, and
        // SceneAndCameraShowByNew saves page progress only when HSJ is 0.
        int sj = PlayerPrefs.GetInt("SJ", 0);
        if (sj == 0)
        {
            GameManager.Instance.canRL = false;
            AudioManager.Instance.PlayBgMusic("BGM/0");
            ui.OverPlayCoatch();
            AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop");
            htpObj.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack);
            PlayerPrefs.SetInt("SJ", 1);
            PlayerPrefs.SetInt("HSJ", 1);
        }
        else
        {
            GameManager.Instance.canRL = true;
            ui.hideObj2.SetActive(true);
            ui.InBook();
            PlayerPrefs.SetInt("HSJ", 0);
        }
    }

    public void OnGuidClick()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // CloseGuidAndNext starts only after the one-second shrink has completed.
        htpObj.transform.DOScale(Vector3.zero, 1f).OnComplete(() =>
        {
            CloseGuidAndNext();
        });
    }

    /// <summary>
    /// m_rollerLoopId holds the single looping sound id. The check stops a second loop from
    /// starting, and the move's completion stops the loop and clears the id.
    /// </summary>
    void CloseGuidAndNext()
    {
        // The tween below targets girlArm's parent rather than girlArm itself.
        Transform trans = girlArm.transform.parent;
        girlArm.GetComponent<Animator>().Play("0022_action_run");
        girl2.Play("0022_action_run");
        girl3.Play("0022_action_run");
        o1.SetActive(false);
        o2.SetActive(true);
            if (string.IsNullOrEmpty(m_rollerLoopId))
            {
                m_rollerLoopId = AudioManager.Instance.PlayMusic("LVAll/roller animation", 1f, true, audioSoource: false);
            }
        trans.DOLocalMove(new Vector3(0, -3.3f, 0), 3f).OnComplete(() =>
        {
            if (!string.IsNullOrEmpty(m_rollerLoopId))
            {
                AudioManager.Instance.StopMusicByGUID(m_rollerLoopId);
                m_rollerLoopId = string.Empty;
            }
            girlArm.GetComponent<Animator>().Play("022_girl_breath");
            girl2.Play("022_girl_breath");
            girl3.Play("022_girl_breath");
            // o1 and o2 swap back here: o2 is shown during the run, and o1, with its mesh renderer
            // enabled, is shown afterwards. The editor opens only once the move has ended.
            smmm.enabled = true;
            o1.GetComponent<MeshRenderer>().enabled = true;
            o1.SetActive(true);
            o2.SetActive(false);
            Lv7Controller.Instance.ui.ShowDanceAnimatorEditor();
        });
    }

    private IEnumerator ScreenPlayShow()
    {
        // The temporary texture matches m_tex2d's size, so ReadPixels with m_rect covers it
        // exactly. It is released after the loop.
        RenderTexture tempRt = RenderTexture.GetTemporary(Screen.width / 2, Screen.height / 2, 0);
        tempRt.DiscardContents();
        Camera cam2d = this.Camera2d;
        // While targetTexture is set, the camera draws into tempRt instead of the screen. Render()
        // fills it once before the first read.
        cam2d.targetTexture = tempRt;
        cam2d.Render();

        // This runs before the first yield, so it takes effect as soon as StartCoroutine returns,
        // which turns off the particle checks in the show.
        if (m_isVCR && m_play == -1)
            m_play = 0;

        while (m_isVCR)
        {
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = tempRt;
            // ReadPixels copies from RenderTexture.active, so tempRt must be the active target
            // here. Apply uploads the copy before it is encoded.
            m_tex2d.ReadPixels(m_rect, 0, 0);
            m_tex2d.Apply();

            m_photoBytes = m_tex2d.EncodeToJPG(75);

            // Yielding a float is not a wait instruction, so each of these yields resumes on the
            // next frame; one loop iteration spans three frames.
            yield return 0.1f;

            // Each capture gets its own file named by the counter, so the fourth capture is
            // written to m_path + "3.png".
            File.WriteAllBytes(m_path + (m_picCur) + ".png", m_photoBytes);
            m_photoBytes = null;

            ++m_picCur;

            yield return 0.1f;

            PlayerPrefs.SetInt("SaveSprCount", m_picCur);
            RenderTexture.active = null;

            yield return 0.1f;
        }
        // Reached only after m_isVCR is cleared. The camera then goes back to rendering to the
        // screen.
        cam2d.targetTexture = null;

        RenderTexture.ReleaseTemporary(tempRt);
    }

    public void StartPart2(Action cb = null)
    {
        girlArm.GetComponent<Animator>().Play("0017_girl_walk");

        // DOKill stops any tween still running on girlTrans so that two moves do not compete. cb
        // runs after the 4-second walk and the switch to breath.
        girlTrans.DOKill();

        girlTrans.DOLocalMove(new Vector3(0,-3f,0), 4f).OnComplete(() =>
        {
            girlArm.GetComponent<Animator>().Play("breath");
            if (cb != null) cb();
        });
    }

    public void EditorAnimation(GameObject ob)
    {
        // Finds the first empty slot. When all six slots are filled, the pick is ignored.
        int emptySlot = -1;
        for (int i = 0; i < m_playAnimatorList.Count; i++)
        {
            if (m_playAnimatorList[i].Equals("xxx"))
            {
                emptySlot = i;
                break;
            }
        }
        if (emptySlot == -1) return;

        // The move number is the text after the first underscore, so "move_7" gives "7" and plays
        // "action7". With no underscore, IndexOf gives -1 and the whole name is used; Int32.Parse
        // throws if that text is not a number.
        string moveNumber = ob.name.Substring(ob.name.IndexOf("_") + 1);
        // The UI slot number is one-based (emptySlot + 1), while the list is zero-based.
        Lv7Controller.Instance.ui.FlyIconToEditor(ob, emptySlot + 1, Int32.Parse(moveNumber));
        string actionName = "action" + moveNumber;
        girlArm.GetComponent<Animator>().Play(actionName);
            // The loop sound is stopped and started again, so each pick restarts it. It is then
            // stopped once the move's length has passed, unless a later pick has restarted it.
            if (!string.IsNullOrEmpty(m_rollerLoopId))
            {
                AudioManager.Instance.StopMusicByGUID(m_rollerLoopId);
                m_rollerLoopId = string.Empty;
            }
            if (string.IsNullOrEmpty(m_rollerLoopId))
            {
                m_rollerLoopId = AudioManager.Instance.PlayMusic("LVAll/roller animation", 1f, true, audioSoource: false);
            }

        string loopId = m_rollerLoopId;
        AfterTime(ActionNameToTime(actionName), () =>
        {
            if (!string.IsNullOrEmpty(m_rollerLoopId) && m_rollerLoopId == loopId)
            {
                AudioManager.Instance.StopMusicByGUID(m_rollerLoopId);
                m_rollerLoopId = string.Empty;
            }
        });
        girl2.Play(actionName);
        girl3.Play(actionName);
        // The slot index written here is the one found before the pick.
        m_playAnimatorList[emptySlot] = actionName;

        // Scans again. When no "xxx" remains, all six slots are full and the play and finish
        // controls are shown.
        emptySlot = -1;
        for (int i = 0; i < m_playAnimatorList.Count; i++)
        {
            if (m_playAnimatorList[i].Equals("xxx"))
            {
                emptySlot = i;
                break;
            }
        }
        if (emptySlot == -1)
        {
            Lv7Controller.Instance.ui.SetBtnList();
            Lv7Controller.Instance.ui.AfterEditorCanPlay();

            Lv7Controller.Instance.ui.ShowFinishBtn();
        }
    }

    public void StopLh()
    {
        // Does nothing when no loop id is held, so callers can call it without checking first.
        if (!string.IsNullOrEmpty(m_rollerLoopId))
        {
            AudioManager.Instance.StopMusicByGUID(m_rollerLoopId);
            m_rollerLoopId = string.Empty;
        }
    }

    public void SubEditorANimation(GameObject ob)
    {
        // Here the text after the underscore is used directly as the zero-based list index, so
        // "slot_2" clears entry 2; an index past 7 throws. Clicking a slot that is already empty
        // does nothing.
        string slotNumber = ob.name.Substring(ob.name.IndexOf("_") + 1);
        if (!m_playAnimatorList[Int32.Parse(slotNumber)].Equals("xxx"))
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            m_playAnimatorList[Int32.Parse(slotNumber)] = "xxx";
            Lv7Controller.Instance.ui.BeChange(ref ob, oldSr);
        }
    }

    private float ActionNameToTime(string actionName)
    {
        // Seconds for each clip. Any other name, including the "xxx" placeholder, gives 0, so
        // empty slots add no time to previews or totals.
        float playTime = 0;
        switch (actionName)
        {
            case "action1":
                playTime = 1.4f;
                break;
            case "action2":
                playTime = 1.67f;
                break;
            case "action3":
                playTime = 2.67f;
                break;
            case "action6":
                playTime = 2.27f;
                break;
            case "action9":
                playTime = 2.33f;
                break;
            case "action10":
                playTime = 2.83f;
                break;
            case "action4":
                playTime = 1.33f;
                break;
            case "action5":
                playTime = 1.9f;
                break;
            case "action7":
                playTime = 3.47f;
                break;
            case "action8":
                playTime = 2.83f;
                break;
            case "action11":
                playTime = 1.6f;
                break;
            case "action12":
                playTime = 1.8f;
                break;
            case "022_girl_breath":
            case "022_girl_ending":
                playTime = 1.33f;
                break;
        }
        return playTime;
    }

    public void PlayPreEditorAnimator()
    {
        Lv7Controller.Instance.ui.EditorCanNotPlay();
        // startTime adds up clip lengths so each clip is queued at its own offset: with action1
        // then action2 picked, they start at 0 and 1.4, and the third clip at 3.07. index is
        // shared by every callback and counts the particles actually played.
        float startTime = 0;
        int index = 0;
        // Stops any running loop first, so the preview always starts a fresh one.
        StopLh();
        if (string.IsNullOrEmpty(m_rollerLoopId))
        {
            m_rollerLoopId = AudioManager.Instance.PlayMusic("LVAll/roller animation", 1f, true, audioSoource: false);
        }
        foreach (string actionName in m_playAnimatorList)
        {
            AfterTime(startTime, () =>
            {
                // Particles play in callback order, one per clip, only while m_play is -1 and the
                // list still has an entry left.
                if (skillParList != null && skillParList.Count > 0 && index >= 0 && index < skillParList.Count)
                {
                    if (m_play == -1)
                    {
                        skillParList[index++].Play();
                        AudioManager.Instance.PlaySoundEffect("Add/shiny");
                    }
                }
                // The breath entry is last, so reaching it means the preview has ended and its loop
                // sound stops. Clearing skillParList here means later shows play no skill particles.
                if (actionName.Equals("022_girl_breath"))
                {
                    StopLh();
                    skillParList.Clear();
                    Lv7Controller.Instance.ui.EditorCanPlay();
                }
                // All three animators switch together so they stay in step.
                girlArm.GetComponent<Animator>().Play(actionName);
                girl2.Play(actionName);
                girl3.Play(actionName);
            });
            startTime += ActionNameToTime(actionName);
        }
    }

    public float GetAllTime()
    {
        // Sums the clip lengths in list order. With six action1 picks, the total is 6 × 1.4 + 1.33
        // + 1.33 = 11.06 seconds.
        float total = 0f;
        foreach (string actionName in m_playAnimatorList)
        {
            total += ActionNameToTime(actionName);
        }

        return total;
    }

    public void PlayEditorAnimator()
    {
        ljObj.SetActive(true);
        // StopAllCoroutines ends any capture or show chain still running on this component.
        // ScreenPlayShow is then started first, so m_play is set before any step checks it.
        StopAllCoroutines();
        StartCoroutine(ScreenPlayShow());
        psObj1.SetActive(true);
        psObj2.SetActive(true);
        psObj3.SetActive(true);
        // Reuses a loop that is already playing rather than starting another.
        if (string.IsNullOrEmpty(m_rollerLoopId))
        {
            m_rollerLoopId = AudioManager.Instance.PlayMusic("LVAll/roller animation", 1f, true, audioSoource: false);
        }

        // The show begins one second after the capture starts. CallBackEvent runs after the last
        // step.
        AfterTime(1f, () =>
            {
                StartCoroutine(SceneAndCameraShowByNew(0, () =>
                 {
                     CallBackEvent();
                 }));
            });
    }

    void CallBackEvent()
    {
        // Runs once the show has finished and progress has been saved. It hides the recording
        // object and opens the video alert.
        ljObj.SetActive(false);
        Lv7Controller.Instance.ui.HideFirSelect();
        Lv7Controller.Instance.ui.OnHideBarRect();
        GameManager.Instance.isUp = true;
        VideoTapeController.CreateAlert().Show();
    }

    private IEnumerator SceneAndCameraShowByNew(int cur, Action cb = null)
    {
        yield return new WaitForSeconds(0.01f);

        // cur walks through the eight-entry list; once it passes the end, the show is over.
        if (cur >= m_playAnimatorList.Count)
        {
            StopLh();
            // Random.Range with ints excludes the maximum, so one of CHEERS1 to CHEERS4 is picked.
            AudioManager.Instance.PlaySoundEffect("Add/CHEERS" + UnityEngine.Random.Range(1, 5));
            // Clearing this ends ScreenPlayShow's loop, which then frees its render texture.
            m_isVCR = false;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            #region
            // HSJ is 0 only when this session started outside the first-run guide, and only then
            // is page progress saved.
            int hSj = PlayerPrefs.GetInt("HSJ", 0);
            if (hSj == 0)
            {
                // The next page is capped at 7, so myPage 3 gives 4 and myPage 7 gives 7. The
                // airPort value is only ever raised.
                int nextPage = GameManager.Instance.myPage + 1;
                if (nextPage > 7)
                    nextPage = 7;
                if (PlayerPrefs.GetInt("airPort", 1) < nextPage)
                {
                    PlayerPrefs.SetInt("airPort", nextPage);
                }
                PlayerPrefs.SetInt("airPort" + GameManager.Instance.myPage, 1);
                // airPortW counts finished shows for the page, while airWrite and airPort plus the
                // page number flag the page as done.
                int showCount = PlayerPrefs.GetInt("airPortW" + GameManager.Instance.myPage, 0);
                showCount++;
                PlayerPrefs.SetInt("airPortW" + GameManager.Instance.myPage, showCount);
                PlayerPrefs.SetInt("airWrite" + GameManager.Instance.myPage, 1);
            }

            // Fans default to 25000 and gain 1000 to 1999 per show, since the int maximum is
            // exclusive. GYMRank mirrors the new total.
            int fans = PlayerPrefs.GetInt("RoleFans", 25000);
            int gain = UnityEngine.Random.Range(1000, 2000);
            PlayerPrefs.SetInt("RoleFans", fans + gain);
            PlayerPrefs.SetInt("GYMRank", fans + gain);
            PlayerPrefs.SetInt("GYMStar", 0);
            PlayerPrefs.SetInt("MAPStar", 0);
            #endregion
            Lv7Controller.Instance.ui.HideFirSelect();
            Lv7Controller.Instance.ui.OnHideBarRect();
            if (cb != null)
                cb();
        }
        else
        {
            // Particles play by step index, and only while m_play is -1.
            if (skillParList != null && skillParList.Count > 0 && cur >= 0 && cur < skillParList.Count)
            {
                if (m_play == -1)
                {
                    skillParList[cur].Play();
                    AudioManager.Instance.PlaySoundEffect("Add/shiny");
                }
            }
            float playTime = ActionNameToTime(m_playAnimatorList[cur]);
            girlArm.GetComponent<Animator>().Play(m_playAnimatorList[cur]);
            girl2.Play(m_playAnimatorList[cur]);
            girl3.Play(m_playAnimatorList[cur]);

            // Each step waits for its clip length and then starts a new coroutine for the next
            // index, so StopAllCoroutines stops the whole chain. The callback is passed down until
            // the end branch calls it.
            ++cur;
            yield return new WaitForSeconds(playTime);
            StartCoroutine(SceneAndCameraShowByNew(cur, cb));
        }
    }


    public void Camera2DMoveByShow()
    {
        // Starts the second background music when the UI has one, then shows the bar and its
        // timer.
        if (Lv7Controller.Instance.ui.secBgMusic)
            AudioManager.Instance.PlayBgMusic(Lv7Controller.Instance.ui.secBgMusic, true);
        Lv7Controller.Instance.ui.OnShowBarRect();
        Lv7Controller.Instance.ui.TimeAbout(Lv7Controller.Instance.ui.timeOut3Sr);
    }

    void OnEnable()
    {
        // Listeners are added on enable and removed on disable in matching pairs, so re-enabling
        // the component does not double the handlers.
        Messenger.AddListener("LAST_LV_FINISH", PlayFinish);
        Messenger.AddListener("EVENT_POPUP", FingerAbout);
        Messenger.AddListener("LV_FINISH", PlayFinishPs);
    }
    void OnDisable()
    {
        Messenger.RemoveListener("LAST_LV_FINISH", PlayFinish);
        Messenger.RemoveListener("EVENT_POPUP", FingerAbout);
        Messenger.RemoveListener("LV_FINISH", PlayFinishPs);
    }

    void PlayFinish()
    {
        // Both finish messages lead to PlayFinishPs.
        PlayFinishPs();
    }

    void FingerAbout()
    {
    }

    public void OnHhClick()
    {
        AudioManager.Instance.PlaySoundEffect("Add/huanhu");
    }

    public void OnGzClick()
    {
        AudioManager.Instance.PlaySoundEffect("Add/guzhang");
    }

    public void GoToShowScene()
    {
        // Swiping is turned off while the book closes and the page plays.
        GameManager.Instance.canRL = false;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Lv7Controller.Instance.ui.OutBook(() =>
        {
            foreach (GameObject ob in obList)
            {
                ob.SetActive(false);
            }
            // myPage is one-based, so page 1 shows obList[0].
            obList[GameManager.Instance.myPage - 1].SetActive(true);
            AudioManager.Instance.PlayBgMusic("BGM/" + (GameManager.Instance.myPage));
            // The jz sprite uses the next page's image, so page 3 loads "4.png". The page
            // backgrounds are loaded in its callback.
            LoadOrReplaceTex("CTW0022/Lv7/jz/" + (GameManager.Instance.myPage + 1) + ".png", jzTrans.GetComponent<SpriteRenderer>(), (t2d) =>
            {

                // Each page loads its own background set into a fixed BgObj group and sets where
                // jz sits. Any other value leaves both unchanged.
                switch (GameManager.Instance.myPage)
                {
                    case 1:
                        LoadOrReplaceTex("CTW0022/Lv7/timesquare/times-square.png", _Bg7Sr1Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/timesquare/bg.png", _Bg7Sr2Trans.GetComponent<SpriteRenderer>());
                        jzTrans.localPosition = new Vector3(0, -0.3f, 0);
                        break;
                    case 2:
                        LoadOrReplaceTex("CTW0022/Lv7/bigben/sky.png", _Bg1Sr1Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/bigben/bg.png", _Bg1Sr2Trans.GetComponent<SpriteRenderer>());
                        jzTrans.localPosition = new Vector3(0, 0, 0);
                        break;
                    case 3:
                        LoadOrReplaceTex("CTW0022/Lv7/gugong/bg.png", _Bg3Sr1Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/gugong/square.png", _Bg3Sr2Trans.GetComponent<SpriteRenderer>());
                        jzTrans.localPosition = new Vector3(0, -1f, 0);
                        break;
                    case 4:
                        LoadOrReplaceTex("CTW0022/Lv7/ginza/bg1.png", _Bg2Sr1Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/ginza/bg2.png", _Bg2Sr2Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/ginza/zhaopai.png", _Bg2Sr3Trans.GetComponent<SpriteRenderer>());
                        jzTrans.localPosition = new Vector3(0, -1.2f, 0);
                        break;
                    case 5:
                        LoadOrReplaceTex("CTW0022/Lv7/paris/sky.png", _Bg5Sr1Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/paris/bg1.png", _Bg5Sr2Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/paris/bg2.png", _Bg5Sr3Trans.GetComponent<SpriteRenderer>());
                        jzTrans.localPosition = new Vector3(0, -0.4f, 0);
                        break;
                    case 6:
                        LoadOrReplaceTex("CTW0022/Lv7/roma/rome.png", _Bg4Sr1Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/roma/sky.png", _Bg4Sr2Trans.GetComponent<SpriteRenderer>());
                        jzTrans.localPosition = new Vector3(0, -1.2f, 0);
                        break;
                    case 7:
                        LoadOrReplaceTex("CTW0022/Lv7/sydney/sky.png", _Bg6Sr1Trans.GetComponent<SpriteRenderer>());
                        LoadOrReplaceTex("CTW0022/Lv7/sydney/bg1.png", _Bg6Sr2Trans.GetComponent<SpriteRenderer>());
                        jzTrans.localPosition = new Vector3(0, -1.35f, 0);
                        break;
                }

                AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop");
                // After jz grows to twice its size, the plane flies. airObj appears 0.2 s later,
                // and at 2.4 s the background transition runs, after which the guide is shown
                // again as on the first run.
                jzTrans.DOScale(Vector3.one * 2, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    airPort.GetComponent<Animator>().Play("fly");
                    AudioManager.Instance.PlaySoundEffect("LVAll/airplan");
                    AfterTime(0.2f, () =>
                    {
                        airObj.SetActive(true);
                    });
                    AfterTime(2.4f, () =>
                    {
                        Lv7Controller.Instance.ui.hideObj2.SetActive(false);
                        wSr.gameObject.SetActive(true);
                        BgChangeAni(oObj, nObj, wSr, () =>
                        {
                            wSr.gameObject.SetActive(false);
                        Lv7Controller.Instance.ui.Lv7Guid1(()=>{
                            Lv7Controller.Instance.ui.OverPlayCoatch();
                            AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop");
                            htpObj.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack);
                        });
                        });
                    });
                });
            });
        });
    }

    void Update()
    {

        // Swipes are read only while canRL is set.
        if (GameManager.Instance.canRL)
            LeftOrRightByFinger();

        // Keeps gsObj1 active exactly when gsObj11 is not, and gsObj2 likewise against gsobj21.
        // The activeSelf checks avoid calling SetActive on every frame.
        if (gsObj11.activeSelf == false)
        {
            if (gsObj1.activeSelf == false)
            {
                gsObj1.SetActive(true);
            }
        }
        else
        {
            if (gsObj1.activeSelf == true)
            {
                gsObj1.SetActive(false);
            }
        }

        if (gsobj21.activeSelf == false)
        {
            if (gsObj2.activeSelf == false)
            {
                gsObj2.SetActive(true);
            }
        }
        else
        {
            if (gsObj2.activeSelf == true)
            {
                gsObj2.SetActive(false);
            }
        }

    }
    /// <summary>
    /// 起始坐标
    /// </summary>
    Vector3 m_startFingerPos;
    /// <summary>
    /// 滑动停止的坐标
    /// </summary>
    Vector3 m_endFingerPos;
    /// <summary>
    /// 移动的最小距离,滑动距离必须超过这个数值才能有效果
    /// </summary>
    public float fingerDistance;
    /// <summary>
    /// 根据触屏前后坐标判断左右滑动
    /// </summary>
    private void LeftOrRightByFinger()
    {
        // af.m_isFigerCompelete blocks new swipes while a page turn is under way. It is set below
        // when a swipe is accepted.
        if (af.m_isFigerCompelete)
            return;
        // Only the first touch is read.
        if (Input.touchCount <= 0)
            return;

        //开始触屏(刚触碰时)将坐标赋值给startFingerPos
        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            m_startFingerPos = Input.GetTouch(0).position;
        }
        //触屏中坐标一直获取
        m_endFingerPos = Input.GetTouch(0).position;
        //结束触屏
        if (Input.GetTouch(0).phase == TouchPhase.Ended
            || Input.GetTouch(0).phase == TouchPhase.Canceled)
        {
            // On release, the start is reset to the end point and the frame returns, so a finished
            // touch never turns a page.
            m_startFingerPos = m_endFingerPos;
            return;
        }
        //如果前后位移都是0不执行下面左右判断的方法
        if (m_startFingerPos == m_endFingerPos)
            return;

        //获取左右和下上距离的绝对值，）(为了直接判断是左右滑动还是下上滑动)
        float distX = Mathf.Abs(m_startFingerPos.x - m_endFingerPos.x);
        float distY = Mathf.Abs(m_startFingerPos.y - m_endFingerPos.y);
        //判断是当前滑动左右距离还是上下距离
        if (distX > distY)
        {
            // Only a drag that is more horizontal than vertical and longer than fingerDistance
            // counts. It fires during the drag, not on release.
            if (distX > fingerDistance)
            {
                af.m_isFigerCompelete = true;
                int cur = GameManager.Instance.myPage;
                // start.x minus end.x is positive when the finger moves left, which goes to the
                // next page: with fingerDistance 50, a drag from x 400 to 300 gives 100 and myPage
                // + 1. Otherwise the drag went right by more than fingerDistance.
                if (m_startFingerPos.x - m_endFingerPos.x > fingerDistance)//向左滑动            
                {
                    cur++;
                }
                else//向右滑动
                {
                    cur--;
                }
                // Pages run from 1 to 7. Past either end the lock is released so another swipe can
                // be tried.
                if (cur > 7 || cur < 1)
                {
                    af.m_isFigerCompelete = false;
                    return;
                }
                af.GoPage(cur);
            }
        }
    }
}
