/*
 * Runs the level-two makeup scene. PreLoad first binds painter components and transforms by
 * hierarchy path, then loads the source face textures and background sprites. It then initializes
 * each makeup painter with its source texture and stores the painter's canvas texture in MainRole,
 * so painting done here is kept on the shared role. The reset handlers restore a painter by
 * copying its source back over its render texture. StartUp runs the guide, whose callback moves
 * the character into place and opens the first selection.
 */
using DG.Tweening;
using UnityEngine;

public class Lv2View : CommonViewManager
{
    private RenderTexturePainter _browRtp, _eyeLineRtp, _eyeShadowRtp, _eyeLashRtp, _blusherRtp, _lipstickURtp, _lipstickDRtp;
    private Transform _bgSprTrans, _chairTrans;
    private Texture _browTex, _eyeLineTex, _eyeShadowTex, _eyeLashTex, _blusherTex, _lipstickUTex, _lipstickDTex;
    private Transform  _girlTrans;

    public override void StartUp()
    {
        // The guide callback stops tweens targeting the character transform itself, but the move
        // is applied to its parent over one second, so tweens running on the parent are not killed
        // here.
        Lv2Controller.Instance.ui.Lv2Guid1(()=> {
            AudioManager.Instance.PlaySoundEffect("Tools/fly", 1, 0, true);
            Lv2Controller.Instance.ui.OverPlayCoatch();
            _girlTrans.DOKill();
            _girlTrans.parent.DOLocalMove(new Vector3(0.22f, -21.3f, 0f), 1f);
            Lv2Controller.Instance.ui.ShowFirSelect();
        });
    }

    public override void PreLoad()
    {
        // Binding must come first because every following line dereferences the painters and
        // transforms it assigns.
        BindController();
        _browTex = ResManager.Instance.GetAsset("CTW0022/Lv2/old/brow.png",ResManager.AssetPath.StreamingAssets).texture;
        _blusherTex = ResManager.Instance.GetAsset("CTW0022/Lv2/old/xxxx.png", ResManager.AssetPath.StreamingAssets).texture;
        _eyeLashTex = ResManager.Instance.GetAsset("CTW0022/Lv2/old/eyelash.png", ResManager.AssetPath.StreamingAssets).texture;
        _eyeLineTex = ResManager.Instance.GetAsset("CTW0022/Lv2/old/eyeline.png", ResManager.AssetPath.StreamingAssets).texture;
        _eyeShadowTex = ResManager.Instance.GetAsset("CTW0022/Lv2/old/eye_shadow.png", ResManager.AssetPath.StreamingAssets).texture;
        _lipstickDTex = ResManager.Instance.GetAsset("CTW0022/Lv2/old/mouth_d.png", ResManager.AssetPath.StreamingAssets).texture;
        _lipstickUTex = ResManager.Instance.GetAsset("CTW0022/Lv2/old/mouth_u.png", ResManager.AssetPath.StreamingAssets).texture;

        _bgSprTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv2/makeup/makeuproom.png", ResManager.AssetPath.StreamingAssets).sprite;
        _chairTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv2/makeup/makeuproom_chair.png", ResManager.AssetPath.StreamingAssets).sprite;
        //这儿需要预加载若干化妆部件
        PreSetByMakeUp();
        //衣服特殊素材
        PreLoadByCloth();
        //发型特殊素材
        PreLoadByHairUp();
        // Clicks are enabled only after all painters are initialized, and the counter is reset so
        // RandomPlaySound starts its cycle fresh.
        GameManager.Instance.canClick = true;
        m_soundCount = 0;
    }		

    void OnDestroy()
    {
        ResManager.Instance.DisposeAll(false);
    }

    public override void BindController()
    {
        _browRtp = transform.Find("CaracterObj/bigAni/slots/brow/brow/browRtp").GetComponent<RenderTexturePainter>();
        _blusherRtp = transform.Find("CaracterObj/bigAni/slots/blusher/blusher/blusherRtp").GetComponent<RenderTexturePainter>();
        _eyeLashRtp = transform.Find("CaracterObj/bigAni/slots/eyelash/eyelash/eyeLashRtp").GetComponent<RenderTexturePainter>();
        _eyeLineRtp = transform.Find("CaracterObj/bigAni/slots/eyeline/eyeline/eyeLineRtp").GetComponent<RenderTexturePainter>();
        _eyeShadowRtp = transform.Find("CaracterObj/bigAni/slots/eye_shadow/eye_shadow/eyeShadowRtp").GetComponent<RenderTexturePainter>();
        _lipstickDRtp = transform.Find("CaracterObj/bigAni/slots/mouth_d/mouth_d/lipstickDRtp").GetComponent<RenderTexturePainter>();
        _lipstickURtp = transform.Find("CaracterObj/bigAni/slots/mouth_u/mouth_u/lipstickURtp").GetComponent<RenderTexturePainter>();
        _girlTrans = transform.Find("CaracterObj/bigAni");
        _bgSprTrans = transform.Find("BgObj/BgSpr");
        _chairTrans = transform.Find("BgObj/BgSpr/chairSpr");
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so PlayFinishPs is only subscribed while this
        // object is enabled and a disabled view is not called on LV_FINISH.
        Messenger.AddListener("LV_FINISH", PlayFinishPs);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LV_FINISH", PlayFinishPs);
    }

    private void PreSetByMakeUp()
    {
        InitSaveData(ref MainRole.Instance.browTex, ref _browRtp, _browTex);
        InitSaveData(ref MainRole.Instance.eyeLineTex, ref _eyeLineRtp, _eyeLineTex);
        InitSaveData(ref MainRole.Instance.eyeShadowTex, ref _eyeShadowRtp, _eyeShadowTex);
        // The eye-shadow painter is initialized like the others but then hidden, so it stays
        // invisible until something reactivates its object.
        _eyeShadowRtp.gameObject.SetActive(false);
        InitSaveData(ref MainRole.Instance.eyeLashTex, ref _eyeLashRtp, _eyeLashTex);
        InitSaveData(ref MainRole.Instance.blusherTex, ref _blusherRtp, _blusherTex);
        InitSaveData(ref MainRole.Instance.lipstickDTex, ref _lipstickDRtp, _lipstickDTex);
        InitSaveData(ref MainRole.Instance.lipstickUTex, ref _lipstickURtp, _lipstickUTex);
    }

    /// <summary>
    /// Each painter shows its source texture on start. The saved MainRole field is overwritten only
    /// when the painter's canvas material and its main texture both exist; otherwise the field
    /// keeps whatever value it had before.
    /// </summary>
    private void InitSaveData(ref Texture saveTex, ref RenderTexturePainter rtp, Texture tex)
    {
        rtp.sourceTexture = tex;
        rtp.isShowSource = true;
        rtp.Init();
        if (rtp.canvasMat != null && rtp.canvasMat.mainTexture != null)
        {
            saveTex = rtp.canvasMat.mainTexture;
        }
    }

    public void OnBrowReset()
    {
        RePainterDataNew(ref _browRtp);
    }

    public void OnEyeLineReset()
    {
        RePainterDataNew(ref _eyeLineRtp);
    }

    public void OnEyeShadowReset()
    {
        RePainterDataNew(ref _eyeShadowRtp);
    }

    public void OnEyeLashReset()
    {
        RePainterDataNew(ref _eyeLashRtp);
    }

    public void OnBlusherReset()
    {
        RePainterDataNew(ref _blusherRtp);
    }

    /// <summary>
    /// Lipstick has separate upper and lower painters, so one reset clears both.
    /// </summary>
    public void OnLipstickReset()
    {
        RePainterDataNew(ref _lipstickURtp);
        RePainterDataNew(ref _lipstickDRtp);
    }

    /// <summary>
    /// Blit copies the untouched source texture onto the painter's render texture, discarding all
    /// strokes painted so far. The tool is hidden first.
    /// </summary>
    private void RePainterDataNew(ref RenderTexturePainter rtp)
    {
        Lv2Controller.Instance.ui.HideTool();
        Graphics.Blit(rtp.sourceTexture, rtp.renderTexture);
    }

    /// <summary>
    /// The counter starts at 0 after PreLoad. Calls one to three only count it up to 3, and the
    /// fourth call plays a sound, resets the counter, then counts it to 1. After that a sound plays
    /// on every third call. Random.Range with ints excludes the upper bound, so n is 1 to 5.
    /// </summary>
    public void RandomPlaySound()
    {
        if (m_soundCount >= 3)
        {
            int n = Random.Range(1, 6);
            AudioManager.Instance.PlaySoundEffect("Com/" + n, 1, 0, true);
            m_soundCount = 0;
        }
        m_soundCount++;
    }
}
