/*
 * Dresses a five-part shoe on a showcase background. PreLoad binds the child transforms, shows
 * each part's default sprite (index 13) and enables clicks. Each part has a click handler that
 * builds a sprite path from the clicked object's name and swaps that part's sprite through
 * LoadOrReplaceTex, and a reset handler that restores index 13. Each pick click also runs the UI's
 * StarJudge and RandomPlaySound, which share the m_soundCount counter.
 */
using UnityEngine;
using DG.Tweening;

public class Lv6View : CommonViewManager
{
    #region 需要的控件、变量

    private Transform _bgTrans;
    private Transform _shoesPart1Trans;
    private Transform _shoesPart2Trans;
    private Transform _shoesPart3Trans;
    private Transform _shoesPart4Trans;
    private Transform _shoesPart5Trans;

    /// <summary>
    /// Counts pick clicks since the last sound effect; only RandomPlaySound reads or changes it.
    /// </summary>
    private int m_soundCount;

    #endregion


    public override void PreLoad()
    {
        // Must run first: the part transforms stay null until BindController finds them.
        BindController();
        _bgTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/showcase.png", ResManager.AssetPath.StreamingAssets).sprite;

        _shoesPart1Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/chartlit/chartlit_13.png", ResManager.AssetPath.StreamingAssets).sprite;
        _shoesPart2Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/decoration/decoration_13.png", ResManager.AssetPath.StreamingAssets).sprite;
        _shoesPart3Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/shoelace/shoelace_13.png", ResManager.AssetPath.StreamingAssets).sprite;
        _shoesPart4Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/shoes/shoes_13.png", ResManager.AssetPath.StreamingAssets).sprite;
        _shoesPart5Trans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/wheels/wheels_13.png", ResManager.AssetPath.StreamingAssets).sprite;
        
        // Clicks stay disabled until every default sprite has been assigned.
        GameManager.Instance.canClick = true;
    }

    private void OnDestroy()
    {
        // Releases the assets loaded through ResManager once this view is destroyed.
        ResManager.Instance.DisposeAll(false);
    }

    public override void BindController()
    {
        // Paths are relative to this object, so the prefab hierarchy must keep these names.
        _bgTrans = transform.Find("BgObj/bgSpr");

        _shoesPart1Trans = transform.Find("ShoesObj/Part1Sr");
        _shoesPart2Trans = transform.Find("ShoesObj/Part2Sr");
        _shoesPart3Trans = transform.Find("ShoesObj/Part3Sr");
        _shoesPart4Trans = transform.Find("ShoesObj/Part4Sr");
        _shoesPart5Trans = transform.Find("ShoesObj/Part5Sr");
    }

    public override void StartUp()
    {
        // Once Lv6Guid1 invokes its callback, the UI's OverPlayCoatch and then ShowFirSelect run
        // in that order.
        Lv6Controller.Instance.ui.Lv6Guid1(() =>
        {
            Lv6Controller.Instance.ui.OverPlayCoatch();
            Lv6Controller.Instance.ui.ShowFirSelect();
        });
    }

    private void OnEnable()
    {
        // The subscription is paired with the removal in OnDisable, so PlayFinishPs runs only
        // while this view is enabled.
        Messenger.AddListener("LV_FINISH", PlayFinishPs);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("LV_FINISH", PlayFinishPs);
    }


    // ==============================================  功能性方法 【开始】  ==============================================

    public void OnChartlitClick(GameObject ob)
    {
        RandomPlaySound();
        Lv6Controller.Instance.ui.StarJudge();
        // Keeps the text after the first underscore, e.g. "item_7" gives "7" and loads
        // chartlit_7.png. With no underscore, IndexOf returns -1, so the whole name is used.
        string itemName = ob.name.Substring(ob.name.IndexOf("_") + 1);
        LoadOrReplaceTex("CTW0022/Lv6/chartlit/chartlit_" + itemName + ".png", _shoesPart1Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnResetChartlitClick()
    {
        // Index 13 matches the default sprite that PreLoad assigns to this part.
        LoadOrReplaceTex("CTW0022/Lv6/chartlit/chartlit_13.png", _shoesPart1Trans.GetComponent<SpriteRenderer>(), null);
    }


    public void OnDecorationClick(GameObject ob)
    {
        RandomPlaySound();
        Lv6Controller.Instance.ui.StarJudge();
        string itemName = ob.name.Substring(ob.name.IndexOf("_") + 1);
        LoadOrReplaceTex("CTW0022/Lv6/decoration/decoration_" + itemName + ".png", _shoesPart2Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnResetDecorationClick()
    {
        LoadOrReplaceTex("CTW0022/Lv6/decoration/decoration_13.png", _shoesPart2Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnShoelaceClick(GameObject ob)
    {
        RandomPlaySound();
        Lv6Controller.Instance.ui.StarJudge();
        string itemName = ob.name.Substring(ob.name.IndexOf("_") + 1);
        LoadOrReplaceTex("CTW0022/Lv6/shoelace/shoelace_" + itemName + ".png", _shoesPart3Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnResetShoelaceClick()
    {
        LoadOrReplaceTex("CTW0022/Lv6/shoelace/shoelace_13.png", _shoesPart3Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnShoesClick(GameObject ob)
    {
        RandomPlaySound();
        Lv6Controller.Instance.ui.StarJudge();
        string itemName = ob.name.Substring(ob.name.IndexOf("_") + 1);
        LoadOrReplaceTex("CTW0022/Lv6/shoes/shoes_" + itemName + ".png", _shoesPart4Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnResetShoesClick()
    {
        LoadOrReplaceTex("CTW0022/Lv6/shoes/shoes_13.png", _shoesPart4Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnWheelsClick(GameObject ob)
    {
        RandomPlaySound();
        Lv6Controller.Instance.ui.StarJudge();
        string itemName = ob.name.Substring(ob.name.IndexOf("_") + 1);
        LoadOrReplaceTex("CTW0022/Lv6/wheels/wheels_" + itemName + ".png", _shoesPart5Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void OnResetWheelsClick()
    {
        LoadOrReplaceTex("CTW0022/Lv6/wheels/wheels_13.png", _shoesPart5Trans.GetComponent<SpriteRenderer>(), null);
    }

    public void RandomPlaySound()
    {
        // From a start of 0, clicks one to three only raise the counter, and the fourth plays a
        // sound. The counter then becomes 1, so a sound follows on every third click after that.
        if (m_soundCount >= 3)
        {
            // The int overload of Random.Range excludes its upper bound, so only Com/1 through
            // Com/5 can be picked.
            int soundIndex = UnityEngine.Random.Range(1, 6);
            AudioManager.Instance.PlaySoundEffect("Com/" + soundIndex, 1.0f, 0.0f, true);
            m_soundCount = 0;
        }
        m_soundCount++;
    }
    // ==============================================  功能性方法 【结束】  ==============================================
}
