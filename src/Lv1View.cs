/*
 * Runs a face-cleaning level in which six tools are used in turn: a wash foam, a sprinkler, a
 * steamer, tweezers for two brow hairs, a needle for four pimples and a cream. PreLoad binds scene
 * transforms and gives them sprites. StartUp builds the ordered tool list, wires trigger and drag
 * callbacks through base-class helpers, then flies the character and tray in and locks the tools
 * from the sprinkler step on. When a tool finishes, its check mark appears, and UnlockStep reads
 * that mark to unlock the next tool and lock the ones beyond it. clipValue is one progress value
 * shared by all steps; each step and each steam coroutine overwrites it and pushes it to the Lv1Ui
 * bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

//净脸
public class Lv1View : CommonViewManager
{
    Transform m_bgTrans;
    /// <summary>
    /// m_pzTrans is the PzObj root that holds both trays. It is flown in at start, dropped to local
    /// y -10 while steaming, and later flown to (8,0,0) and then (16,0,0). m_pz1Trans and
    /// m_pz2Trans are the tray sprites under it.
    /// </summary>
    Transform m_pzTrans;
    Transform m_pz1Trans;
    Transform m_pz2Trans;

    /// <summary>
    /// Tool sprites. Those also stored in m_usetoolList are reached there by index, so that list's
    /// order decides which step each index stands for.
    /// </summary>
    Transform m_mildyWashTrans;
    Transform m_sprinklerTrans;
    Transform m_steamMachineTrans;
    Transform m_tweezersUpTrans;
    /// <summary>
    /// The lower tweezers half is bound as a child of the upper half. It follows every move of the
    /// upper half, and DealBrow only rotates and nudges it to show the tips closing.
    /// </summary>
    Transform m_tweezersDownTrans;
    Transform m_apnTrans;
    /// <summary>
    /// m_creamUpTrans is the dragged cream blob, kept fully transparent when idle; m_creamDownTrans
    /// is the visible jar sprite.
    /// </summary>
    Transform m_creamUpTrans;
    Transform m_creamDownTrans;

    /// <summary>
    /// Brow hairs removed with the tweezers. Their activeSelf flags are how DealGarbage decides
    /// whether both hairs are gone.
    /// </summary>
    Transform m_browGarbageTrans;
    Transform m_browGarbage2Trans;

    Transform m_faceGarbageTrans;
    Transform m_faceGarbage2Trans;
    Transform m_faceGarbage3Trans;

    /// <summary>
    /// The four pimples are worked twice, first by the needle and then by the cream. In each pass,
    /// a disabled BoxCollider2D marks a pimple as done.
    /// </summary>
    Transform m_douGarbageTrans;
    Transform m_douGarbage2Trans;
    Transform m_douGarbage3Trans;
    Transform m_douGarbage4Trans;

    /// <summary>
    /// Check-mark sprites, one per tool. Their activeSelf is the done-flag that UnlockStep looks up
    /// by path.
    /// </summary>
    Transform m_mildyWashRightTrans;
    Transform m_sprinklerRightTrans;
    Transform m_steamMachineRightTrans;
    Transform m_tweezersRightTrans;
    Transform m_apnRightTrans;
    Transform m_creamRightTrans;

    /// <summary>
    /// Water overlay on the face, faded in while steaming and faded back out afterwards.
    /// </summary>
    Transform m_waterTrans;
    /// <summary>
    /// _garbageuTrans is the trash can root; _garbagedTrans is a child of it, so they move
    /// together. The can's child ggBc2d is the collider that brow hairs are dropped onto.
    /// </summary>
    Transform _garbageuTrans, _garbagedTrans;
    /// <summary>
    /// Ordered tools: 0 wash, 1 sprinkler, 2 steamer, 3 upper tweezers, 4 needle, 5 cream blob.
    /// LockStepByIndex and every m_usetoolList[n] lookup depend on this order.
    /// </summary>
    List<Transform> m_usetoolList;
    /// <summary>
    /// Only entries 0 to 2 are read, as the target colliders for the wash, the sprinkler and the
    /// steamer, so the list needs at least three entries.
    /// </summary>
    public List<Collider2D> triggerBc2dList;
    /// <summary>
    /// Hit flags, one per tool, parallel to m_usetoolList and passed by ref to the listeners. Only
    /// entry 2 is read back in this class, by OnSteamMachineChange.
    /// </summary>
    bool[] m_triggerList;
    ParticleSystem _steamMachinePs;

    /// <summary>
    /// Brow-hair selection and its hit flags, passed by ref to ToolDoListerByOnly. DealBrow and
    /// DealGarbage read them, and DealGarbage clears the selection once the hair is in the can.
    /// </summary>
    Transform _browGbSelect;
    bool _bgb1Trigger;
    bool _bgb2Trigger;
    bool _garbageBgbTrigger;

    /// <summary>
    /// Pimple selection and its four hit flags. The needle and the cream listeners share them,
    /// because both tools target the same four pimples.
    /// </summary>
    Transform _ddGbSelect;
    bool _dd1Trigger;
    bool _dd2Trigger;
    bool _dd3Trigger;
    bool _dd4Trigger;

    /// <summary>
    /// Sprites cached at preload; _creamSpr replaces a pimple's sprite when cream is applied to it.
    /// </summary>
    Sprite _cream1Spr;
    Sprite _cream2Spr;
    Sprite _creamSpr;
    Sprite _acneSpr;

    Vector3 _cv1, _cv2, _cv3, _cv4;

    /// <summary>
    /// Shared 0-to-1 progress value, rewritten by each active step and by both steam coroutines
    /// before it is sent to the UI.
    /// </summary>
    private float clipValue;
    Lv1Ui ui;
    private Sprite m_useMildyWashSpr;

    //预加载
    public override void PreLoad()
    {
        // Runs first, because every sprite assignment below goes through the transforms it finds.
        BindController();

        m_bgTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/bg.png").sprite;

        m_pz1Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/panzi.png").sprite;
        m_pz2Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/panzi.png").sprite;

        m_mildyWashTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/clean_1.png").sprite;
        m_sprinklerTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/shower_head.png").sprite;
        m_steamMachineTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/f.png").sprite;
        m_tweezersUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/tweezers_1.png").sprite;
        m_tweezersDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/tweezers_2.png").sprite;
        m_apnTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/z.png").sprite;
        m_creamDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/facial_cream.png").sprite;

        m_browGarbageTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/brow_1.png").sprite;
        m_browGarbage2Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/brow_2.png").sprite;

        m_faceGarbageTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/w_1.png").sprite;
        m_faceGarbage2Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/w_2.png").sprite;
        m_faceGarbage3Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/w_3.png").sprite;

        m_douGarbageTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/Pimples_1.png").sprite;
        m_douGarbage2Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/Pimples_2.png").sprite;
        m_douGarbage3Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/Pimples_3.png").sprite;
        m_douGarbage4Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/Pimples_4.png").sprite;

        // All six check marks use the same sprite; only their active state differs.
        m_mildyWashRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/gou.png").sprite;
        m_sprinklerRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/gou.png").sprite;
        m_steamMachineRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/gou.png").sprite;
        m_tweezersRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/gou.png").sprite;
        m_apnRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/gou.png").sprite;
        m_creamRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/gou.png").sprite;

        // The bubble tool on the wash sprite gets its used-state sprite here.
        m_mildyWashTrans.GetComponent<SpriteAddBubbleTool>().usedSprite = ResManager.Instance.GetAsset("CTW0022/Lv1/clean_2.png").sprite;
        m_waterTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/water_face.png").sprite;
        _garbagedTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/trashcan2_1.png").sprite;
        _garbageuTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/trashcan2_2.png").sprite;

        // Kept in fields so later steps can swap sprites without another asset lookup.
        _cream1Spr = ResManager.Instance.GetAsset("CTW0022/Lv1/cream_1.png").sprite;
        _cream2Spr = ResManager.Instance.GetAsset("CTW0022/Lv1/cream_2.png").sprite;
        _creamSpr = ResManager.Instance.GetAsset("CTW0022/Lv1/cream.png").sprite;
        _acneSpr = ResManager.Instance.GetAsset("CTW0022/Lv1/acne_2.png").sprite;

        PreLoadByMakeUp();
        PreLoadByCloth();
        PreLoadByHairUp();

        // Input is turned on only after every asset has been assigned.
        GameManager.Instance.canClick = true;
    }
    private void OnDestroy() {
        // Asks ResManager to dispose all its assets when this view is destroyed.
        ResManager.Instance.DisposeAll(false);
    }
    //处理进入逻辑
    public override void StartUp()
    {
		// PreData must run first: both listener setups index m_usetoolList, and the trigger
		// listeners pass m_triggerList slots by ref.
		PreData();
        ToolListener();
        ToolDragListener();

        //音效
        int guideRoll = UnityEngine.Random.Range(1, 10);
        if (guideRoll % 2 == 0)
            Lv1Controller.Instance.ui.Lv1Guid1(() => {
                AudioManager.Instance.PlaySoundEffect("Tools/fly");
                Lv1Controller.Instance.ui.OverPlayCoatch();
                // The character flies first, then the tray, and the tool locks are set only after
                // the tray arrives. Until then, no LockStep call has run at all.
                ToolFly(base.transform.Find("CaracterObj"), new Vector3(0f, -26.72f, 0f), () =>
                {
                    ToolFly(m_pzTrans, new Vector3(0, 0, 0), () =>
                    {
                        LockStep(Lv1Step.Sprinkler);
                    });
                });
            });
        else
            Lv1Controller.Instance.ui.Lv1Guid2(() => {
                AudioManager.Instance.PlaySoundEffect("Tools/fly");
                Lv1Controller.Instance.ui.OverPlayCoatch();
                ToolFly(base.transform.Find("CaracterObj"), new Vector3(0f, -26.72f, 0f), () =>
                {
                    ToolFly(m_pzTrans, new Vector3(0, 0, 0), () =>
                    {
                        LockStep(Lv1Step.Sprinkler);
                    });
                });
            });
    }
    //切换绑定控制器
    public override void BindController()
    {
        //背景
        m_bgTrans = transform.Find("BgObj/BgSpr");
        m_pzTrans = transform.Find("PzObj");
        m_pz1Trans = transform.Find("PzObj/pz1Tool/pzSr");
        m_pz2Trans = transform.Find("PzObj/pz2Tool/pzSr");
        //洁面
        m_mildyWashTrans = transform.Find("PzObj/pz1Tool/MildyWashTool/MildyWashSpr");
        //花洒
        m_sprinklerTrans = transform.Find("PzObj/pz1Tool/SprinklerTool/SprinklerSpr");
        //蒸面器
        m_steamMachineTrans = transform.Find("PzObj/pz1Tool/SteamMachineTool/SteamMachineSpr");
        //镊子
        m_tweezersUpTrans = transform.Find("PzObj/pz2Tool/TweezersTool/Tweezers1Spr");
        // Bound by a path under the upper tweezers sprite, which makes it a child of that sprite.
        m_tweezersDownTrans = transform.Find("PzObj/pz2Tool/TweezersTool/Tweezers1Spr/Tweezers2Spr");
        //针
        m_apnTrans = transform.Find("PzObj/pz2Tool/ApnTool/ApnSpr");
        //乳液
        m_creamUpTrans = transform.Find("PzObj/pz2Tool/CreamTool/CreamSpr");
        m_creamDownTrans = transform.Find("PzObj/pz2Tool/CreamTool/CreamdSpr");

        //眉垃圾
        m_browGarbageTrans = transform.Find("CaracterObj/bigAni/slots/brow/browGarbage1");
        m_browGarbage2Trans = transform.Find("CaracterObj/bigAni/slots/brow/browGarbage2");
        //面垃圾
        m_faceGarbageTrans = transform.Find("CaracterObj/bigAni/slots/head1_face/faceGarbage1");
        m_faceGarbage2Trans = transform.Find("CaracterObj/bigAni/slots/head1_face/faceGarbage2");
        m_faceGarbage3Trans = transform.Find("CaracterObj/bigAni/slots/head1_face/faceGarbage3");
        //痘垃圾
        m_douGarbageTrans = transform.Find("CaracterObj/bigAni/slots/head1_face/douGarbage1");
        m_douGarbage2Trans = transform.Find("CaracterObj/bigAni/slots/head1_face/douGarbage2");
        m_douGarbage3Trans = transform.Find("CaracterObj/bigAni/slots/head1_face/douGarbage3");
        m_douGarbage4Trans = transform.Find("CaracterObj/bigAni/slots/head1_face/douGarbage4");

        m_mildyWashRightTrans = transform.Find("PzObj/pz1Tool/MildyWashTool/RightSpr");
        m_sprinklerRightTrans = transform.Find("PzObj/pz1Tool/SprinklerTool/RightSpr");
        m_steamMachineRightTrans = transform.Find("PzObj/pz1Tool/SteamMachineTool/RightSpr");
        m_tweezersRightTrans = transform.Find("PzObj/pz2Tool/TweezersTool/RightSpr");
        m_apnRightTrans = transform.Find("PzObj/pz2Tool/ApnTool/RightSpr");
        m_creamRightTrans = transform.Find("PzObj/pz2Tool/CreamTool/RightSpr");

        m_waterTrans = transform.Find("CaracterObj/bigAni/slots/head1_face/water");
        // The can root and its lower sprite are bound by nested paths, so moving the root moves
        // both.
        _garbageuTrans = transform.Find("garbageObj");
        _garbagedTrans = transform.Find("garbageObj/garbageObjd");

        // Smoke particle system on the face slot, kept inactive until the steamer reaches the
        // face.
        _steamMachinePs = transform.Find("CaracterObj/bigAni/slots/head1_face/Smoke").GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        // Subscribes on enable, and OnDisable removes the same two handlers, so toggling the
        // object does not stack duplicate listeners.
        Messenger.AddListener("LV_FINISH", PlayFinishPs);
        Messenger.AddListener("EVENT_POPUP", FingerAbout);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LV_FINISH", PlayFinishPs);
        Messenger.RemoveListener("EVENT_POPUP", FingerAbout);
    }

    void FingerAbout()
    {
    }

    void OnUp(SpriteLayerInputManager.TouchEvent evt)
    {
    }
    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if (null == evt.pressObject)
            return;

        string _name = evt.pressObject.name;
    }

    private void UnlockStep(Transform rootTrans, string stepDoneName, SpriteRenderer sr, Lv1Step curStep, Lv1Step nextStep = Lv1Step.None)
    {
        // Returns without changing any lock if the tray root is missing or has no marker at
        // stepDoneName.
        if (null == rootTrans || null == rootTrans.Find(stepDoneName))
            return;

        // An active check mark means the step before curStep finished, so curStep's tool can be
        // released.
        if (rootTrans.Find(stepDoneName).gameObject.activeSelf)
        {
            if (sr != null && sr.transform.parent != null)
            {
                // The bounce, particles and sound play on the parent of the passed sprite, which
                // is the tool's group object, not the sprite itself.
                ParticleSystem _ps = sr.transform.parent.GetComponent<ParticleSystem>();
                if (_ps != null)
                {
                    _ps.Play();
                    AudioManager.Instance.PlaySoundEffect("Tools/unlock_gift");
                }
                // The x scale is also built from the y scale. For example, with y = 0.5 the parent
                // goes to (0.55, 0.45), then (0.45, 0.55), then (0.5, 0.5), over 0.15 s + 0.2 s +
                // 0.15 s.
                float _y = sr.transform.parent.localScale.y;
                Sequence seq = DOTween.Sequence();
                seq.Append(sr.transform.parent.DOScale(new Vector3(_y + 0.05f, _y - 0.05f, 1f), 0.15f));
                seq.Append(sr.transform.parent.DOScale(new Vector3(_y - 0.05f, _y + 0.05f, 1f), 0.2f));
                seq.Append(sr.transform.parent.DOScale(new Vector3(_y, _y, 1f), 0.15f));
                seq.Play();
                // Once the bounce ends, the curStep tool's sprite is set back to plain white. For
                // Cream, the jar is whitened and the blob kept transparent; MildyWash has nothing
                // to restore.
                seq.OnComplete(delegate
                {
                    switch (curStep)
                    {
                        case Lv1Step.MildyWash:
                            break;
                        case Lv1Step.Sprinkler:
                            m_sprinklerTrans.GetComponent<SpriteRenderer>().color = Color.white;
                            break;
                        case Lv1Step.SteamMachine:
                            m_steamMachineTrans.GetComponent<SpriteRenderer>().color = Color.white;
                            break;
                        case Lv1Step.Tweezers:
                            m_tweezersUpTrans.GetComponent<SpriteRenderer>().color = Color.white;
                            m_tweezersDownTrans.GetComponent<SpriteRenderer>().color = Color.white;
                            break;
                        case Lv1Step.Apn:
                            m_apnTrans.GetComponent<SpriteRenderer>().color = Color.white;
                            break;
                        case Lv1Step.Cream:
                            m_creamDownTrans.GetComponent<SpriteRenderer>().color = Color.white;
                            m_creamUpTrans.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                            break;
                    }
                });
            }
            // This lock change runs at once, not after the bounce. A nextStep of None (the
            // default) leaves every tool unlocked. If the marker is not active, the tools from
            // curStep on are locked again instead.
            if (nextStep != Lv1Step.None)
                LockStep(nextStep);
            else
                UnLockTools(m_usetoolList);
        }
        else
            LockStep(curStep);
    }

    //锁定刷新
    private void LockStep(Lv1Step step)
    {
        // Everything is unlocked first, so that locks left by an earlier, later-starting step do
        // not stay on tools before the new step.
        UnLockTools(m_usetoolList);
        LockStepByIndex((int)step);
    }

    private void LockStepByIndex(int index)
    {
        // Called before PreData has run, the list is null and nothing is locked.
        if (null == m_usetoolList)
            return;

        // An index outside the list locks nothing, which leaves all tools unlocked after LockStep.
        if (index < 0 || index >= m_usetoolList.Count)
            return;

        // Locks the tool at the index and every tool after it. For example, index 2 locks the
        // steamer, tweezers, needle and cream, and leaves the wash and sprinkler usable.
        for (int i = index; i < m_usetoolList.Count; i++)
            LockToolsOnlyOne(m_usetoolList[i]);
    }

	//添加工具
	private void PreData()
	{
		m_usetoolList = new List<Transform>();
		m_usetoolList.Clear();
        m_usetoolList.Add(m_mildyWashTrans);//洁面
        m_usetoolList.Add(m_sprinklerTrans);//花洒
        m_usetoolList.Add(m_steamMachineTrans);//蒸面器
        m_usetoolList.Add(m_tweezersUpTrans);//镊子
        m_usetoolList.Add(m_apnTrans);//针
        m_usetoolList.Add(m_creamUpTrans);//乳液

        // If there is no UI, this returns before m_triggerList is created. The trigger listeners
        // pass that array's slots by ref, so they need it to exist.
        ui = Lv1Controller.Instance.ui;
        if (null == ui)
            return;

        // Sized to match the tool list, so each tool index has its own flag slot.
        m_triggerList = new bool[m_usetoolList.Count];
        for (int i = 0; i < m_triggerList.Length; i++)
            m_triggerList[i] = false;
    }

    //监听列表
    private void ToolListener()
    {
        Transform selected = null;
        // The steps that finish through a single target share this one selected slot by ref.
        ToolAddListener(m_usetoolList[0], (t) =>
        {//洁面
            ToolDoListener(t, triggerBc2dList[0].transform, "MildyWashBc2d", ref m_triggerList[0], ref selected);
        });

        ToolAddListener(m_usetoolList[1], (t) =>
        {//花洒
            ToolDoListener(t, triggerBc2dList[1].transform, "SprinklerBc2d", ref m_triggerList[1], ref selected);
        });

        ToolAddListener(m_usetoolList[2], (t) =>
        {//蒸面器
            // A ref to an array element passes the slot itself. The flag ToolDoListener sets here
            // is the one OnSteamMachineChange later tests and clears.
            ToolDoListener(t, triggerBc2dList[2].transform, "SteamMachineBc2d", ref m_triggerList[2], ref selected);
        });

        ToolAddListener(m_usetoolList[3], (t) =>
        {//镊子
            // The tweezers check both brow hairs and also the can's drop collider. The can
            // collider is off until the can has slid in during a tweezers drag.
            ToolDoListerByOnly(t, m_browGarbageTrans, "browGarbage1", ref _bgb1Trigger, ref _browGbSelect);
            ToolDoListerByOnly(t, m_browGarbage2Trans, "browGarbage2", ref _bgb2Trigger, ref _browGbSelect);
            ToolDoListener(t, _garbageuTrans.Find("ggBc2d"), "ggBc2d", ref _garbageBgbTrigger, ref selected);
        });

        ToolAddListener(m_usetoolList[4], (t) =>
        {//针
            // The needle tests hits from its "pos" child rather than from the sprite's own
            // position.
            ToolDoListerByOnly(t.Find("pos"), m_douGarbageTrans, "douGarbage1", ref _dd1Trigger, ref _ddGbSelect);
            ToolDoListerByOnly(t.Find("pos"), m_douGarbage2Trans, "douGarbage2", ref _dd2Trigger, ref _ddGbSelect);
            ToolDoListerByOnly(t.Find("pos"), m_douGarbage3Trans, "douGarbage3", ref _dd3Trigger, ref _ddGbSelect);
            ToolDoListerByOnly(t.Find("pos"), m_douGarbage4Trans, "douGarbage4", ref _dd4Trigger, ref _ddGbSelect);
        });

        ToolAddListener(m_usetoolList[5], (t) =>
        {//乳液
            // The cream reuses the needle's pimple flags and selection. This works because DealDd
            // re-enables all four pimple colliders once the needle step completes.
            ToolDoListerByOnly(t, m_douGarbageTrans, "douGarbage1", ref _dd1Trigger, ref _ddGbSelect);
            ToolDoListerByOnly(t, m_douGarbage2Trans, "douGarbage2", ref _dd2Trigger, ref _ddGbSelect);
            ToolDoListerByOnly(t, m_douGarbage3Trans, "douGarbage3", ref _dd3Trigger, ref _ddGbSelect);
            ToolDoListerByOnly(t, m_douGarbage4Trans, "douGarbage4", ref _dd4Trigger, ref _ddGbSelect);
        });
    }

    //拖动监听
    private void ToolDragListener()
    {
        // Each call registers drag callbacks for one tool, looked up by its index in
        // m_usetoolList.
        MildyWashToolListener();
        SprinklerToolListener();
        SteamMachineToolListener();
        TweezersToolListener();
        ApnToolListener();
        CreamToolListener();
    }

    private bool _playCreamSound;
    void CreamToolListener()
    {
        // Of the three callbacks, the first shows the blob while dragging, the second unlocks all
        // tools and hides the blob again, and the third applies cream to the selected pimple.
        LocalByDifOne(m_usetoolList, m_usetoolList[5],
            () => {//进行中
                if (_playCreamSound)
                {
                    _playCreamSound = false;
                    AudioManager.Instance.PlaySoundEffect("Lv1/Bubble cream");
                }
                m_creamUpTrans.GetComponent<SpriteRenderer>().color = Color.white;
            },
            () => {
                UnLockTools(m_usetoolList);
                m_creamUpTrans.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
            }, () => {//改变
                DealCream();
            });
    }

    void ApnToolListener()
    {
        LocalByDifOne(m_usetoolList, m_usetoolList[4],
            () => {

            },
            () =>
            {
                // If the needle's check mark is active, the cream tool is unlocked. With nextStep
                // None, all tools are left unlocked.
                UnlockStep(transform.Find("PzObj/pz2Tool"), "ApnTool/RightSpr", m_usetoolList[5].GetComponent<SpriteRenderer>(), Lv1Step.Cream, Lv1Step.None);
            }, () => {
                DealDd(ref _dd1Trigger);
                DealDd(ref _dd2Trigger);
                DealDd(ref _dd3Trigger);
                DealDd(ref _dd4Trigger);
            });
    }
    /// <summary>
    /// _playSteamVoice gates the steam voice line so it plays only when set.
    /// </summary>
    private bool _playSteamVoice;
    /// <summary>
    /// Set to true only in the wash callback and never cleared here, so the foam sound plays once
    /// per view instance.
    /// </summary>
    private bool _foamSoundPlayed;
    void SteamMachineToolListener()
    {
        LocalByDifOne(m_usetoolList, m_usetoolList[2],
            () => {//进行中
                // The bar shows clipValue, which is the steam progress only while the SteamMachine
                // coroutine is writing it.
                ui.ShowProgress(true);
                ui.SetProgress(clipValue, string.Empty);
                if (_playSteamVoice)
                {
                    _playSteamVoice = false;
                    AudioManager.Instance.PlaySoundEffect("LVAll/2 -Face steaming is so relaxing");
                }
            },
            () =>
            {
                ui.ShowProgress(false);
                // Releases the tweezers and locks from the needle on, but only if the steamer's
                // check mark is already active.
                UnlockStep(transform.Find("PzObj/pz1Tool"), "SteamMachineTool/RightSpr", m_usetoolList[3].GetComponent<SpriteRenderer>(), Lv1Step.Tweezers, Lv1Step.Apn);
            }, () => {//改变
                OnSteamMachineChange();
            });
    }
    private bool _steam;
    void MildyWashToolListener()
    {
        LocalByDifOne(m_usetoolList, m_usetoolList[0],
            () => {//进行中
                ui.ShowProgress(true);
                ui.SetProgress(clipValue, string.Empty);
                if (!_foamSoundPlayed)
                {
                    AudioManager.Instance.PlaySoundEffect("LVAll/Bubble cream");
                    _foamSoundPlayed = true;
                }
            },
            () =>
            {
                ui.ShowProgress(false);
                // If the wash is not yet done, UnlockStep re-locks from the sprinkler step on; the
                // full completion path runs from OnAddBubblesChange.
                UnlockStep(transform.Find("PzObj/pz1Tool"), "MildyWashTool/RightSpr", m_usetoolList[1].GetComponent<SpriteRenderer>(), Lv1Step.Sprinkler, Lv1Step.SteamMachine);
            }, null);
    }
    void SprinklerToolListener()
    {
        LocalByDifOne(m_usetoolList, m_usetoolList[1],
            () => {//进行中
                // The looped water sound is started only when no id is held, so repeated callbacks
                // do not stack copies. The release callback and OnRemoveBullesChange stop it and
                // clear the id.
                if (string.IsNullOrEmpty(m_waterSoundId))
                    m_waterSoundId = AudioManager.Instance.PlayMusic("Tools/water");

                // m_isLeft records whether the sprinkler sprite currently faces its unflipped
                // direction; the change callback below flips it.
                m_isLeft = true;
                ui.ShowProgress(true);
                ui.SetProgress(clipValue, string.Empty);
                Transform sprinkler = m_sprinklerTrans;
                sprinkler.Find("lineObj").gameObject.SetActive(true);
                sprinkler.Find("ps").GetComponent<ParticleSystem>().Play();
            },
            () =>
            {
                if (!string.IsNullOrEmpty(m_waterSoundId))
                {
                    AudioManager.Instance.StopMusicByGUID(m_waterSoundId);
                    m_waterSoundId = string.Empty;
                }

                m_isLeft = true;
                ui.ShowProgress(false);
                Transform sprinkler = m_sprinklerTrans;
                // The latch is back to unflipped, so the sprite is too.
                sprinkler.localEulerAngles = Vector3.zero;
                sprinkler.Find("lineObj").gameObject.SetActive(false);
                sprinkler.Find("ps").GetComponent<ParticleSystem>().Stop();
                // Unlocks the steamer and locks from the tweezers on, only if the sprinkler's
                // check mark is active.
                UnlockStep(transform.Find("PzObj/pz1Tool"), "SprinklerTool/RightSpr", m_usetoolList[2].GetComponent<SpriteRenderer>(),Lv1Step.SteamMachine,Lv1Step.Tweezers);
            }, () => {
                Transform sprinkler = m_sprinklerTrans;
                // The flip switches only when the world x crosses 0 in the other direction. For
                // example, x going from -1 to 0.3 flips the sprite to 180 degrees and clears
                // m_isLeft, and x back at -0.2 restores it. At x exactly 0 nothing changes.
                if (m_isLeft)
                {
                    if (sprinkler.position.x > 0)
                    {
                        sprinkler.localEulerAngles = new Vector3(0, 180, 0);
                        m_isLeft = false;
                    }
                }
                else
                {
                    if (sprinkler.position.x < 0)
                    {
                        sprinkler.localEulerAngles = Vector3.zero;
                        m_isLeft = true;
                    }
                }
            });
    }

    void TweezersToolListener()
    {
        LocalByDifOne(m_usetoolList, m_usetoolList[3],
            () => {//进行中
                // Any running can slide is killed before the slide-in starts. The drop collider
                // turns on only when the can reaches (2,-1,0), one second later.
                _garbageuTrans.DOKill();
                _garbageuTrans.DOLocalMove(new Vector3(2, -1, 0), 1f).OnComplete(delegate {
                    _garbageuTrans.Find("ggBc2d").gameObject.SetActive(true);
                });
                // While dragging, both halves and any held hair move above the resting 33/35/34
                // orders, and the hair stays between the halves: lower 36, hair 37, upper 38.
                m_tweezersDownTrans.GetComponent<SpriteRenderer>().sortingOrder = 36;
                m_tweezersUpTrans.GetComponent<SpriteRenderer>().sortingOrder = 38;
                if (m_tweezersUpTrans.Find("browGarbage1") != null)
                    m_tweezersUpTrans.Find("browGarbage1").GetComponent<SpriteRenderer>().sortingOrder = 37;
                if (m_tweezersUpTrans.Find("browGarbage2") != null)
                    m_tweezersUpTrans.Find("browGarbage2").GetComponent<SpriteRenderer>().sortingOrder = 37;

            },
            () =>
            {
                _garbageuTrans.Find("ggBc2d").gameObject.SetActive(false);
                // A slide-in still running is killed, so its completion does not turn the drop
                // collider back on.
                _garbageuTrans.DOKill();
                _garbageuTrans.DOLocalMove(new Vector3(8, -1, 0), 1f);
                m_tweezersDownTrans.GetComponent<SpriteRenderer>().sortingOrder = 33;
                m_tweezersUpTrans.GetComponent<SpriteRenderer>().sortingOrder = 35;
                if (m_tweezersUpTrans.Find("browGarbage1") != null)
                    m_tweezersUpTrans.Find("browGarbage1").GetComponent<SpriteRenderer>().sortingOrder = 34;
                if (m_tweezersUpTrans.Find("browGarbage2") != null)
                    m_tweezersUpTrans.Find("browGarbage2").GetComponent<SpriteRenderer>().sortingOrder = 34;
                // Unlocks the needle and locks the cream, only if the tweezers' check mark is
                // active.
                UnlockStep(transform.Find("PzObj/pz2Tool"), "TweezersTool/RightSpr", m_usetoolList[4].GetComponent<SpriteRenderer>(), Lv1Step.Apn, Lv1Step.Cream);
            }, () => {
                // The pickup checks run before the drop check. A pickup and a drop can therefore
                // be handled in the same change callback, since DealGarbage needs a selected hair.
                DealBrow(ref _bgb1Trigger);
                DealBrow(ref _bgb2Trigger);
                DealGarbage();
            });
    }

    public void OnAddBubblesChange(GameObject ob)
    {
        // Called with the object that holds the bubble tool; without that component the call does
        // nothing.
        SpriteAddBubbleTool bubbleTool = ob.GetComponent<SpriteAddBubbleTool>();
        if (null == bubbleTool)
            return;

        clipValue = bubbleTool.progress;
        ui.SetProgress(clipValue, "LVAll/shampoo_use");
        if (clipValue >= 1)
        {
            Transform targetTrans = m_usetoolList[0];
            // The completion block runs only while the wash still has a BoxCollider2D, and it
            // calls RemoveSdAndBc2d first.
            if (null != targetTrans.GetComponent<BoxCollider2D>())
            {
                RemoveSdAndBc2d(targetTrans);
                SpriteRenderer _sr2 = targetTrans.GetComponent<SpriteRenderer>();
                if (_sr2 != null)
                {
                    // Restores the unused wash sprite before the tool returns to its tray slot.
                    _sr2.sprite=ResManager.Instance.GetAsset("CTW0022/Lv1/clean_1.png").sprite;
                }
                    
                targetTrans.localScale = Vector3.one;
                targetTrans.DOLocalMove(Vector3.zero, 1f).OnComplete(delegate
                {
                    if (_sr2 != null)
                        _sr2.sortingOrder = 33;
                    m_mildyWashRightTrans.gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou");

                    //替换为去油工具
                    SpriteRemoveBubbleTool bubbleRemover = m_usetoolList[1].GetComponent<SpriteRemoveBubbleTool>();
                    // The sprinkler's remover gets the same bubble tool the wash filled, and its
                    // progress now feeds OnRemoveBullesChange.
                    bubbleRemover.bubbleTool = bubbleTool;
                    bubbleRemover.onProgress += OnRemoveBullesChange;
                    // The sprinkler is unlocked and the bar reset to 0 only after GOStar calls
                    // back.
                    ui.GOStar(delegate
                    {
                        UnlockStep(transform.Find("PzObj/pz1Tool"), "MildyWashTool/RightSpr", m_usetoolList[1].GetComponent<SpriteRenderer>(), Lv1Step.Sprinkler, Lv1Step.SteamMachine);
                        clipValue = 0;
                        ui.SetProgress(clipValue, string.Empty);
                    });
                });
            }
        }
    }
    public void OnRemoveBullesChange(float value)
    {
        // The raw value reaches the bar first. Above 1 it is clamped, then reset to 0, so the
        // completion block sees 0 and the bar is later sent 0.
        clipValue = value;
        ui.SetProgress(clipValue, string.Empty);

        if (clipValue >= 1)
            clipValue = 1f;

        if (clipValue >= 1)
        {
            clipValue = 0f;
            Transform targetTrans = m_sprinklerTrans;
            // Completion is gated on the sprinkler still having a BoxCollider2D, and it calls
            // RemoveSdAndBc2d first.
            if (null != targetTrans.GetComponent<BoxCollider2D>())
            {
                RemoveSdAndBc2d(targetTrans);
                // Destroying the remover component stops further progress callbacks from it.
                GameObject.DestroyObject(targetTrans.GetComponent<SpriteRemoveBubbleTool>());
                
                if (!string.IsNullOrEmpty(m_waterSoundId))
                {
                    AudioManager.Instance.StopMusicByGUID(m_waterSoundId);
                    m_waterSoundId = string.Empty;
                }

                targetTrans.localEulerAngles = Vector3.zero;
                targetTrans.DOKill();
                targetTrans.Find("ps").GetComponent<ParticleSystem>().Stop();
                SpriteRenderer _sr = targetTrans.GetComponent<SpriteRenderer>();
                if (_sr != null)
                    _sr.sortingOrder = 33;

                // The water line is hidden and the check mark shown in the AfterTime(0.5f, …)
                // callback, after the particles have been stopped.
                AfterTime(0.5f, delegate
                {
                    targetTrans.Find("lineObj").gameObject.SetActive(false);
                    m_sprinklerRightTrans.gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou");
                    ui.GOStar(delegate
                    {
                        AudioManager.Instance.PlaySoundEffect("Tools/fly");
                        UnlockStep(transform.Find("PzObj/pz1Tool"), "SprinklerTool/RightSpr", m_usetoolList[2].GetComponent<SpriteRenderer>(), Lv1Step.SteamMachine, Lv1Step.Tweezers);
                        ui.SetProgress(clipValue, string.Empty);
                    });
                });
            }
        }
    }

    private void OnSteamMachineChange()
    {
        Transform targetTrans = m_usetoolList[2];
        // Runs once per hit: the steamer's flag is cleared right away, so later change callbacks
        // skip this block.
        if (m_triggerList[2] && null != targetTrans)
        {
            m_triggerList[2] = false;
            RemoveSdAndBc2d(targetTrans);
            
            // The steamer is moved under SaveObj, so lowering the tray does not carry it away;
            // oldParent is kept to put it back.
            Transform saveTrans = transform.Find("SaveObj");
            Transform oldParent = targetTrans.parent;
            targetTrans.parent = saveTrans;
            targetTrans.DOKill();
            // The tray drops to local y -10 while the steamer moves onto the face over the same
            // second.
            m_pzTrans.DOLocalMoveY(-10, 1.0f);
            targetTrans.DOLocalMove(new Vector3(-0.09f, -2.06f, 0f), 1.0f).OnComplete(delegate
            {
                _steamMachinePs.gameObject.SetActive(true);
                _steamMachinePs.Play();
                if (string.IsNullOrEmpty(m_steamSoundId))
                    m_steamSoundId = AudioManager.Instance.PlayMusic("LVAll/faceSteam");
                // When the SteamMachine coroutine reaches 1, the smoke and loop sound stop. The
                // tray then rises, the steamer returns to its old parent and home slot, and the
                // water fades out.
                StartCoroutine(SteamMachine(0f, delegate
                {
                    _steamMachinePs.Stop();
                    if (!string.IsNullOrEmpty(m_steamSoundId))
                    {
                        AudioManager.Instance.StopMusicByGUID(m_steamSoundId);
                        m_steamSoundId = string.Empty;
                    }
                    m_pzTrans.DOLocalMoveY(0, 1.0f).OnComplete(delegate
                    {
                        targetTrans.parent = oldParent;
                        targetTrans.DOLocalMove(Vector3.zero, 1.0f).OnComplete(delegate
                        {
                            // The water fade runs on its own and is not awaited; the check mark
                            // and GOStar follow at once.
                            StartCoroutine(SteamMachineWater(0f, null));
                            SpriteRenderer _sr = targetTrans.GetComponent<SpriteRenderer>();
                            if (_sr != null)
                                _sr.sortingOrder = 33;
                            m_steamMachineRightTrans.gameObject.SetActive(true);
                            AudioManager.Instance.PlaySoundEffect("Tools/gou");

                            ui.GOStar(delegate
                            {
                                clipValue = 0;
                                AudioManager.Instance.PlaySoundEffect("Tools/fly");
                                // After the star, the tray flies to (8,0,0), and only then is
                                // UnlockStep run for the tweezers.
                                ToolFly(m_pzTrans, new Vector3(8, 0, 0), delegate
                                {
                                    UnlockStep(transform.Find("PzObj/pz1Tool"), "SteamMachineTool/RightSpr", m_usetoolList[3].GetComponent<SpriteRenderer>(), Lv1Step.Tweezers, Lv1Step.Apn);
                                    ui.SetProgress(clipValue, string.Empty);
                                });
                            });
                        });
                    });
                }));
            });
        }
    }

    /// <summary>
    /// Every 0.02 s, value grows by 0.002 and one new coroutine is started for the next step.
    /// Reaching 1 therefore takes about 500 steps, roughly 10 s, and cb runs one wait after that.
    /// </summary>
    private IEnumerator SteamMachine(float value, Action cb)
    {
        yield return new WaitForSeconds(0.02f);
        if (value >= 1f)
        {
            if (cb != null)
                cb();
            yield break;
        }
        value += 0.002f;
        if (value >= 1f)
            value = 1f;
        clipValue = value;
        // The water overlay's alpha equals the progress while the three face-dirt sprites take 1
        // minus it. For example, at 0.25 the water shows at 25% and the dirt at 75%.
        m_waterTrans.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, clipValue);
        m_faceGarbageTrans.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - clipValue);
        m_faceGarbage2Trans.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - clipValue);
        m_faceGarbage3Trans.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - clipValue);
        ui.SetProgress(clipValue, string.Empty);
        // Recursion by restarting the coroutine: each instance ends right after starting the next.
        StartCoroutine(SteamMachine(value, cb));
    }

    private IEnumerator SteamMachineWater(float value, Action cb = null)
    {
        yield return new WaitForSeconds(0.02f);
        if (value >= 1f)
        {
            if (cb != null)
                cb();
            yield break;
        }
        // The same pattern with steps of 0.005, so the water fades from full to clear in about 200
        // steps, roughly 4 s. It also overwrites clipValue.
        value += 0.005f;
        if (value >= 1f)
            value = 1f;
        clipValue = value;
        m_waterTrans.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - clipValue);
        StartCoroutine(SteamMachineWater(value, cb));
    }

    private void DealCream()
    {
        // Requires a selected pimple and at least one raised pimple flag; otherwise the cream does
        // nothing.
        Transform _targetTrans = _ddGbSelect;
        if (_targetTrans == null)
            return;
        if (!_dd1Trigger && !_dd2Trigger && !_dd3Trigger && !_dd4Trigger)
            return;
        // The blob's drag and collider are turned off while it is hidden and reset to its slot.
        // Both are turned back on at the end of this method.
        m_creamUpTrans.GetComponent<SpriteDrag>().enabled = false;
        m_creamUpTrans.GetComponent<BoxCollider2D>().enabled = false;
        m_creamUpTrans.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        m_creamUpTrans.localPosition = Vector3.zero;
        m_creamUpTrans.localScale = Vector3.one;
        SpriteRenderer sr = _targetTrans.GetComponent<SpriteRenderer>();
        // The pimple shows the cream sprite at full opacity. Its disabled collider marks it as
        // creamed for DealDdCream and keeps it from being selected again.
        sr.sprite = _creamSpr;
        sr.color = new Color(1f, 1f, 1f, 1f);
        _targetTrans.GetComponent<BoxCollider2D>().enabled = false;
        m_creamUpTrans.GetComponent<SpriteDrag>().enabled = true;
        m_creamUpTrans.GetComponent<BoxCollider2D>().enabled = true;

        // The selection is cleared after the all-done check, so the next pimple needs a fresh hit.
        DealDdCream();
        _ddGbSelect = null;
    }
    private void DealDdCream()
    {
        BoxCollider2D b1 = m_douGarbageTrans.GetComponent<BoxCollider2D>();
        BoxCollider2D b2 = m_douGarbage2Trans.GetComponent<BoxCollider2D>();
        BoxCollider2D b3 = m_douGarbage3Trans.GetComponent<BoxCollider2D>();
        BoxCollider2D b4 = m_douGarbage4Trans.GetComponent<BoxCollider2D>();
        // Acts only when all four pimple colliders are disabled, meaning every pimple has cream.
        if (!b1.enabled && !b2.enabled && !b3.enabled && !b4.enabled)
        {
            RemoveSdAndBc2d(m_creamUpTrans);
            m_creamUpTrans.DOKill();
            m_creamUpTrans.DOLocalMove(Vector3.zero, 1f).OnComplete(delegate {
                SpriteRenderer _cs = m_creamUpTrans.GetComponent<SpriteRenderer>();
                if (_cs != null)
                    _cs.sortingOrder = 33;
                m_creamDownTrans.GetComponent<SpriteRenderer>().sortingOrder = 32;
                // Each pimple and its "d" child fade to 0 over one second. The check mark appears
                // in the AfterTime(1F, …) callback.
                m_douGarbageTrans.GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                m_douGarbage2Trans.GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                m_douGarbage3Trans.GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                m_douGarbage4Trans.GetComponent<SpriteRenderer>().DOFade(0f, 1f);

                m_douGarbageTrans.Find("d").GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                m_douGarbage2Trans.Find("d").GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                m_douGarbage3Trans.Find("d").GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                m_douGarbage4Trans.Find("d").GetComponent<SpriteRenderer>().DOFade(0f, 1f);

                AfterTime(1F, delegate
                {
                    m_creamRightTrans.gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou");
                    ui.GOStar(delegate
                    {
                        AudioManager.Instance.PlaySoundEffect("Tools/fly");
                        // The level ends here: after the star, the tray flies to (16,0,0) and the
                        // finish button is shown.
                        ToolFly(m_pzTrans, new Vector3(16, 0, 0), delegate
                        {
                            ui.ShowFinishBtn();
                        });
                    });
                });
            });
        }
    }

    private void DealDd(ref bool Trigger)
    {
        // Each of the four calls gets its own flag, but they share one selection. The first call
        // that handles the selection clears it, so the remaining calls in the same callback skip.
        if (Trigger && null != _ddGbSelect)
        {
            if (null != _ddGbSelect.GetComponent<BoxCollider2D>())
            {
                _ddGbSelect.GetComponent<BoxCollider2D>().enabled = false;
            }
            Trigger = false;
            // Random.Range with int bounds excludes 3, so this plays "LVAll/z1" or "LVAll/z2".
            AudioManager.Instance.PlaySoundEffect("LVAll/z" + UnityEngine.Random.Range(1, 3));
            _ddGbSelect.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/acne_2.png").sprite;
            _ddGbSelect.Find("d").GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv1/acne_3.png").sprite;

            _ddGbSelect = null;
            BoxCollider2D b1 = m_douGarbageTrans.GetComponent<BoxCollider2D>();
            BoxCollider2D b2 = m_douGarbage2Trans.GetComponent<BoxCollider2D>();
            BoxCollider2D b3 = m_douGarbage3Trans.GetComponent<BoxCollider2D>();
            BoxCollider2D b4 = m_douGarbage4Trans.GetComponent<BoxCollider2D>();
            // All four colliders disabled means every pimple has been treated by the needle.
            if (!b1.enabled && !b2.enabled && !b3.enabled && !b4.enabled)
            {
                RemoveSdAndBc2d(m_apnTrans);
                m_apnTrans.DOKill();
                m_apnTrans.DOLocalMove(Vector3.zero, 1f).OnComplete(delegate {
                    SpriteRenderer _ap = m_apnTrans.GetComponent<SpriteRenderer>();
                    if (_ap != null)
                        _ap.sortingOrder = 33;
                    m_apnRightTrans.gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect("Tools/gou");
                    ui.GOStar(delegate
                    {
                        clipValue = 0;
                        AudioManager.Instance.PlaySoundEffect("Tools/fly");
                        UnlockStep(transform.Find("PzObj/pz2Tool"), "ApnTool/RightSpr", m_usetoolList[5].GetComponent<SpriteRenderer>(), Lv1Step.Cream, Lv1Step.None);
                        ui.SetProgress(clipValue, string.Empty);
                        // The pimple colliders come back on only after GOStar and UnlockStep. The
                        // cream step then starts with four selectable pimples, and it tracks them
                        // with the same enabled flags.
                        b1.enabled = true;
                        b2.enabled = true;
                        b3.enabled = true;
                        b4.enabled = true;
                    });
                });
            }
        }
    }

    private void DealBrow(ref bool Trigger)
    {
        // Picks up the selected hair only when its flag is set; the collider is disabled so the
        // hair is not picked again.
        if (Trigger && null != _browGbSelect)
        {
            if (null != _browGbSelect.GetComponent<BoxCollider2D>())
            {
                _browGbSelect.GetComponent<BoxCollider2D>().enabled = false;
            }
            Trigger = false;
            // The hair is re-parented onto the upper tweezers at a fixed offset, with order 37 so
            // it draws between the two halves while dragging.
            _browGbSelect.parent = m_tweezersUpTrans;
            _browGbSelect.localPosition = new Vector3(-0.3f, -0.5f, 0);
            _browGbSelect.GetComponent<SpriteRenderer>().sortingOrder = 37;

            // The lower half is tilted 7.16 degrees and shifted slightly to show the tips closed
            // on the hair.
            m_tweezersDownTrans.localEulerAngles = new Vector3(0, 0, 7.16f);
            m_tweezersDownTrans.localPosition = new Vector3(-0.021f, -0.022f, 0);

            AudioManager.Instance.PlaySoundEffect("LVAll/pullout_nosehair");
        }
    }
    private void DealGarbage()
    {
        // Needs both a hit on the can's drop collider and a hair held in the tweezers.
        if (_garbageBgbTrigger && null != _browGbSelect)
        {
            _garbageBgbTrigger = false;

            // Drag and collider are off while the drop animation runs, so the tweezers cannot be
            // grabbed mid-sequence.
            m_tweezersUpTrans.GetComponent<SpriteDrag>().enabled = false;
            m_tweezersUpTrans.GetComponent<BoxCollider2D>().enabled = false;

            // The tweezers go under SaveObj, move to (2.55, 1, 1), and the lower half then
            // reopens.
            m_tweezersUpTrans.parent = transform.Find("SaveObj");
            m_tweezersUpTrans.DOKill();
            m_tweezersUpTrans.DOLocalMove(new Vector3(2.55f, 1f, 1f), 1f).OnComplete(delegate {
                m_tweezersDownTrans.localEulerAngles = Vector3.zero;
                m_tweezersDownTrans.localPosition = new Vector3(-0.065f, 0.007f, 0);

                // The hair leaves the tweezers for SaveObj, drops to order 6, and shrinks to half
                // size while moving to (2,-1,0) over one second.
                _browGbSelect.parent = transform.Find("SaveObj");
                _browGbSelect.GetComponent<SpriteRenderer>().sortingOrder = 6;
                _browGbSelect.DOScale(Vector3.one * 0.5f, 1f);
                AudioManager.Instance.PlaySoundEffect("Tools/garbage");
                _browGbSelect.DOLocalMove(new Vector3(2f, -1, 0), 1f).OnComplete(delegate {
                    _browGbSelect.gameObject.SetActive(false);
                    _browGbSelect = null;
                    _garbageuTrans.Find("ggBc2d").gameObject.SetActive(false);
                    _garbageuTrans.DOLocalMove(new Vector3(8, -1, 0), 1f);
                    // Once both hairs are inactive, the tweezers lose their tool components before
                    // they fly home.
                    if (!m_browGarbageTrans.gameObject.activeSelf && !m_browGarbage2Trans.gameObject.activeSelf)
                    {
                        RemoveSdAndBc2d(m_tweezersUpTrans);
                    }
                    // The tweezers return under the tray's TweezersTool group, to zero rotation,
                    // half scale and the local origin over 0.5 s.
                    m_tweezersUpTrans.parent = m_pzTrans.Find("pz2Tool/TweezersTool");
                    m_tweezersUpTrans.DOKill();
                    m_tweezersUpTrans.DOLocalRotate(Vector3.zero, 0.5f);
                    m_tweezersUpTrans.DOScale(Vector3.one * 0.5f, 0.5f);
                    m_tweezersUpTrans.DOLocalMove(Vector3.zero, 0.5f).OnComplete(delegate {
                        m_tweezersDownTrans.GetComponent<SpriteRenderer>().sortingOrder = 33;
                        m_tweezersUpTrans.GetComponent<SpriteRenderer>().sortingOrder = 35;
                        if (m_tweezersUpTrans.Find("browGarbage1") != null)
                            m_tweezersUpTrans.Find("browGarbage1").GetComponent<SpriteRenderer>().sortingOrder = 34;
                        if (m_tweezersUpTrans.Find("browGarbage2") != null)
                            m_tweezersUpTrans.Find("browGarbage2").GetComponent<SpriteRenderer>().sortingOrder = 34;

                        // With both hairs gone, the step completes and the needle is unlocked.
                        // Otherwise the else branch gives the tweezers back their drag and
                        // collider for the other hair.
                        if (!m_browGarbageTrans.gameObject.activeSelf && !m_browGarbage2Trans.gameObject.activeSelf)
                        {
                            m_tweezersRightTrans.gameObject.SetActive(true);
                            AudioManager.Instance.PlaySoundEffect("Tools/gou");
                            ui.GOStar(delegate
                            {
                                clipValue = 0f;
                                AudioManager.Instance.PlaySoundEffect("Tools/fly");
                                UnlockStep(transform.Find("PzObj/pz2Tool"), "TweezersTool/RightSpr", m_usetoolList[4].GetComponent<SpriteRenderer>(), Lv1Step.Apn, Lv1Step.Cream);
                                ui.SetProgress(clipValue, string.Empty);
                            });
                        }
                        else
                        {

                            m_tweezersUpTrans.GetComponent<SpriteDrag>().enabled = true;
                            m_tweezersUpTrans.GetComponent<BoxCollider2D>().enabled = true;
                        }
                    });
                });
            });
        }
    }

    #region other
    /// <summary>
    /// Ids returned by PlayMusic for the looped water and steam sounds. An empty or null id means
    /// no loop is playing.
    /// </summary>
    string m_waterSoundId;
    string m_steamSoundId;
    /// <summary>
    /// Sprinkler flip latch: true while the sprite is unflipped. The sprinkler callbacks set it
    /// back to true whenever the sprite's rotation is reset.
    /// </summary>
    bool m_isLeft;
    #endregion
}
