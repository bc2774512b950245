/*
 * Runs a dress-up level screen: the player opens five item categories from a first panel, browses
 * icons in a second panel, and earns a check mark per category on leaving it. PreLoad binds UI
 * elements by hierarchy path, assigns sprites from ResManager, and loads two random pictures into
 * the award dialogs. Once all five categories are marked, the finish button appears. Its first
 * click opens the award panel (PfObj), where three vote rounds each reveal a star slot and swap in
 * two new random pictures, after which OnYesClick closes the panel and shows a random picture.
 * StarJudge and FlyStar separately fill a progress bar by 10 per flown star and raise a saved star
 * count at 100, while sprites loaded through WWW are kept in m_srList so their textures can be
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

/// <summary>
/// ショップ
/// </summary>
public class Lv6Ui : CommonUIManager 
{
	/// <summary>
	/// 配置物icons
	/// </summary>
	public RectTransform chartlitIcons, decorationIcons, shoelaceIcons, shoesIcons, wheelsIcons;
	/// <summary>
	/// 配置物是否完成物
	/// </summary>
	public GameObject chartlitDoneObj, decorationDoneObj, shoelaceDoneObj, shoesDoneObj, wheelsDoneObj;
	/// <summary>
	/// 第二级选择界面
	/// </summary>
	private Image _sp2Img;
	/// <summary>
	/// 第一界面
	/// </summary>
	private Image _sp1Img;
	/// <summary>
	/// 按钮
	/// </summary>
	private Image _spDoneImg;
	/// <summary>
	/// sp界面箭头
	/// </summary>
	private Image _sp2UpImg,_sp2DownImg;
	/// <summary>
	/// 队服
	/// </summary>
	private Image _clothSbgImg,_clothBgImg,_clothIconImg,_clothDoneImg;
	/// <summary>
	/// 道具
	/// </summary>
	private Image _pantSbgImg,_pantBgImg,_pantIconImg,_pantDoneImg;
	/// <summary>
	/// PreLoad fills each group with ring2, ring1, a tool icon and gou; the icon is shoelace for
	/// the head group, shoes for shoes and wheels for earing, so these field names differ from the
	/// categories they display.
	/// </summary>
	private Image _headSbgImg,_headBgImg,_headIconImg,_headDoneImg;
	private Image _shoesSbgImg,_shoesBgImg,_shoesIconImg,_shoesDoneImg;
	private Image _earingSbgImg,_earingBgImg,_earingIconImg,_earingDoneImg;

	/// <summary>
	/// Bound to AwardObj/Dialog1Obj and Dialog2Obj; both get the same pinfenpan.png frame, while
	/// the random pictures go into their img children.
	/// </summary>
	private Image _d1Img,_d2Img;

	private Image _star1Img,_star2Img,_star3Img,_star4Img,_star5Img;

	/// <summary>
	/// Award panel title, yes button and the two like buttons, each given its sprite in PreLoad.
	/// </summary>
	private Image _titleImg,_yesImg,_z1Img,_z2Img;
	/// <summary>
	/// ashly
	/// </summary>
	public Transform _ashlyTrans;
	/// <summary>
	/// OverPlayCoatch reactivates all three when the guide character is dismissed.
	/// </summary>
	public GameObject hideObj1,hideObj2,hideObj3;
	/// <summary>
	/// 对话框
	/// </summary>
	private Transform _dUpTrans,_dDownTrans,_dLeftTrans,_dRightTrans;
	/// <summary>
	/// Top corner camera, map and done images, bound in BindController and given sprites in
	/// PreLoad.
	/// </summary>
	private Image _cameraImg,_mapImg,_doneImg;
	/// <summary>
	/// Background, star and fill image of the top progress bar.
	/// </summary>
	private Image _starProBgImg,_starImg,_starProImg;

	/// <summary>
	/// 顶部进度
	/// </summary>
	private bool m_star = false;
	/// <summary>
	/// FlyStar moves each star to this anchored position after reparenting it under toObj.
	/// </summary>
	private Vector2 m_toStarPos;
	/// <summary>
	/// 底部进度条
	/// </summary>
	public ProgressBar bar;
	/// <summary>
	/// 完成度
	/// </summary>
	private float m_compeleteCur = 0;
	/// <summary>
	/// 获取star点击次数
	/// </summary>
	public int m_curClickCount;
	/// <summary>
	/// 完成最大值
	/// </summary>
	private const float ALLCOMPELETE = 100;
	/// <summary>
	/// 单个开始点
	/// </summary>
	public GameObject toObj,fromObj,starCloneObj;
	/// <summary>
	/// Star image at AnchorCenter, given star1.png in PreLoad.
	/// </summary>
	private Image _centerStarImg;
	/// <summary>
	/// 颁奖界面
	/// </summary>
	public GameObject PfObj,z1Obj,z2Obj,ottObj;
	/// <summary>
	/// Played together with the final picture's bounce in OnYesClick.
	/// </summary>
	public ParticleSystem pps;
	/// <summary>
	/// Category opened most recently; JudgeFinish marks it done when another category is chosen or
	/// the second panel is left.
	/// </summary>
	private Lv6Type m_type = Lv6Type.None;
	/// <summary>
	/// Added per arriving star, so ten stars (twenty clicks through StarJudge) take the bar from 0
	/// to 100.
	/// </summary>
	private float m_compeleteAdd = 10f;
	/// <summary>
	/// None until all five categories are marked; Part1 makes the finish click open the award
	/// panel, and Part2, set once the panel has popped in, makes it show the RoleJfController
	/// alert.
	/// </summary>
	private Lv6FinishType m_lv6FinishType = Lv6FinishType.None;
	/// <summary>
	/// Round number 1 to 3 for the vote; it becomes 4 after the third round.
	/// </summary>
	private int _voteRound = 1;
	/// <summary>
	/// Sprites loaded here, so each is destroyed with its texture when replaced or with the screen.
	/// </summary>
	private System.Collections.Generic.List<Sprite> m_srList = new System.Collections.Generic.List<Sprite>();
	/// <summary>
	/// BindController must run first, since every assignment below dereferences the fields it
	/// fills.
	/// </summary>
	public override void PreLoad()
	{
		BindController();

		_sp2Img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/uibar2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_spDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/xuanze.png", ResManager.AssetPath.StreamingAssets).sprite;
		_sp2UpImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/up.png", ResManager.AssetPath.StreamingAssets).sprite;
		_sp2DownImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/down.png", ResManager.AssetPath.StreamingAssets).sprite;
		_clothSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_clothBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_clothIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/chartit.png", ResManager.AssetPath.StreamingAssets).sprite;
		_clothDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
		_pantSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_pantBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_pantIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/decoration.png", ResManager.AssetPath.StreamingAssets).sprite;
		_pantDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
		_headSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_headBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_headIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/shoelace.png", ResManager.AssetPath.StreamingAssets).sprite;
		_headDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
		_shoesSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_shoesBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_shoesIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/shoes.png", ResManager.AssetPath.StreamingAssets).sprite;
		_shoesDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;
		_earingSbgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring2.png", ResManager.AssetPath.StreamingAssets).sprite;
		_earingBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/ring1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_earingIconImg.sprite = ResManager.Instance.GetAsset("CTW0022/Icon/tools/wheels.png", ResManager.AssetPath.StreamingAssets).sprite;
		_earingDoneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/gou.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Each prefix becomes an icon path as prefix + index + ".png"; see LoadIconByUI.
		LoadIconByUI(chartlitIcons, "CTW0022/Icon/chartlit/chartlit_");
		LoadIconByUI(decorationIcons, "CTW0022/Icon/decoration/decoration_");
		LoadIconByUI(shoelaceIcons, "CTW0022/Icon/shoelacecolor/shoelace-color-_");
		LoadIconByUI(shoesIcons, "CTW0022/Icon/shoescolor/shoes-color_");
		LoadIconByUI(wheelsIcons, "CTW0022/Lv6/wheels/wheels_");

		_d1Img.sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/pinfenpan.png", ResManager.AssetPath.StreamingAssets).sprite;
		_d2Img.sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/pinfenpan.png", ResManager.AssetPath.StreamingAssets).sprite;

		_titleImg.sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/zi.png", ResManager.AssetPath.StreamingAssets).sprite;
		_yesImg.sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/yes.png", ResManager.AssetPath.StreamingAssets).sprite;
		_z1Img.sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/like.png", ResManager.AssetPath.StreamingAssets).sprite;
		_z2Img.sprite = ResManager.Instance.GetAsset("CTW0022/Lv6/like.png", ResManager.AssetPath.StreamingAssets).sprite;

		_dUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogUp.png", ResManager.AssetPath.StreamingAssets).sprite;
		_dDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogDown.png", ResManager.AssetPath.StreamingAssets).sprite;
		_dLeftTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogLeft.png", ResManager.AssetPath.StreamingAssets).sprite;
		_dRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogRight.png", ResManager.AssetPath.StreamingAssets).sprite;

		_cameraImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/camera.png", ResManager.AssetPath.StreamingAssets).sprite;
		_mapImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/map.png", ResManager.AssetPath.StreamingAssets).sprite;
		_doneImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/yes.png", ResManager.AssetPath.StreamingAssets).sprite;

		_starProBgImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_starImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;
		_starProImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt2.png", ResManager.AssetPath.StreamingAssets).sprite;

		_centerStarImg.sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png", ResManager.AssetPath.StreamingAssets).sprite;

		// Random.Range with int arguments excludes the upper bound, so both values are 1 to 10. r2
		// is redrawn until it differs: r1 = 4 and r2 = 4 forces another draw, say 7, so 4.png and
		// 7.png are shown.
		int r1 = Random.Range(1, 11);
		int r2 = Random.Range(1, 11);
		while (r1 == r2) 
		{
			r2 = Random.Range(1, 11);
		}
		// Loads run as coroutines, so these pictures appear only after the downloads finish, not
		// when PreLoad returns.
		LoadSprToController("CTW0022/Lv6/" + r1 + ".png",PfObj.transform.Find("Dialog1Obj/img").gameObject);
		LoadSprToController("CTW0022/Lv6/" + r2 + ".png",PfObj.transform.Find("Dialog2Obj/img").gameObject);
	}

	void OnDestroy()
	{
		// Assets held by ResManager, and the sprites loaded here, are released when this screen is
		// destroyed.
		ResManager.Instance.DisposeAll(false);
		// Only sprites created by LoadSpriteAndReplace are in the list, and each one's texture was
		// created with it, so both are destroyed.
		foreach (Sprite sr in m_srList)
		{
			Destroy(sr.texture);
			Destroy(sr);
		}
	}

	/// <summary>
	/// Every lookup uses a fixed hierarchy path; if a child is renamed or moved, Find returns null
	/// and the GetComponent call on it throws.
	/// </summary>
	public override void BindController()
	{
		_cameraImg = transform.Find("AnchorLetTop/BtnCamera").GetComponent<Image>();
		_mapImg = transform.Find("AnchorTopRight/Map").GetComponent<Image>();
		_doneImg = transform.Find("AnchorTopRight/DoneObj/Done").GetComponent<Image>();
		_starProBgImg = transform.Find("AnchorTop/ProgressObj/bgImage").GetComponent<Image>();
		_starImg = transform.Find("AnchorTop/ProgressObj/bgImage/star").GetComponent<Image>();
		_starProImg = transform.Find("AnchorTop/ProgressObj/bgImage/bar").GetComponent<Image>();

		_dUpTrans = transform.Find("Show/Dialog/Up");
		_dDownTrans = transform.Find("Show/Dialog/Down");
		_dLeftTrans = transform.Find("Show/Dialog/Left");
		_dRightTrans = transform.Find("Show/Dialog/Right");

		// The five category entries of the first panel, each with sbg, bg, Icon and done children.
		_clothSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/sbg").GetComponent<Image>();
		_clothBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/bg").GetComponent<Image>();
		_clothIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/Icon").GetComponent<Image>();
		_clothDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Cloth/done").GetComponent<Image>();
		_pantSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/sbg").GetComponent<Image>();
		_pantBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/bg").GetComponent<Image>();
		_pantIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/Icon").GetComponent<Image>();
		_pantDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Pant/done").GetComponent<Image>();
		_headSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/sbg").GetComponent<Image>();
		_headBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/bg").GetComponent<Image>();
		_headIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/Icon").GetComponent<Image>();
		_headDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Head/done").GetComponent<Image>();
		_shoesSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/sbg").GetComponent<Image>();
		_shoesBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/bg").GetComponent<Image>();
		_shoesIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/Icon").GetComponent<Image>();
		_shoesDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Shoes/done").GetComponent<Image>();
		_earingSbgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/sbg").GetComponent<Image>();
		_earingBgImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/bg").GetComponent<Image>();
		_earingIconImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/Icon").GetComponent<Image>();
		_earingDoneImg = transform.Find("Anchor_Left/UIbar/1stSelectPanel/ScrollView/View/content/Earing/done").GetComponent<Image>();
		_sp1Img = transform.Find("Anchor_Left/UIbar/1stSelectPanel").GetComponent<Image>();
		_sp2Img = transform.Find("Anchor_Left/UIbar/2ndSelectPanel").GetComponent<Image>();
		_spDoneImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/BtnDone/Img").GetComponent<Image>();
		_sp2UpImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/UpArrow").GetComponent<Image>();
		_sp2DownImg = transform.Find("Anchor_Left/UIbar/2ndSelectPanel/DownArrow").GetComponent<Image>();

		_d1Img = transform.Find("AnchorCenter/AwardObj/Dialog1Obj").GetComponent<Image>();
		_d2Img = transform.Find("AnchorCenter/AwardObj/Dialog2Obj").GetComponent<Image>();

		_titleImg = transform.Find("AnchorCenter/AwardObj/titleObj").GetComponent<Image>();
		_yesImg = transform.Find("AnchorCenter/AwardObj/yesObj").GetComponent<Image>();
		_z1Img = transform.Find("AnchorCenter/AwardObj/z1Obj").GetComponent<Image>();
		_z2Img = transform.Find("AnchorCenter/AwardObj/z2Obj").GetComponent<Image>();

		_centerStarImg = transform.Find("AnchorCenter/star").GetComponent<Image>();
	}
	/// <summary>
	/// 底部icon
	/// </summary>
	/// <param name="path"></param>
	/// <param name="obj"></param>
	private void LoadSprToController(string path,GameObject obj)
	{
		// Swaps the Image's sprite after a load. The old sprite is destroyed only if m_srList
		// holds it, so sprites supplied by ResManager are left alone; on the second vote round the
		// earlier 4.png sprite is removed from the list and destroyed before the new one goes in.
		// A failed load (null) keeps the current sprite.
		LoadOrReplaceSpr(path, (sr) => {
			if (sr != null)
			{
				Sprite old = obj.GetComponent<Image>().sprite;
				if (m_srList.Remove(old))
				{
					Destroy(old.texture);
					Destroy(old);
				}
				m_srList.Add(sr);
				obj.GetComponent<Image>().sprite = sr;
			}
		});
	}
	/// <summary>
	/// 底部展示
	/// </summary>
	/// <param name="path"></param>
	/// <param name="obj"></param>
	private void LoadViewSprToController(string path,GameObject obj,System.Action cb = null)
	{
		// Sets a SpriteRenderer's sprite and records it for OnDestroy. The previous sprite is not
		// released here, and cb runs only when the load succeeded.
		LoadOrReplaceSpr(path, (sr) => {
			if (sr != null)
			{
				m_srList.Add(sr);
				obj.GetComponent<SpriteRenderer>().sprite = sr;
				if(cb != null)
					cb();
			}
		});
	}
	/// <param name="url"></param>
	/// <param name="callBack"></param>
	/// <returns></returns>
	private IEnumerator LoadSpriteAndReplace(string url, System.Action<Sprite> callBack)
	{
		// The URL is streamingAssetPath followed by the relative path, loaded asynchronously
		// through the WWW API.
		WWW www = new WWW(ResManager.streamingAssetPath + url);
		yield return www;
		if(www.isDone)
		{
			if(string.IsNullOrEmpty(www.error))
			{
				// Each call creates a new texture with wrap mode Clamp, and a sprite covering the
				// whole texture with its pivot at the centre and 100 pixels per unit.
				Texture2D texture = www.textureNonReadable;
				texture.wrapMode = TextureWrapMode.Clamp;
				Sprite spr = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100f);
				// The texture is named after its URL.
				texture.name = url;
				if (callBack != null)
					callBack(spr);
			}
			else
			{
				// On a load error the callback receives null, which both callers ignore.
				if (callBack != null)
					callBack(null);
			}
		}		
		// The request is disposed in every case, after the callback has already run.
		www.Dispose();
		www = null;
	}

	/// <summary>
	/// The coroutine runs on this component, so a load still pending when the object is destroyed
	/// never calls back.
	/// </summary>
	public void LoadOrReplaceSpr(string url,System.Action<Sprite> callBack = null)
	{
		StartCoroutine(LoadSpriteAndReplace(url,callBack));
	}
	
	/// <summary>
	/// The button slides 60 local units along x with an InBack ease; only after the slide do the
	/// panels hide and the finish state pick the next step. buttonFinish is disabled at once, while
	/// the slide is still running.
	/// </summary>
	public override void OnClickFinish()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");

		buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack).OnComplete(delegate() 
			{
				HideFirSelect();
				HideFinishBtn();
				if (m_lv6FinishType == Lv6FinishType.Part1)
				{
					maskObj.SetActive(true);
					// Stops any tween still running on the panel, such as OnYesClick's shrink,
					// before it pops to 0.9 scale.
					PfObj.transform.DOKill();
					AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop");
					PfObj.transform.DOScale(Vector3.one * 0.9f, 1).SetEase(Ease.OutBack).OnComplete(delegate() 
						{
							PfObj.transform.Find("yesObj").DOScale(Vector3.one, 0.5f);
							m_lv6FinishType = Lv6FinishType.Part2;
						});
				}	
				else if (m_lv6FinishType == Lv6FinishType.Part2)
				{
					RoleJfController.CreateAlert().Show(null);
				}		
			});
		buttonFinish.enabled = false;
	}

	/// <summary>
	/// Styles every Image under rtf that GetComponentsInChildren returns (active ones only, by
	/// default). Images named bg get ring3, images named selectd get ring4, and images named Icon
	/// get a picture chosen by their parent's name. Every image is then set to its native size,
	/// matched or not.
	/// </summary>
	private void LoadIconByUI(RectTransform rtf,string path)
	{
		foreach (Image img in rtf.GetComponentsInChildren<Image>())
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
				string iconName = img.transform.parent.name;
				if (iconName.Contains("Item"))
				{
					// The number after the first underscore picks the file: a parent named Item_3
					// under chartlitIcons loads CTW0022/Icon/chartlit/chartlit_3.png. int.Parse
					// throws if that suffix is not an integer.
					int index = int.Parse(iconName.Substring(iconName.IndexOf("_") + 1));
					string iconUrl = path + index + ".png";
					img.sprite = ResManager.Instance.GetAsset(iconUrl, ResManager.AssetPath.StreamingAssets).sprite;
				}
				else
				{
					// An Icon whose parent name lacks "Item" gets the reset picture.
					img.sprite = ResManager.Instance.GetAsset("CTW0022/UI/reset.png", ResManager.AssetPath.StreamingAssets).sprite;
				}
			}
			img.SetNativeSize();
		}
	}
	/// <summary>
	/// 解锁內容
	/// </summary>
	public void UnlockContents()
	{
		// Passing true includes inactive buttons, so hidden icons are unlocked too.
		foreach (ToolIconButton tib in chartlitIcons.GetComponentsInChildren<ToolIconButton>(true))
		{
			tib.Unlock();
		}
		foreach (ToolIconButton tib in decorationIcons.GetComponentsInChildren<ToolIconButton>(true))
		{
			tib.Unlock();
		}
		foreach (ToolIconButton tib in shoelaceIcons.GetComponentsInChildren<ToolIconButton>(true))
		{
			tib.Unlock();
		}
		foreach (ToolIconButton tib in shoesIcons.GetComponentsInChildren<ToolIconButton>(true))
		{
			tib.Unlock();
		}
		foreach (ToolIconButton tib in wheelsIcons.GetComponentsInChildren<ToolIconButton>(true))
		{
			tib.Unlock();
		}
	}
	public void UnlockLevels()
	{
	}

	/// <summary>
	/// 选择配置item
	/// </summary>
	public void OnChartlitSelect()
	{
		// JudgeFinish runs before m_type changes, so it marks the category that was open before.
		// Opening Chartlit and then Decoration marks Chartlit; on the first choice m_type is None
		// and nothing is marked.
		JudgeFinish();
		m_type = Lv6Type.Chartlit;
		ShowSecSelect(chartlitIcons);
	}

	public void OnDecorationSelect()
	{
		JudgeFinish();
		m_type = Lv6Type.Decoration;
		ShowSecSelect(decorationIcons);
	}

	public void OnShoelaceSelect()
	{
		JudgeFinish();
		m_type = Lv6Type.Shoelace;
		ShowSecSelect(shoelaceIcons);
	}

	public void OnShoesSelect()
	{
		JudgeFinish();
		m_type = Lv6Type.Shoes;
		ShowSecSelect(shoesIcons);
	}

	public void OnWheelsSelect()
	{
		JudgeFinish();
		m_type = Lv6Type.Wheels;
		ShowSecSelect(wheelsIcons);
	}

	/// <summary>
	/// Slides the second panel to x 0, then the first panel to x 465, each over 0.75 s, and marks
	/// the current category when both slides have finished.
	/// </summary>
	public void BackFirSelectByLv6()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		secSelectTrans.DOKill();
		secSelectTrans.DOAnchorPosX(0, 0.75f).SetEase(Ease.OutCubic).OnComplete(delegate(){
			firSelectTrans.DOKill();
			firSelectTrans.DOAnchorPosX(465, 0.75f).SetEase(Ease.OutCubic).OnComplete(delegate(){
				JudgeFinish();
			});
		});
	}
	/// <summary>
	/// 判断完成
	/// </summary>
	private void JudgeFinish()
	{
		// Lv6Type.None matches no case, so nothing is marked. A category already marked is
		// skipped, so its sound plays only once.
		switch (m_type)
		{
			case Lv6Type.Chartlit:
				if(!chartlitDoneObj.activeSelf)
				{
					chartlitDoneObj.SetActive(true);
					AudioManager.Instance.PlaySoundEffect("Tools/gou");
				}
				break;
			case Lv6Type.Decoration:
				if(!decorationDoneObj.activeSelf)
				{
					decorationDoneObj.SetActive(true);
					AudioManager.Instance.PlaySoundEffect("Tools/gou");
				}
				break;
			case Lv6Type.Shoelace:
				if(!shoelaceDoneObj.activeSelf)
				{
					shoelaceDoneObj.SetActive(true);
					AudioManager.Instance.PlaySoundEffect("Tools/gou");
				}
				break;
			case Lv6Type.Shoes:
				if(!shoesDoneObj.activeSelf)
				{
					shoesDoneObj.SetActive(true);
					AudioManager.Instance.PlaySoundEffect("Tools/gou");
				}
				break;
			case Lv6Type.Wheels:
				if(!wheelsDoneObj.activeSelf)
				{
					wheelsDoneObj.SetActive(true);
					AudioManager.Instance.PlaySoundEffect("Tools/gou");
				}
				break;
		}

		// All five marks are needed; then the state becomes Part1 and the finish button is shown.
		if (chartlitDoneObj.activeSelf && decorationDoneObj.activeSelf && shoelaceDoneObj.activeSelf && shoesDoneObj.activeSelf && wheelsDoneObj.activeSelf)
		{
			m_lv6FinishType = Lv6FinishType.Part1;
			ShowFinishBtn();
		}
	}


//========================================新手引导=========================================================
	/// <summary>
	/// 新手引导lv6
	/// </summary>
	public void Lv6Guid1(System.Action cb = null)
	{
		// The character is created and set up only once; later calls reuse it.
		if (null == _ashlyTrans)
		{
			_ashlyTrans = CloneShowDialog("ani1", Vector2.zero);
			SetCaracterInfo(_ashlyTrans, "CTW0022/ani1", "022_girl_breath",1f, new Vector2(-175, -953));
			_ashlyTrans.gameObject.SetActive(false);
		}
		_ashlyTrans.gameObject.SetActive(true);
		SetTxtInfo(_ashlyTrans,"Wow, there's so many pretty\nroller skates here. I\nwanna show off my roller\nskates here.",new Vector2(-78,80));
		SetDialogInfo(_ashlyTrans, new Vector2(100f, 100f), new Vector2(-82, 107), new Vector2(-82, 49), new Vector2(-204, 49), true);
		ShowCaracter(_ashlyTrans,delegate()
			{
				_ashlyTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_saktes");
				AudioManager.Instance.PlaySoundEffect("VO/3 - guide/(skates)Wow, there's so many pretty roller skates here. I wanna show off my roller skates here");
				ScaleDialogOnly(_ashlyTrans,true);
			});

		// Both delays are scheduled here, at call time, not inside the ShowCaracter callback. The
		// dialog closes at 5.67 s and cb runs half a second later.
		AfterTime(5.67f, delegate()
			{
				ScaleDialogOnly(_ashlyTrans, false);
			});
		AfterTime(6.17f, delegate()
			{
				if (cb != null)
					cb();
			});
	}

	/// <summary>
	/// _ashlyTrans must be set by now, either by Lv6Guid1 or in the inspector; when it is null this
	/// line throws.
	/// </summary>
	public void OverPlayCoatch()
	{
		hideObj1.SetActive(true);
		hideObj2.SetActive(true);
		hideObj3.SetActive(true);
		_ashlyTrans.gameObject.SetActive(false);
	}

//================================================底部===============================================
	/// <summary>
	/// 判断底部进度
	/// </summary>
	public void StarJudge()
	{
		// A star flies only on even counts: clicks 2, 4 and 6 each send one, and odd clicks only
		// count.
		m_curClickCount++;
		if(m_curClickCount % 2 == 0)
		{
			FlyStar(fromObj);
		}
	}
	/// <summary>
	/// 底部进度飞星星
	/// </summary>
	private void FlyStar(GameObject fromObj)
	{
		// The clone starts at zero scale at fromObj's anchor and grows to 2x in 0.2 s. It is then
		// reparented to toObj, shrinks back to 1x while spinning one full turn over 0.7 s, and
		// moves to m_toStarPos in 0.5 s, where it is destroyed and the progress grows.
		GameObject starObj = Instantiate(starCloneObj);
		starObj.transform.parent = fromObj.transform;
		starObj.transform.localScale = Vector3.zero;
		starObj.transform.localEulerAngles = Vector3.zero;
		starObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		starObj.transform.DOKill();
		fromObj.GetComponent<ParticleSystem>().Play();
		AudioManager.Instance.PlaySoundEffect("Tools/particle");
		starObj.transform.DOScale(Vector3.one * 2, 0.2f).OnComplete(delegate(){
			starObj.transform.parent = toObj.transform;
			starObj.transform.DOScale(Vector3.one, 0.7f);
			starObj.transform.DOLocalRotate(new Vector3(0, 0, -360), 0.7f, RotateMode.FastBeyond360);
			starObj.GetComponent<RectTransform>().DOAnchorPos(m_toStarPos, 0.5f).OnComplete(delegate(){
				Destroy(starObj);
				starObj = null;
				m_compeleteCur += m_compeleteAdd;
                // The value is clamped at 100: ten stars bring it from 0 to 100, and further stars
                // leave it there.
                if (m_compeleteCur >= ALLCOMPELETE)
				{
                    m_compeleteCur = ALLCOMPELETE;
					// m_star lets this screen add to GYMStar only once. The saved value is capped
					// at 3, so a saved 2 becomes 3 and a saved 3 stays 3.
					if(!m_star)
					{
						m_star = true;
						int star = PlayerPrefs.GetInt("GYMStar",0);
						star++;
						if(star >= 3)
						{
							star = 3;
						}
						PlayerPrefs.SetInt("GYMStar",star);
					}
								
				}
                // The bar receives the fraction, e.g. 30 / 100 = 0.3, and the label shows the raw
                // value "30".
                bar.SetProgressValue(0.1f, m_compeleteCur / ALLCOMPELETE);
                bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
			});
		});

	}
	/// <summary>
	/// 颁奖
	/// </summary>
	public void OnVoteClick()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		// _voteRound counts rounds from 1. After the third round it is 4, so later clicks only play
		// the sound.
		if(_voteRound > 3)
		{
			return;
		}
		// Both like buttons stay disabled through the whole chain, so a round cannot start twice;
		// they are enabled again only after the next pair has scaled back in.
		z1Obj.GetComponent<Button>().enabled = false;
		z2Obj.GetComponent<Button>().enabled = false;
		
		z1Obj.transform.DOScale(Vector3.zero, 0.5f).OnComplete(delegate()
			{
				z2Obj.transform.DOScale(Vector3.zero, 0.5f).OnComplete(delegate()
					{
						// The round number picks the star slot s1Obj, s2Obj or s3Obj, so _voteRound
						// must still hold the current round here. It is incremented only
						// afterwards.
						Transform starSlot = PfObj.transform.Find("StarObj/s" + _voteRound + "Obj");
						AudioManager.Instance.PlaySoundEffect("LVAll/Ding");
						starSlot.DOScale(Vector3.one, 1).OnComplete(delegate()
							{
								// Draws two distinct pictures numbered 1 to 10, as in PreLoad, for
								// the next round.
								int r1 = Random.Range(1, 11);
								int r2 = Random.Range(1, 11);
								while (r1 == r2) 
								{
									r2 = Random.Range(1, 11);
								}
								LoadSprToController("CTW0022/Lv6/" + r1 + ".png",PfObj.transform.Find("Dialog1Obj/img").gameObject);
								LoadSprToController("CTW0022/Lv6/" + r2 + ".png",PfObj.transform.Find("Dialog2Obj/img").gameObject);
								_voteRound++;
								// After round 3, _voteRound is 4 and the panel closes through
								// OnYesClick instead of showing the buttons again.
								if (_voteRound <= 3)
								{
									z1Obj.transform.DOScale(Vector3.one, 0.5f);
									z2Obj.transform.DOScale(Vector3.one, 0.5f).OnComplete(delegate()
										{
											z1Obj.GetComponent<Button>().enabled = true;
											z2Obj.GetComponent<Button>().enabled = true;
										});
								}
								else
								{
									OnYesClick();
								}
							});
					});
			});
	}

	/// <summary>
	/// Called from the yes button or after the last vote round. It shrinks the award panel over 1
	/// s, hides the mask, then loads a random picture into ottObj and bounces it in with sound and
	/// particles once the load succeeds.
	/// </summary>
	public void OnYesClick()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		PfObj.transform.Find("yesObj").GetComponent<Button>().enabled = false;
		PfObj.transform.DOScale(Vector3.zero, 1).OnComplete(delegate()
			{
				maskObj.SetActive(false);
				ottObj.transform.localScale = Vector3.zero;
				// Random.Range(1,4) gives 1, 2 or 3, so a1.png to a3.png.
				LoadViewSprToController("CTW0022/Lv6/a" + Random.Range(1,4) + ".png",ottObj,delegate() 
					{
						AudioManager.Instance.PlaySoundEffect("LVAll/Effect2");
						pps.Play();
						ottObj.transform.DOScale(Vector3.one, 1).SetEase(Ease.OutBounce).OnComplete(delegate()
							{
								
							});
					});	
				// This runs right after the panel shrinks, without waiting for the picture.
				// m_lv6FinishType is still Part2, so the next finish click shows the alert.
				ShowFinishBtn();
			});
	}

	
}
