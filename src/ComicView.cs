/*
 * Plays a scripted car-ride cutscene and then moves on to the "Lv7" scene. PreLoad first calls
 * BindController to find the sprite renderers by child path, then fills them and the dialogue
 * images with sprites from StreamingAssets. StartUp runs the scene on one timeline of AfterTime
 * callbacks. These callbacks share the text's parent transform, the left and right bubble images
 * and the car music id. At 20 s it, or OnClickSkip on request, stops all audio and spawns a
 * Loading prefab aimed at "Lv7".
 */
using calnelix.modules;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class ComicView : CommonUIManager
{
    #region 定义
    public GameObject skipBtnObj;
    public Transform finger;

    private bool m_canSkip = false;
    private SpriteRenderer outBgSr;
    private SpriteRenderer inBgSr;
    private SpriteRenderer anSr;
    private SpriteRenderer an2Sr;
    private SpriteRenderer fxpSr;
    private SpriteRenderer tSr;
    private SpriteRenderer tree1Sr;
    private SpriteRenderer tree2Sr;
    private SpriteRenderer ybpSr;
    private SpriteRenderer zwSr;

    private Transform m_ashlyTrans;
    private Transform m_carolTrans;
    private Transform m_nickiTrans;

    /// <summary>
    /// The dialogue lines carry explicit "\n" breaks because they are shown in a TextMesh, which
    /// does not wrap text itself.
    /// </summary>
    private string m_txt1 = "I’m so happy we are \ninvited to perform for\nthe shopping mall \nopening ceremony!";
    private string m_txt2 = "We only showed our \nroller skating dance\nto schoolmates before!\nI’m so excited!!!";
    private string m_txt3 = "Well well, girls, we \nneed to calm down,\nand Ashley, be careful \ndriving!";
    private string m_txt4 = "Yeah! We arrived,\ntake all your \nbelongings and\nlet’s go!";

    public SpriteRenderer upImg;
    public SpriteRenderer downImg;
    public SpriteRenderer leftImg;
    public SpriteRenderer rightImg;
    public MeshRenderer txtMr;

    /// <summary>
    /// Holds the id returned by PlayMusic for the looping car sound. An empty value means no car
    /// loop is playing: StartUp only starts one when it is empty, and the 15 s callback clears it
    /// after stopping the loop.
    /// </summary>
    private string m_carMusicId;

    private static TweenCallback mc;

    private static TweenCallback md;
    #endregion

    #region 系统函数
    /// <summary>
    /// Marks the story as unlocked both in GameManager and in the "story" PlayerPrefs key, and
    /// resets "SJ" to 0. Text sorting order 3 is set here so it is in place before StartUp shows
    /// any bubble.
    /// </summary>
    public override void PreLoad()
    {
        // Must run before the sprite assignments below, since they dereference the renderer fields
        // that it fills.
        BindController();
        GameManager.Instance.unlockStory = true;
        PlayerPrefs.SetInt("story", 1);
        outBgSr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/bg.png", ResManager.AssetPath.StreamingAssets).sprite;
        inBgSr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/carin.png", ResManager.AssetPath.StreamingAssets).sprite;
        anSr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/an1.png", ResManager.AssetPath.StreamingAssets).sprite;
        an2Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/an2.png", ResManager.AssetPath.StreamingAssets).sprite;
        fxpSr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/fxp.png", ResManager.AssetPath.StreamingAssets).sprite;
        tSr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/t.png", ResManager.AssetPath.StreamingAssets).sprite;
        tree1Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/tree1.png", ResManager.AssetPath.StreamingAssets).sprite;
        tree2Sr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/tree2.png", ResManager.AssetPath.StreamingAssets).sprite;
        ybpSr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/ybp.png", ResManager.AssetPath.StreamingAssets).sprite;
        zwSr.sprite = ResManager.Instance.GetAsset("CTW0022/Story/zw.png", ResManager.AssetPath.StreamingAssets).sprite;

        upImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets).sprite;
        downImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets).sprite;
        leftImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets).sprite;
        rightImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets).sprite;

        skipBtnObj.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/skip.png", ResManager.AssetPath.StreamingAssets).sprite;
        txtMr.sortingOrder = 3;
        PlayerPrefs.SetInt("SJ", 0);
    }

    private void OnDestroy()
    {
        // Releases the assets loaded through ResManager when this view is destroyed, including the
        // sprites assigned in PreLoad.
        ResManager.Instance.DisposeAll(false);
    }
    #endregion

    #region 控制器
    /// <summary>
    /// Paths are fixed to the prefab hierarchy. If a child is renamed or moved, Find returns null
    /// and the GetComponent call throws.
    /// </summary>
    public override void BindController()
    {
        outBgSr = transform.Find("BgObj/OutObj/outBgSr").GetComponent<SpriteRenderer>();
        inBgSr = transform.Find("BgObj/InObj/inBgSr").GetComponent<SpriteRenderer>();
        anSr = transform.Find("BgObj/InObj/anSr").GetComponent<SpriteRenderer>();
        an2Sr = transform.Find("BgObj/InObj/an2Sr").GetComponent<SpriteRenderer>();
        fxpSr = transform.Find("BgObj/InObj/fxpSr").GetComponent<SpriteRenderer>();
        tSr = transform.Find("BgObj/InObj/tSr").GetComponent<SpriteRenderer>();
        tree1Sr = transform.Find("BgObj/OutObj/tree1Sr").GetComponent<SpriteRenderer>();
        tree2Sr = transform.Find("BgObj/OutObj/tree2Sr").GetComponent<SpriteRenderer>();
        ybpSr = transform.Find("BgObj/InObj/ybpSr").GetComponent<SpriteRenderer>();
        zwSr = transform.Find("BgObj/InObj/zwSr").GetComponent<SpriteRenderer>();
    }

    public void StartUp()
    {
        var targetTrans = transform.Find("BgObj/InObj");
        // Each DOKill before a new tween keeps repeated calls from stacking tweens on the same
        // transform.
        targetTrans.DOKill();
        // A loop count of -1 with Yoyo sways the car interior 0.03 units back and forth every 0.5
        // s, indefinitely, until the 15 s callback kills it.
        targetTrans.DOLocalMove(new Vector3(0.03f, 0f, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo);

        var caracterTrans = transform.Find("BgObj/InObj/caracterObj");
        caracterTrans.Find("ani1").GetComponent<Animator>().Play("022_starting");
        caracterTrans.Find("ani2").GetComponent<Animator>().Play("022_starting");
        caracterTrans.Find("o3Obj/ani3").GetComponent<Animator>().Play("022_starting");
        caracterTrans.DOKill();
        // Guards against starting a second car loop if StartUp runs again while one is playing.
        if (string.IsNullOrEmpty(m_carMusicId))
            m_carMusicId = AudioManager.Instance.PlayMusic("LVAll/car", 1f, true, false, true);
        caracterTrans.DOLocalMove(new Vector3(0f, 0.03f, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo);
        // At 15 s both sway tweens are killed. The stop sound plays only while a car music id is
        // set, so a second firing does nothing audible.
        AfterTime(15f, () =>
        {
            targetTrans.DOKill();
            caracterTrans.DOKill();
            if (!string.IsNullOrEmpty(m_carMusicId))
            {
                AudioManager.Instance.StopMusicByGUID(m_carMusicId);
                m_carMusicId = string.Empty;
                AudioManager.Instance.PlaySoundEffect("LVAll/shark", 1f, 0, true);
            }
        });

        skipBtnObj.transform.DOKill();
        // The skip button scales to 0.6 over 0.5 s, after a 3.5 s delay. Its pop sound plays when
        // that tween completes.
        skipBtnObj.transform.DOScale(Vector3.one * 0.6f, 0.5f).SetEase(Ease.OutBack).SetDelay(3.5f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop");
        });
        skipBtnObj.GetComponent<Button>().enabled = true;

        txtMr.GetComponent<TextMesh>().text = m_txt1;
        rightImg.gameObject.SetActive(true);

        // Scaling the text's parent to one or to zero shows or hides the whole bubble. Each line's
        // voice clip plays only once its grow tween completes.
        var rootTrans = txtMr.transform.parent;
        rootTrans.DOKill();
        rootTrans.DOScale(Vector3.one, 1f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/op/" + "1 - (A)I’m so happy we are invited to perform for the shopping mall opening ceremony!");
        });
        AfterTime(4.5f, () =>
        {
            rootTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                rightImg.gameObject.SetActive(false);
            });
        });

        AfterTime(5.1f, () =>
        {
            txtMr.GetComponent<TextMesh>().text = m_txt2;
            leftImg.gameObject.SetActive(true);
            leftImg.transform.localPosition = new Vector3(6f, -137f, 0f);
            leftImg.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
            rootTrans.DOKill();
            rootTrans.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/op/" + "2 - (C)We only showed our roller skating dance to schoolmates before! I’m so excited");
            });
        });
        // This 0.5 s shrink ends at 10.5 s, just before the DOKill at 10.6 s. If the gap were
        // under 0.5 s, DOKill would cancel the tween, and the OnComplete that hides and resets
        // leftImg would never run.
        AfterTime(10f, () =>
        {
            rootTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                leftImg.gameObject.SetActive(false);
                leftImg.transform.localPosition = new Vector3(89f, -225f, 0f);
                leftImg.transform.localEulerAngles = Vector3.zero;
            });
        });

        AfterTime(10.6f, () =>
        {
            txtMr.GetComponent<TextMesh>().text = m_txt3;
            leftImg.gameObject.SetActive(true);
            rootTrans.DOKill();
            rootTrans.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/op/" + "3 - (N)Well well, girls, we need to calm down, and Ashley, be careful driving");
            });
        });
        AfterTime(14f, () =>
        {
            rootTrans.DOKill();
            rootTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                leftImg.gameObject.SetActive(false);
            });
        });

        AfterTime(16f, () =>
        {
            txtMr.GetComponent<TextMesh>().text = m_txt4;
            rightImg.gameObject.SetActive(true);
            rootTrans.DOKill();
            rootTrans.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/op/" + "4 - (A)Yeah! We arrived, take all your belongings and let’s go!");
            });
        });

        AfterTime(19.5f, () =>
        {
            rootTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                rightImg.gameObject.SetActive(false);
            });
        });

        // Ends the cutscene. It stops all audio and this component's coroutines, then instantiates
        // the "Loading" prefab from Resources with "Lv7" as its next scene.
        AfterTime(20f, () =>
        {
            AudioManager.Instance.StopAll(false);
            StopAllCoroutines();
            Loading loading = Instantiate(Resources.Load<Loading>("Loading"));
            loading.nextScene = "Lv7";
        });
    }

    /// <summary>
    /// Plays the click sound, then after 0.5 s runs the same exit as the 20 s step of StartUp.
    /// </summary>
    public void OnClickSkip()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        AfterTime(0.5f, () =>
        {
            AudioManager.Instance.StopAll(false);
            StopAllCoroutines();
            Loading loading = Instantiate(Resources.Load<Loading>("Loading"));
            loading.nextScene = "Lv7";
        });
    }
    #endregion
}
