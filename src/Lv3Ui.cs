/*
 * Runs a dress-up screen in which the player picks one of five outfit categories, chooses items in
 * a second panel and fills a star progress bar. PreLoad calls BindController to find every UI
 * element by path, then gives each a sprite loaded from streaming assets and fills the five icon
 * panels through LoadIconByUI. Each category handler calls JudgeFinish before it stores the new
 * m_type, so a category gets its tick only when the player leaves it for another category or goes
 * back. When all five ticks are showing, the finish button appears. StarJudge flies a star on
 * every second call, and each star adds 10 to the progress. Finishing writes level unlocks and the
 * star count to PlayerPrefs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI = UnityEngine.UI;

/// <summary>
/// Lv3Demo UI control.
/// </summary>
public class Lv3Ui : CommonUIManager
{
	// completed in Star Bar
	private const float ALLCOMPELETE = 100f;

	#region UI Parameters
	// cloth select - icon's parent tranform in bar-UI
	public GameObject clothDoneObj;
	// dress select - icon's parent tranform in bar-UI
	public GameObject dressDoneObj;
	// shoes select - icon's parent tranform in bar-UI
	public GameObject shoesDoneObj;
	// earing select - icon's parent tranform in bar-UI
	public GameObject earingDoneObj;
	// head select - icon's parent tranform in bar-UI
	public GameObject headDoneObj;
	// flying star's object for prefab
	public GameObject starCloneObj;
	// fly target position
	public GameObject toObj;
	// hide other ui panel
	public GameObject hideObj1;
	// hide other ui panel
	public GameObject hideObj2;
	// hide other ui panel
	public GameObject hideObj3;
	// flying star's start position
	public GameObject fromObj;
	// is star
	private bool m_star;
	// cust girl's transform
	private Transform m_coathTrans;
	// fly target position zoom
	private Vector2 m_toStarPos;

	// bar's progress control
	public ProgressBar bar;
	// current progress value
	private float m_compeleteCur;
	// click counter for flying stars
	public int m_curClickCount;
		
	// bar's progress & star in top-left
	private UI.Image _starProBgImg;
	// bar's progress & star in top-left
	private UI.Image _starImg;
	// bar's progress & star in top-left
	private UI.Image _starProImg;

	// Use Cloths-Icon & panel replace scroll_view1 
	private UI.Image _sp2Img;
	// Use Cloths-Icon & panel replace scroll_view1 
	private UI.Image _sp1Img;
	// Use Cloths-Icon & panel replace scroll_view1 
	private UI.Image _spDoneImg;
	// Use Cloths-Icon & panel replace scroll_view1 
	private UI.Image _sp2UpImg;
	// Use Cloths-Icon & panel replace scroll_view1 
	private UI.Image _sp2DownImg;

	// cloth selected ui in view 1
	private UI.Image _clothSbgImg;
	// cloth selected ui in view 1
	private UI.Image _clothBgImg;
	// cloth selected ui in view 1
	private UI.Image _clothIconImg;
	// cloth selected ui in view 1
	private UI.Image _clothDoneImg;
		
	// pant selected ui in view 1
	private UI.Image _pantSbgImg;
	// pant selected ui in view 1
	private UI.Image _pantBgImg;
	// pant selected ui in view 1
	private UI.Image _pantIconImg;
	// pant selected ui in view 1
	private UI.Image _pantDoneImg;
		
	// head selected ui in view 1
	private UI.Image _headSbgImg;
	// head selected ui in view 1
	private UI.Image _headBgImg;
	// head selected ui in view 1
	private UI.Image _headIconImg;
	// head selected ui in view 1
	private UI.Image _headDoneImg;
		
	// shoe selected ui in view 1
	private UI.Image _shoesSbgImg;
	// shoe selected ui in view 1
	private UI.Image _shoesBgImg;
	// shoe selected ui in view 1
	private UI.Image _shoesIconImg;
	// shoe selected ui in view 1
	private UI.Image _shoesDoneImg;
		
	// earing selected ui in view 1
	private UI.Image _earingSbgImg;
	// earing selected ui in view 1
	private UI.Image _earingBgImg;
	// earing selected ui in view 1
	private UI.Image _earingIconImg;
	// earing selected ui in view 1
	private UI.Image _earingDoneImg;

	// center star top-right
	private UI.Image _centerStarImg;

	// dialog 4-type transform
	private Transform _dUpTrans;
	private Transform _dDownTrans;
	private Transform _dLeftTrans;
	private Transform _dRightTrans;

	// cloth selected panel
	public RectTransform clothIcons;
	// dress selected panel
	public RectTransform dressIcons;
	// shoes selected panel
	public RectTransform shoesIcons;
	// earing selected panel
	public RectTransform earingIcons;
	// head selected panel
	public RectTransform headIcons;
	// flying star's end icon
	public RectTransform toStarRTrans;
		
	// nicky's intro dialog transform
	public Transform _nickiTrans;
    #endregion

    /// <summary>
    /// Groups(Avatar-part common group): Real group of: Avatar.
    /// </summary>
    private DressUpType m_type = DressUpType.None;

    /// <summary>
    /// Current complete part's added.
    /// </summary>
    private float m_compeleteAdd = 10f;

    /// <summary>
    /// Cloth Select Sound.
    /// </summary>
    private bool isClothSound = true;
    /// <summary>
    /// Head Select Sound.
    /// </summary>
    private bool isHeadSound = true;

	/// <summary>
	/// The camera, map and done images are found in BindController, and PreLoad then gives them
	/// their sprites.
	/// </summary>
	UI.Image _cameraImg;
	UI.Image _mapImg;
	UI.Image _doneImg;

	/// <summary>
	/// BindController has to run first, because every image and transform used below is null until
	/// it has looked them up. Any lookup path that is missing there makes the sprite assignment for
	/// that element throw.
	/// </summary>
	public override void PreLoad()
    {
        BindController();

		// UI Sprite Change */
		_cameraImg.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/camera.png", ResManager.AssetPath.StreamingAssets).sprite;
		_mapImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/map.png", ResManager.AssetPath.StreamingAssets).sprite;
		_doneImg.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/yes.png", ResManager.AssetPath.StreamingAssets).sprite;

		_starProBgImg.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_starImg.		sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_starProImg.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt2.png", ResManager.AssetPath.StreamingAssets).sprite;

		_sp2Img.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/uibar2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_spDoneImg.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/xuanze.png", ResManager.AssetPath.StreamingAssets).sprite;
		_sp2UpImg.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/up.png", ResManager.AssetPath.StreamingAssets).sprite;
		_sp2DownImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/down.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Cloth
		_clothSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_clothBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_clothIconImg.	sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/cloth.png", ResManager.AssetPath.StreamingAssets).sprite;
		_clothDoneImg.	sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Pant
		_pantSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_pantBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_pantIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/jeans.png", ResManager.AssetPath.StreamingAssets).sprite;
		_pantDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Head
		_headSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_headBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_headIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/headwear.png", ResManager.AssetPath.StreamingAssets).sprite;
		_headDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Shoes
		_shoesSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_shoesBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_shoesIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/shoe.png", ResManager.AssetPath.StreamingAssets).sprite;
		_shoesDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Earing
		_earingSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_earingBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_earingIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/earring.png", ResManager.AssetPath.StreamingAssets).sprite;
		_earingDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

		_centerStarImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
		// The four dialog pieces are scene sprites, not UI images, so their sprite goes on the
		// SpriteRenderer of each transform.
		_dUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets).sprite;
		_dDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets).sprite;
		_dLeftTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets).sprite;
		_dRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Each panel gets its own file prefix. For example, an icon under a child named "Item_3"
		// in clothIcons loads "CTW0022/Icon/cloth/cloth_3.png".
		LoadIconByUI(clothIcons, "CTW0022/Icon/cloth/cloth_");
		LoadIconByUI(dressIcons, "CTW0022/Icon/jeans/jeans_");
		LoadIconByUI(earingIcons, "CTW0022/Icon/earring/earring_");
		LoadIconByUI(headIcons, "CTW0022/Icon/headwear/headwear_");
		LoadIconByUI(shoesIcons, "CTW0022/Icon/shoes/rollshoe_");

	}
		
	/// <summary>
	/// When this object is destroyed, every asset held by ResManager is released, including the
	/// sprites loaded in PreLoad.
	/// </summary>
	void OnDestroy(){
		ResManager.Instance.DisposeAll(false);
	}

	/// <summary>
	/// Every path is relative to this object's transform. transform.Find returns null when a path
	/// is not found, so each path below must exist in the hierarchy, or the GetComponent call on
	/// that line throws.
	/// </summary>
	public override void BindController()
	{

		_cameraImg = transform.Find("AnchorLetTop/BtnCamera").GetComponent<UI.Image>();
		_mapImg = transform.Find("AnchorTopRight/Map").GetComponent<UI.Image>();
		_doneImg = transform.Find("AnchorTopRight/DoneObj/Done").GetComponent<UI.Image>();

		_starProBgImg = transform.Find("AnchorTop/ProgressObj/bgImage").GetComponent<UI.Image>();
		_starImg = transform.Find("AnchorTop/ProgressObj/bgImage/star").GetComponent<UI.Image>();
		_starProImg = transform.Find("AnchorTop/ProgressObj/bgImage/bar").GetComponent<UI.Image>();

		_sp1Img = transform.Find("Anchor_Left/UIbar/1stSelectPanel").GetComponent<UI.Image>();

		_sp2Img = transform.Find("Anchor_Left/UIbar/2ndSelectPanel").GetComponent<UI.Image>();
		_spDoneImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/BtnDone/Img").GetComponent<UI.Image>();
		_sp2UpImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/UpArrow").GetComponent<UI.Image>();
		_sp2DownImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/DownArrow").GetComponent<UI.Image>();

		// cloth
		_clothSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/sbg").GetComponent<UI.Image>();
		_clothBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/bg").GetComponent<UI.Image>();
		_clothIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/Icon").GetComponent<UI.Image>();
		_clothDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/done").GetComponent<UI.Image>();

		// pant
		_pantSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/sbg").GetComponent<UI.Image>();
		_pantBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/bg").GetComponent<UI.Image>();
		_pantIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/Icon").GetComponent<UI.Image>();
		_pantDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/done").GetComponent<UI.Image>();

		// head
		_headSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/sbg").GetComponent<UI.Image>();
		_headBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/bg").GetComponent<UI.Image>();
		_headIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/Icon").GetComponent<UI.Image>();
		_headDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/done").GetComponent<UI.Image>();

		// shoes
		_shoesSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/sbg").GetComponent<UI.Image>();
		_shoesBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/bg").GetComponent<UI.Image>();
		_shoesIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/Icon").GetComponent<UI.Image>();
		_shoesDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/done").GetComponent<UI.Image>();

		// earing
		_earingSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/sbg").GetComponent<UI.Image>();
		_earingBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/bg").GetComponent<UI.Image>();
		_earingIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/Icon").GetComponent<UI.Image>();
		_earingDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/done").GetComponent<UI.Image>();

		_centerStarImg = transform.Find("AnchorCenter/star").GetComponent<UI.Image>();
		_dUpTrans = transform.Find("Show/Dialog/Up");
		_dDownTrans = transform.Find("Show/Dialog/Down");
		_dLeftTrans = transform.Find("Show/Dialog/Left");
		_dRightTrans = transform.Find("Show/Dialog/Right");


	}

	/// <summary>
	/// Walks the Image components under rtf, including rtf itself if it has one, and picks a sprite
	/// by object name: "bg" and "selectd" get the ring sprites, and "Icon" gets an item sprite.
	/// Without the include-inactive flag, images on inactive objects are skipped.
	/// </summary>
	void LoadIconByUI(RectTransform rtf, string path)
	{
		foreach (UI.Image img in rtf.GetComponentsInChildren<UI.Image>())
		{
			if (img.name.Equals("bg"))
			{
				img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring3.png", ResManager.AssetPath.StreamingAssets).sprite;
			}
			if (img.name.Equals("selectd"))
			{
				img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring4.png", ResManager.AssetPath.StreamingAssets).sprite;
			}
			if (img.name.Equals("Icon"))
			{
				string itemName = img.transform.parent.name;

				if (itemName.Contains("Item"))
				{
					// The number is the text after the first underscore in the parent's name.
					// "Item_12" gives 12 and path + "12.png", and "Item_03" becomes 3, so the file
					// name loses its leading zero. If there is no underscore, IndexOf returns -1
					// and the whole name is parsed, so a name like "Item" or "Item_3a" makes
					// int.Parse throw.
					int iconNum = int.Parse(itemName.Substring(itemName.IndexOf("_") + 1));
					string spritPath = path + iconNum +".png";
					img.sprite = ResManager.Instance.GetAsset(spritPath, ResManager.AssetPath.StreamingAssets).sprite;
				}
				else
				{
					// An Icon whose parent name does not contain "Item" gets the reset sprite
					// instead of an item sprite.
					img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/reset.png", ResManager.AssetPath.StreamingAssets).sprite;
				}
			}

			// Every visited image is resized to its sprite's native size, including images whose
			// sprite this method did not change.
			img.SetNativeSize();
		}
	}

    /// <summary>
    /// The finish button is disabled right away, while its slide-out tween is still running.
    /// Everything inside the callback runs only after the 0.5 s tween completes.
    /// </summary>
    public override void OnClickFinish()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // move out
        buttonFinish.transform.DOLocalMoveX(60f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
        {
			HideFirSelect();

            // Unlock open Lv.4
            if (PlayerPrefs.GetInt("OpenLv", 1) < 4)
            {
                PlayerPrefs.SetInt("OpenLv", 4);
            }

			// Lv.3 finished, push score.
			RoleJfController.CreateAlert().Show();
                
            HideFinishBtn();
        });
        buttonFinish.enabled = false;
    }

    /// <summary>
    /// FirSelect(dress-up):  dress up opt - BACK
    /// </summary>
    public void BackFirSelectByDressUp()
    {
		AudioManager.Instance.PlaySoundEffect("UI/button_common");

		// Killing existing tweens first keeps an earlier slide on the same panel from fighting
		// this one. The second panel slides to x 0, then the first panel slides to x 465, and only
		// then does JudgeFinish tick the category that was open.
		secSelectTrans.DOKill();
        secSelectTrans.DOAnchorPosX(0f, 0.75f).SetEase(Ease.OutCubic).OnComplete(delegate
        {
			firSelectTrans.DOKill();
			firSelectTrans.DOAnchorPosX(465f, 0.75f).SetEase(Ease.OutCubic).OnComplete(delegate
			{
                JudgeFinish();
            });
        });
    }

    /// <summary>
    /// Unlockes the contents.
    /// </summary>
    public void UnlockContents()
    {
        // Passing true includes inactive children, so buttons on hidden items are unlocked as
        // well. Each of the five panels is handled the same way.
        ToolIconButton[] clothButtons = clothIcons.GetComponentsInChildren<ToolIconButton>(true);
        for (int i = 0; i < clothButtons.Length; i++)
        {
            clothButtons[i].Unlock();
        }

        ToolIconButton[] dressButtons = dressIcons.GetComponentsInChildren<ToolIconButton>(true);
        for (int i = 0; i < dressButtons.Length; i++)
        {
            dressButtons[i].Unlock();
        }

        ToolIconButton[] headButtons = headIcons.GetComponentsInChildren<ToolIconButton>(true);
        for (int i = 0; i < headButtons.Length; i++)
        {
            headButtons[i].Unlock();
        }

        ToolIconButton[] shoesButtons = shoesIcons.GetComponentsInChildren<ToolIconButton>(true);
        for (int i = 0; i < shoesButtons.Length; i++)
        {
            shoesButtons[i].Unlock();
        }

        ToolIconButton[] earingButtons = earingIcons.GetComponentsInChildren<ToolIconButton>(true);
        for (int i = 0; i < earingButtons.Length; i++)
        {
            earingButtons[i].Unlock();
        }
    }

    /// <summary>
    /// Unlockes the levels - no need for finish button to change lv.
    /// </summary>
    public void UnlockLevels()
    {
    }
    /// <summary>
    /// Optioning, because exchange & select
    /// </summary>
    public void OnClothSelect()
    {
        // Audio
		if(isClothSound)
		{
			// The flag is cleared before the voice line plays, so the line plays only on the first
			// cloth selection while this instance exists.
			isClothSound = false;
			AudioManager.Instance.PlaySoundEffect("Lv3/Beautiful dress");
		}
        // judge
        JudgeFinish();

        // m_type is set after JudgeFinish, so the check above ticked the category that was open
        // before, not cloth. On the very first selection m_type is None and nothing is ticked.
        m_type = DressUpType.Cloth;
        ShowSecSelect(clothIcons);
    }

    /// <summary>
    /// Follows the same pattern as cloth, with no voice line: the previous category is judged
    /// first, then the dress panel opens.
    /// </summary>
    public void OnDressSelect()
    {
        JudgeFinish();

        m_type = DressUpType.Dress;
        ShowSecSelect(dressIcons);
    }

    public void OnShoesSelect()
    {
        JudgeFinish();

        m_type = DressUpType.Shoes;
        ShowSecSelect(shoesIcons);
    }

    public void OnEaringSelect()
    {
        JudgeFinish();

        m_type = DressUpType.Earing;
        ShowSecSelect(earingIcons);
    }

    public void OnHeadSelect()
    {
        // Audio
        if (isHeadSound)
        {
            // As with cloth, the headwear voice line plays only once per instance.
            isHeadSound = false;
            AudioManager.Instance.PlaySoundEffect("Lv3/Add some headwear");
        }

        JudgeFinish();

        m_type = DressUpType.Head;
        ShowSecSelect(headIcons);
    }

    /// <summary>
    /// Nicky's dialog.
    /// </summary>
    public void Lv3Guid1(System.Action cb = null)
    {
        // The dialog is created and set up only once. Later calls reuse it and just update its
        // text and dialog layout.
        if (null == _nickiTrans)
        {
            _nickiTrans = CloneShowDialog("ani2", Vector2.zero);
            SetCaracterInfo(_nickiTrans, "CTW0022/ani2", "022_girl_breath", 1f, new Vector2(-175f, -953f));
            _nickiTrans.gameObject.SetActive(false);
        }
        _nickiTrans.gameObject.SetActive(true);
        SetTxtInfo(_nickiTrans, "Styling will help us\ndo better in our \nroller skating show.", new Vector2(-78f, 80f));
        SetDialogInfo(_nickiTrans, new Vector2(100f, 100f), new Vector2(-82f, 107f), new Vector2(-82f, 49f), new Vector2(-204f, 49f), true);

        ShowCaracter(_nickiTrans, delegate
        {
			_nickiTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_dressup");
			AudioManager.Instance.PlaySoundEffect("VO/3 - guide/(dressup_Styling will help us do better in our roller skating show");
			
            ScaleDialogOnly(_nickiTrans, true);
        });

        // Both delays are scheduled from this call, so cb runs 0.5 s after the dialog starts to
        // shrink. cb may be null, and then nothing runs.
        AfterTime(3.67f, delegate
        {
            ScaleDialogOnly(_nickiTrans, false);
        });
        AfterTime(4.17f, delegate
        {
            if (null != cb)
            {
                cb();
            }
        });
    }

	/// <summary>
	/// Overs the play coatch.
	/// </summary>
	public void OverPlayCoatch()
	{
		// Brings back the three panels and hides Nicky's dialog. _nickiTrans must already be set,
		// either by Lv3Guid1 or in the inspector, or the last line throws.
		hideObj1.SetActive(true);
		hideObj2.SetActive(true);
		hideObj3.SetActive(true);
		
		// dialog:  ESCAPE : close nicky --> is first !
		_nickiTrans.gameObject.SetActive(false);
	}

	#region Lv.1 ...

	/// <summary>
	/// The parameter hides the fromObj field. The star grows at the source for 0.2 s, then moves
	/// under toObj and flies to m_toStarPos in 0.5 s. It is destroyed when that move completes, and
	/// only then is progress added. fromObj must have a ParticleSystem component.
	/// </summary>
	private void FlyStar(GameObject fromObj)
	{
		GameObject starObj = Instantiate(starCloneObj);
		// Setting parent this way keeps the world position. Zeroing the anchored position then
		// places the star at the source's anchor, at zero scale so it can grow from nothing.
		starObj.transform.parent = fromObj.transform;
		starObj.transform.localScale = Vector3.zero;
		starObj.transform.localEulerAngles = Vector3.zero;
		starObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		starObj.transform.DOKill();
		
		// particle
		fromObj.GetComponent<ParticleSystem>().Play();
		AudioManager.Instance.PlaySoundEffect("Tools/particle");
		starObj.transform.DOScale(Vector3.one * 2f, 0.2f).OnComplete(delegate
		{
			// Reparenting keeps the star's current world position, so the flight starts where the
			// growth ended, now measured in toObj's space.
			starObj.transform.parent=toObj.transform;
			starObj.transform.DOScale(Vector3.one, 0.7f);
			starObj.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), 0.7f, RotateMode.FastBeyond360);
			starObj.GetComponent<RectTransform>().DOAnchorPos(m_toStarPos, 0.5f).OnComplete(delegate
			{
				Destroy(starObj);
				starObj = null;

				// With m_compeleteAdd at 10, the tenth star reaches 100. Since StarJudge fires
				// only on every second call, that takes twenty calls. Anything past 100 is clamped
				// back to 100.
				m_compeleteCur += m_compeleteAdd;
				if (m_compeleteCur >= ALLCOMPELETE)
				{
					m_compeleteCur = ALLCOMPELETE;

					// m_star makes the saved star count rise at most once per instance. The count
					// is also capped at 3: a saved 2 becomes 3, and a saved 3 goes to 4 and is
					// clamped back to 3.
					if (!m_star)
					{
						m_star = true;
						int starNum = PlayerPrefs.GetInt("GYMStar", 0);
						starNum++;
						if (starNum >= 3)
						{
							starNum = 3;
						}
						PlayerPrefs.SetInt("GYMStar", starNum);
					}
				}
				// The bar receives the fraction from 0 to 1, for example 30 / 100 = 0.3. The text
				// shows the raw value, such as "30".
				bar.SetProgressValue(0.1f, m_compeleteCur / ALLCOMPELETE);
				bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
			});

		});
	}

	/// <summary>
	/// Stars the judge.
	/// </summary>
	public void StarJudge()
	{
		// Only even counts launch a star: the 1st call does nothing and the 2nd flies one.
		// m_curClickCount is public, so the parity counts from whatever value it was given.
		m_curClickCount++;
		if (m_curClickCount % 2 == 0)
		{
			FlyStar(fromObj);
		}
	}


	/// <summary>
	/// For the current m_type, the matching done marker is turned on the first time, with a tick
	/// sound. Later calls for the same type, and the None type, change nothing.
	/// </summary>
	private void JudgeFinish()
	{
		switch(m_type)
		{

			// first click, display done
			case DressUpType.Cloth:
			if(!clothDoneObj.activeSelf)
			{
				clothDoneObj.SetActive(true);
				AudioManager.Instance.PlaySoundEffect("Tools/gou");
			}
			break;

			case DressUpType.Dress:
			if(!dressDoneObj.activeSelf)
			{
				dressDoneObj.SetActive(true);
				AudioManager.Instance.PlaySoundEffect("Tools/gou");
			}
			break;

			case DressUpType.Head:
			if(!headDoneObj.activeSelf)
			{
				headDoneObj.SetActive(true);
				AudioManager.Instance.PlaySoundEffect("Tools/gou");
			}
			break;

			case DressUpType.Shoes:
			if(!shoesDoneObj.activeSelf)
			{
				shoesDoneObj.SetActive(true);
				AudioManager.Instance.PlaySoundEffect("Tools/gou");
			}
			break;

			case DressUpType.Earing:
			if(!earingDoneObj.activeSelf)
			{
				earingDoneObj.SetActive(true);
				AudioManager.Instance.PlaySoundEffect("Tools/gou");
			}
			break;

		}

		// This check runs on every call, so once all five markers are on, ShowFinishBtn is called
		// again on each later category switch or back action.
		if (earingDoneObj.activeSelf
			&& shoesDoneObj.activeSelf
			&& headDoneObj.activeSelf
			&& dressDoneObj.activeSelf
			&& clothDoneObj.activeSelf)
		{
			ShowFinishBtn();
		}
	}

	#endregion
}
