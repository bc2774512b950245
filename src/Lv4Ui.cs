/*
 * Drives the UI of a hair-styling level. PreLoad first calls BindController to find child nodes,
 * then loads sprites from streaming assets onto them and onto the icon grids. Choosing a category
 * records it in m_huType and opens that category's second-level panel. BackFirSelectByHairUp
 * slides the panel away, reports the finished category to Lv4Controller's view and resets the
 * category to None. FlyStar animates a star into the progress bar and adds 10 out of 100. The
 * first time the bar reaches 100, a saved star count is raised, up to 3. Once all three done
 * markers are active, the finish button can appear.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

/// <summary>
/// Marks which second-level panel is open. HeadStyle is 0, so the others are 1, 2 and 3, and None
/// is the value used once a panel closes.
/// </summary>
public enum HairUpType
{
    HeadStyle = 0,
    HighLights,
    HairDye,
    None,
}

public class Lv4Ui : CommonUIManager
{

    /// <summary>
    /// Ceiling for m_compeleteCur. Progress is clamped to it and divided by it to get the bar
    /// fraction.
    /// </summary>
    private const float ALLCOMPELETE = 100f;

    public GameObject hideObj1;
    public GameObject hideObj2;
    public GameObject hideObj3;

    private Transform m_coathTrans;

    public GameObject starCloneObj;
    public GameObject toObj;
    /// <summary>
    /// Anchored position under toObj where each flying star ends.
    /// </summary>
    private Vector2 m_toStarPos;
    /// <summary>
    /// Starting from 0 and adding 10 per landed star, ten stars fill the bar to 100.
    /// </summary>
    private float m_compeleteCur;
    private float m_compeleteAdd = 10f;
    /// <summary>
    /// Set once progress first reaches the ceiling, so GYMStar is raised at most once for each
    /// instance of this component.
    /// </summary>
    private bool m_star;

    public ProgressBar bar;
    public GameObject fromObj;

    public RectTransform hicons;
    public RectTransform hcicons;
    public RectTransform ticons;

    /// <summary>
    /// StarJudge raises this on every call and flies a star only when the count is even.
    /// </summary>
    public int m_curClickCount;

    public HairUpType m_huType;
    public List<Image> hairColorImgList;
    public List<Image> hairSmallColorImgList;

    /// <summary>
    /// AllCopmelete shows the finish button only when all three of these are active.
    /// </summary>
    public GameObject HairDyeDoneObj;
    public GameObject HighLightsDoneObj;
    public GameObject HeadStyleDoneObj;

    /// <summary>
    /// Guide character, created on first use by Lv4Guid1 and hidden again by OverPlayCoatch.
    /// </summary>
    public Transform _nickiTrans;
    Image _cameraImg;
    Image _mapImg;
    Image _doneImg;

    Image _starProBgImg;
    Image _starImg;
    Image _starProImg;

    Image _sp2Img;
    Image _sp1Img;
    Image _spDoneImg;
    Image _sp2UpImg;
    Image _sp2DownImg;

    Transform _dUpTrans;
    Transform _dDownTrans;
    Transform _dLeftTrans;
    Transform _dRightTrans;

    Image _centerStarImg;
    Transform m_pBgTrans;
    Transform m_pBarTrans;

    /// <summary>
    /// 结束按钮的点击事件
    /// </summary>
    public override void OnClickFinish()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f);
        buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack).
            OnComplete(() =>
            { 
				HideFirSelect();
				// Only ever raises the saved unlocked level to 5. A higher saved value is left
				// alone.
				if (PlayerPrefs.GetInt("OpenLv", 1) < 5)
				{
					PlayerPrefs.SetInt("OpenLv", 5);
				}
                RoleJfController.CreateAlert().Show();
                HideFinishBtn();
            }
          );

        // Disabled at once, before the 0.5 s tween ends, so a second click can't start another
        // slide and a second alert.
        buttonFinish.enabled = false;
    }

    /// <summary>
    /// BindController must run first, because every image and transform field below is null until
    /// it has been found.
    /// </summary>
    public void PreLoad()
    {
        BindController();
        _cameraImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/camera.png", ResManager.AssetPath.StreamingAssets).sprite;
        _mapImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/map.png", ResManager.AssetPath.StreamingAssets).sprite;
        _doneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/yes.png", ResManager.AssetPath.StreamingAssets).sprite;

        _starProBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _starProImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt2.png", ResManager.AssetPath.StreamingAssets).sprite;

        _sp2Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/uibar2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _sp1Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/uibar1.png", ResManager.AssetPath.StreamingAssets).sprite;
        _spDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/xuanze.png", ResManager.AssetPath.StreamingAssets).sprite;
        _sp2UpImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/up.png", ResManager.AssetPath.StreamingAssets).sprite;
        _sp2DownImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/down.png", ResManager.AssetPath.StreamingAssets).sprite;

        _centerStarImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;

        m_pBgTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/1.png", ResManager.AssetPath.StreamingAssets).sprite;
        m_pBarTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/2.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dLeftTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets).sprite;
        _dRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets).sprite;

        LoadIconByUI(hicons, "CTW0022/Icon/hairstyle/hairstyle_");
        // An empty path means Icon images under Item nodes in these two grids keep their sprites.
        // Only ring, selection and reset images are replaced.
        LoadIconByUI(hcicons, string.Empty);
        LoadIconByUI(ticons, string.Empty);
    }
    private void OnDestroy()
    {
        // The sprites assigned in PreLoad came from ResManager, so they are released together with
        // whatever else DisposeAll covers.
        ResManager.Instance.DisposeAll();
    }
    /// <summary>
    /// The paths must match the hierarchy exactly. A missing node makes Find return null, and the
    /// chained GetComponent then throws a NullReferenceException.
    /// </summary>
    public override void BindController()
    {
        _dUpTrans = transform.Find("Show/Dialog/Up");
        _dDownTrans = transform.Find("Show/Dialog/Down");
        _dLeftTrans = transform.Find("Show/Dialog/Left");
        _dRightTrans = transform.Find("Show/Dialog/Right");

        _cameraImg = transform.Find("AnchorLetTop/BtnCamera").GetComponent<Image>();
        _mapImg = transform.Find("AnchorTopRight/Map").GetComponent<Image>();
        _doneImg = transform.Find("AnchorTopRight/DoneObj/Done").GetComponent<Image>();

        _starProBgImg = transform.Find("AnchorTop/ProgressObj/bgImage").GetComponent<Image>();
        _starImg = transform.Find("AnchorTop/ProgressObj/bgImage/star").GetComponent<Image>();
        _starProImg = transform.Find("AnchorTop/ProgressObj/bgImage/bar").GetComponent<Image>();

        _sp1Img = transform.Find("Anchor_Left/UIbar/1stSelectPanel").GetComponent<Image>();
        _sp2Img = transform.Find("Anchor_Left/UIbar/2ndSelectPanel").GetComponent<Image>();
        _spDoneImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/BtnDone/Img").GetComponent<Image>();
        _sp2UpImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/UpArrow").GetComponent<Image>();
        _sp2DownImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/DownArrow").GetComponent<Image>();

        _centerStarImg = transform.Find("AnchorCenter/star").GetComponent<Image>();

        m_pBgTrans = transform.Find("AnchorTop/Progress/BG");
        m_pBarTrans = transform.Find("AnchorTop/Progress/Bar");
    }
    /// <summary>
    /// Assigns sprites by image name. Only active images are returned, including any on rtf itself.
    /// For an Icon under "Item_3" with the hairstyle path, the text after the first underscore
    /// parses to 3, which loads "CTW0022/Icon/hairstyle/hairstyle_3.png". An Icon whose parent name
    /// lacks "Item" gets the reset sprite.
    /// </summary>
    private void LoadIconByUI(RectTransform rtf, string path)
    {
        Image[] imgs = rtf.GetComponentsInChildren<Image>();
        foreach (var item in imgs)
        {
            if (item.name.Equals("bg"))
            { 
                item.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring3.png", ResManager.AssetPath.StreamingAssets).sprite;
            }
            if (item.name.Equals("selectd"))
            {
                item.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring4.png", ResManager.AssetPath.StreamingAssets).sprite;
            }
            if (item.name.Equals("Icon"))
            {
                string itemName = item.transform.parent.name;
                if (itemName.Contains("Item"))
                {
                    // Parent names containing "Item" need an integer after their first underscore.
                    // Otherwise int.Parse throws a FormatException.
                    int index = int.Parse(itemName.Substring(itemName.IndexOf("_") + 1));

                    if (!string.IsNullOrEmpty(path))
                    {
                        string itemPath = path + index + ".png";
                        item.sprite = ResManager.Instance.GetAsset(itemPath, ResManager.AssetPath.StreamingAssets).sprite;
                    }
                }
                else
                {
                    item.sprite = ResManager.Instance.GetAsset("CTW0022/UI/reset.png", ResManager.AssetPath.StreamingAssets).sprite;
                }
            }
            // Runs for every image, so images whose sprite was not replaced are also resized to
            // their native size.
            item.SetNativeSize();
        }
    }
    /// <summary>
    /// Creates the guide character once and reuses it afterwards. After ShowCaracter completes, it
    /// plays the guide animation and voice line and opens the dialog. Both delays below are
    /// scheduled when this method is called, not from ShowCaracter's callback. The dialog closes at
    /// 2.67 s and cb runs at 3.17 s.
    /// </summary>
    public void Lv4Guid1(Action cb = null)
    {
        if (null == _nickiTrans)
        {
            _nickiTrans = CloneShowDialog("ani2", Vector2.zero);
            SetCaracterInfo(_nickiTrans, "CTW0022/ani2", "022_girl_breath", 1, new Vector2(-175, -953));
            _nickiTrans.gameObject.SetActive(false);
        }
        _nickiTrans.gameObject.SetActive(true);
        SetTxtInfo(_nickiTrans, "What are the trending\nhairstyles again.", new Vector2(-78, 80));
        SetDialogInfo(_nickiTrans, new Vector2(100, 100), new Vector2(-82, 107), new Vector2(-82, 49), new Vector2(-204, 49), true);

        ShowCaracter(_nickiTrans, () =>
        {
            _nickiTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_hair");
            AudioManager.Instance.PlaySoundEffect("VO/3 - guide/(hair)What are the trending hairstyles again");
            ScaleDialogOnly(_nickiTrans, true);
        });
        AfterTime(2.67f, () => { ScaleDialogOnly(_nickiTrans, false); });
        AfterTime(3.17f, () => { if (null != cb) cb(); });
    }
    /// <summary>
    /// Needs _nickiTrans to be set already, by Lv4Guid1 or in the inspector. Otherwise the last
    /// line throws.
    /// </summary>
    public void OverPlayCoatch()
    {
        hideObj1.SetActive(true);
        hideObj2.SetActive(true);
        hideObj3.SetActive(true);
        _nickiTrans.gameObject.SetActive(false);
    }
    public void UnlockContents()
    {
        // Passing true includes inactive buttons, so buttons in hidden panels are unlocked too.
        ToolIconButton[] hics = hicons.GetComponentsInChildren<ToolIconButton>(true);
        ToolIconButton[] hcics = hcicons.GetComponentsInChildren<ToolIconButton>(true);
        ToolIconButton[] tics = ticons.GetComponentsInChildren<ToolIconButton>(true);

        foreach (var item in hics)
        {
            item.Unlock();
        }
        foreach (var item in hcics)
        {
            item.Unlock();
        }
        foreach (var item in tics)
        {
            item.Unlock();
        }
    }
    public void UnlockLevels()
    {
    }
    /// <summary>
    /// Each selector records its category before opening its grid, so BackFirSelectByHairUp later
    /// knows which completion to report.
    /// </summary>
    public void OnHairStyleSelect()
    {
        m_huType = HairUpType.HeadStyle;
        ShowSecSelect(hicons);
    }

    public void OnHighLightsSelect()
    {
        m_huType = HairUpType.HighLights;
        ShowSecSelect(hcicons);
    }

    public void OnHairDyeSelect()
    {
        m_huType = HairUpType.HairDye;
        ShowSecSelect(ticons);
    }

    /// <summary>
    /// The parameter shadows the field of the same name. The clone grows to 2x in 0.2 s under
    /// fromObj, which must have a ParticleSystem. It is then moved under toObj, shrinks and spins
    /// while moving to m_toStarPos over 0.5 s, and is destroyed before progress updates.
    /// </summary>
    void FlyStar(GameObject fromObj, Action cb = null)
    {
        GameObject starObj = GameObject.Instantiate(starCloneObj);
        starObj.transform.parent = fromObj.transform;
        starObj.transform.localScale = Vector3.zero;
        starObj.transform.localEulerAngles = Vector3.zero;
        starObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        starObj.transform.DOKill();

        fromObj.GetComponent<ParticleSystem>().Play();
        AudioManager.Instance.PlaySoundEffect("Tools/particle");
        starObj.transform.DOScale(Vector3.one * 2, 0.2f).OnComplete(() =>
        {
            // Assigning parent keeps the world position, so the move to m_toStarPos starts from
            // where the star grew.
            starObj.transform.parent = toObj.transform;
            starObj.transform.DOScale(Vector3.one, 0.7f);
            starObj.transform.DOLocalRotate(new Vector3(0, 0, -360), 0.5f, RotateMode.FastBeyond360);

            starObj.GetComponent<RectTransform>().DOAnchorPos(m_toStarPos, 0.5f).OnComplete(() =>
            {
                GameObject.Destroy(starObj);
                starObj = null;
                // At 90 this gives 100, which hits the ceiling and awards the star. Later stars
                // leave the value at 100.
                m_compeleteCur += m_compeleteAdd;
                if (m_compeleteCur >= ALLCOMPELETE)
                {
                    m_compeleteCur = ALLCOMPELETE;
                    if (!m_star)
                    {
                        m_star = true;
                        int star = PlayerPrefs.GetInt("GYMStar", 0);
                        star++;
                        // The saved star count never exceeds 3.
                        if (star >= 3)
                        { 
                           star = 3;	
                        }
                        PlayerPrefs.SetInt("GYMStar", star);
                    }
                }
                bar.SetProgressValue(0.1f, m_compeleteCur / ALLCOMPELETE);
                // The label shows the raw value, for example "100", not a percentage.
                bar.transform.Find("txt/cur").GetComponent<UnityEngine.UI.Text>().text = m_compeleteCur.ToString();
                if (null != cb) cb();
            });
        });
    }
    /// <summary>
    /// The first call flies nothing, the second flies a star, then every second call after that.
    /// </summary>
    public void StarJudge()
    {
        m_curClickCount++;
        if (m_curClickCount % 2 == 0)
        {
            FlyStar(fromObj);
        }
    }

    public Sprite GetHairImage(Transform ob)
    {
        return ob.GetComponent<Image>().sprite;
    }

    public Material GetHairMaterail(Transform ob)
    {
        return ob.GetComponent<Image>().material;
    }

    /// <summary>
    /// Moves the bar's parent to y -300 to show it or to y -150 to hide it, over 0.5 s, then calls
    /// cb.
    /// </summary>
    public void ShowStarProgress(bool isShow, Action cb = null)
    {
        Transform protrans = bar.transform.parent;
        if (isShow)
        {
            protrans.GetComponent<RectTransform>().DOAnchorPosY(-300, 0.5f).OnComplete(() =>
            {
                if (null != cb) cb();
            });
        }
        else
        {
            protrans.GetComponent<RectTransform>().DOAnchorPosY(-150, 0.5f).OnComplete(() =>
            {
                if (null != cb) cb();
            });
        }
    }
    /// <summary>
    /// Shows the bar, flies one star into it, waits 0.5 s after the star lands, hides the bar and
    /// then calls cb.
    /// </summary>
    public void GOStar(Action cb = null)
    {
        ShowStarProgress(true, () =>
        {
            FlyStar(fromObj, () =>
            {
                AfterTime(0.5f, () =>
                {

                    ShowStarProgress(false, () =>
                    {
                        if (null != cb) cb();
                    });
                });
            });
        });
    }

    public void BackFirSelectByHairUp()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f);
        // Stops any slide still running on the panel so two tweens do not fight over its position.
        secSelectTrans.DOKill();
        secSelectTrans.DOAnchorPosX(0, 0.75f).SetEase(Ease.OutCubic).OnComplete(() => {
            // If m_huType is already None, no completion is reported and the panel just slides
            // back.
            if (m_huType == HairUpType.HeadStyle)
            {
                Lv4Controller.Instance.view.OnHairUpCompelete();
            }
            if (m_huType == HairUpType.HighLights)
            {
                Lv4Controller.Instance.view.OnHighLightsCompelete();
            }
            if (m_huType == HairUpType.HairDye)
            {
                Lv4Controller.Instance.view.OnHairDyeCompelete();
            }
            m_huType = HairUpType.None;
        });
    }

    /// <summary>
    /// activeSelf checks only each object's own flag, so markers with an inactive parent still
    /// count as done.
    /// </summary>
    public void AllCopmelete()
    {
        if (HairDyeDoneObj.activeSelf && HighLightsDoneObj.activeSelf && HeadStyleDoneObj.activeSelf)
        {
            ShowFinishBtn();
        }
    }

    /// <summary>
    /// Each image is resized to the new sprite's native size.
    /// </summary>
    public void SetHICSprite(Sprite spr)
    {
        foreach (var item in hairColorImgList)
        {
            item.sprite = spr;
            item.SetNativeSize();
        }
    }

    public void SetSmallHICSprite(Sprite spr)
    {
        foreach (var item in hairSmallColorImgList)
        {
            item.sprite = spr;
            // Unlike SetHICSprite, the small images are forced to 72 by 80 whatever size the
            // sprite has.
            item.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(72f, 80f);
        }
    }
}
