/*
 * Runs the level's on-screen layer. PreLoad binds child transforms and gives them sprites from
 * ResManager. The guide methods show character dialogs on timers, and the select methods open tool
 * panels and record which one is open. Completed steps can fly a star into a progress bar, adding
 * to a score capped at 100; reaching the cap awards one saved star per instance. The finish button
 * appears once all three done markers are active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class Lv1Ui : CommonUIManager
{
	/// <summary>
	/// Score at which the bar is full; m_compeleteCur is clamped to it.
	/// </summary>
	private const float ALLCOMPELETE = 100f;

	public GameObject hideObj1;
	public GameObject hideObj2;
	public GameObject hideObj3;

	Transform m_coathTrans;

	public GameObject starCloneObj;
	public GameObject toObj;
	Vector2 m_toStarPos;
	/// <summary>
	/// Accumulated score shown on the bar, raised by m_compeleteAdd (17) per star.
	/// </summary>
	float m_compeleteCur = 0f;
	/// <summary>
	/// Set when the score first reaches full, so GYMStar is raised at most once per instance.
	/// </summary>
	bool m_star;

	public ProgressBar bar;
	public GameObject fromObj;
	float m_compeleteAdd = 17f;

	public RectTransform hicons;
	public RectTransform hcicons;
	public RectTransform ticons;
	/// <summary>
	/// Counted by StarJudge; only even counts launch a star.
	/// </summary>
	public int m_curClickCount;

	/// <summary>
	/// Records which panel the last select method opened, and is read again by
	/// BackFirSelectByHairUp after the panel slides back.
	/// </summary>
	public HairUpType m_huType;
	public List<Image> hairColorImgList;
	public List<Image> hairSmallColorImgList;

	public GameObject HairDyeDoneObj;
	public GameObject HighLightsDoneObj;
	public GameObject HeadStyleDoneObj;

	public override void PreLoad()
	{
		// Must run first, because every sprite assignment below uses a transform that it finds.
		BindController();

		m_cameraTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/camera.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_mapTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/map.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_doneTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/yes.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_sTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_cStarTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/star1.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_sPBgTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt1.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_sPBarTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/jdt2.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_pBgTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/1.png",ResManager.AssetPath.StreamingAssets).sprite;
		m_pBarTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/2.png",ResManager.AssetPath.StreamingAssets).sprite;

		_dUpTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogUp.png",ResManager.AssetPath.StreamingAssets).sprite;
		_dDownTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogDown.png",ResManager.AssetPath.StreamingAssets).sprite;
		_dLeftTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogLeft.png",ResManager.AssetPath.StreamingAssets).sprite;
		_dRightTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/UI/dialogRight.png",ResManager.AssetPath.StreamingAssets).sprite;
	}

	void OnDestroy()
	{
		// Releases the assets ResManager has loaded when this UI is destroyed.
		ResManager.Instance.DisposeAll(false);
	}

	Transform m_pBgTrans;
	Transform m_pBarTrans;
	Transform m_sPBgTrans;
	Transform m_sPBarTrans;
	Transform m_sTrans;
    Transform m_cameraTrans;
	Transform m_mapTrans;
    Transform m_doneTrans;
	Transform m_cStarTrans;

	Transform _dUpTrans;
	Transform _dDownTrans;
	Transform _dLeftTrans;
	Transform _dRightTrans;

	public Transform _ashlyTrans;
	public Transform _carolTrans;

    public override void BindController()
	{
		m_pBgTrans = transform.Find("AnchorTop/Progress/BG");
		m_pBarTrans = transform.Find("AnchorTop/Progress/Bar");
		m_sPBgTrans = transform.Find("AnchorTop/ProgressObj/bgImage");
		m_sPBarTrans = transform.Find("AnchorTop/ProgressObj/bgImage/bar");
		m_sTrans = transform.Find("AnchorTop/ProgressObj/bgImage/star");
		m_cameraTrans = transform.Find("AnchorLetTop/BtnCamera");
		m_mapTrans = transform.Find("AnchorTopRight/Map");
		m_doneTrans = transform.Find("AnchorTopRight/DoneObj/Done");
		m_cStarTrans = transform.Find("AnchorCenter/star");
		_dUpTrans = transform.Find("Show/Dialog/Up");
		_dDownTrans = transform.Find("Show/Dialog/Down");
		_dLeftTrans = transform.Find("Show/Dialog/Left");
		_dRightTrans = transform.Find("Show/Dialog/Right");
	}

    public override void OnClickFinish()
    {
		AudioManager.Instance.PlaySoundEffect("UI/button_common",1f,0f,true);
        // Slides the button to local x 60 with an InBack ease over 0.5 seconds, then finishes the
        // level in the completion callback.
        buttonFinish.transform.DOLocalMoveX(60f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
        {
			HideFirSelect();
			// Raises the saved OpenLv to 2 only when it is lower, so a higher saved value is kept.
			if(PlayerPrefs.GetInt("OpenLv",1) < 2)
			{
				PlayerPrefs.SetInt("OpenLv",2);
			}
			RoleJfController.CreateAlert().Show(null);
			HideFinishBtn();
        });
		// Disabled at once so a second click cannot start another tween while the first is
		// running.
		buttonFinish.enabled = false;
    }

	public void Lv1Guid1(System.Action cb = null)
	{
		// The character clone is created once, hidden, and reused on later calls.
		if(null == _carolTrans)
		{
			_carolTrans = CloneShowDialog("ani3",Vector2.zero);
			SetCaracterInfo(_carolTrans,"CTW0022/ani3","022_girl_breath",1f,new Vector2(-175f,-953f),null);
			_carolTrans.gameObject.SetActive(false);
		}
		_carolTrans.gameObject.SetActive(true);
		SetTxtInfo(_carolTrans,"Let's relax a little bit.",new Vector2(-78f,80f));
		SetDialogInfo(_carolTrans,new Vector2(100f,100f),new Vector2(-82f,107f),new Vector2(-82f,49f),new Vector2(-204f,49f),true);
		// The animation, voice line and dialog scale-in start only after the character has been
		// shown.
		ShowCaracter(_carolTrans,() => 
			{
				_carolTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_spa2");
				AudioManager.Instance.PlaySoundEffect("VO/3 - guide/(spa)Let's relax a little bit",1f,0f,true);
				ScaleDialogOnly(_carolTrans,true);
			});
		// Both timers count from this call: the dialog scales out at 2.67 seconds and the callback
		// fires at 3.17 seconds.
		AfterTime(2.67f,() =>
			{
				ScaleDialogOnly(_carolTrans,false);
			});
		AfterTime(3.17f,() =>
			{
				if(null != cb)
				{
					cb();
				}
			});
	}

	public void Lv1Guid2(System.Action cb = null)
	{
		// Same lazy, one-time creation as in Lv1Guid1, for a second character clone.
		if(null == _ashlyTrans)
		{
			_ashlyTrans = CloneShowDialog("ani1",Vector2.zero);
			SetCaracterInfo(_ashlyTrans,"CTW0022/ani1","022_girl_breath",1f,new Vector2(-175f,-953f),null);
			_ashlyTrans.gameObject.SetActive(false);
		}
		_ashlyTrans.gameObject.SetActive(true);
		SetTxtInfo(_ashlyTrans,"I got a lot of skin issues, \nhelp me fix them.",new Vector2(-78f,80f));
		SetDialogInfo(_ashlyTrans,new Vector2(100f,100f),new Vector2(-82f,107f),new Vector2(-82f,49f),new Vector2(-204f,49f),true);
		ShowCaracter(_ashlyTrans,() => 
			{
				_ashlyTrans.Find("Caracter/cObj").GetComponent<Animator>().Play("022_guide_spa");
				AudioManager.Instance.PlaySoundEffect("VO/3 - guide/(spa)I got a lot of skin issues, help me fix them",1f,0f,true);
				ScaleDialogOnly(_ashlyTrans,true);
			});
		// The timers count from this call, so the callback at 3.17 seconds runs before the dialog
		// scales out at 3.67 seconds.
		AfterTime(3.67f,() =>
			{
				ScaleDialogOnly(_ashlyTrans,false);
			});
		AfterTime(3.17f,() =>
			{
				if(null != cb)
				{
					cb();
				}
			});
	}

	public void OverPlayCoatch()
	{
		hideObj1.SetActive(true);
		hideObj2.SetActive(true);
		hideObj3.SetActive(true);
		// Expects both character fields to be non-null, either assigned in the inspector or
		// created by Lv1Guid1 and Lv1Guid2.
		_ashlyTrans.gameObject.SetActive(false);
		_carolTrans.gameObject.SetActive(false);
	}

	public void UnlockContents()
	{
		// Passing true includes inactive icons, so icons in hidden panels are unlocked too.
		foreach(var icon in hicons.GetComponentsInChildren<ToolIconButton>(true))
		{
			icon.Unlock();
		}
		foreach(var icon in hcicons.GetComponentsInChildren<ToolIconButton>(true))
		{
			icon.Unlock();
		}
		foreach(var icon in ticons.GetComponentsInChildren<ToolIconButton>(true))
		{
			icon.Unlock();
		}
	}

	public void UnlockLevels()
	{

	}


	public void OnHairStyleSelect()
	{
		// The panel type is stored before the panel opens, so the back action can tell which panel
		// it closed.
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
	/// Spawns a star on fromObj, flies it into the progress bar, adds to the score, updates the bar
	/// and then calls cb.
	/// </summary>
	void FlyStar(GameObject fromObj,System.Action cb = null)
	{
		var starObj = Instantiate(starCloneObj);
		// Assigning parent keeps the world position; the star then starts at zero scale on
		// fromObj's anchor.
		starObj.transform.parent = fromObj.transform;
		starObj.transform.localScale = Vector3.zero;
		starObj.transform.localEulerAngles = Vector3.zero;
		starObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		starObj.transform.DOKill();
		fromObj.GetComponent<ParticleSystem>().Play();
		AudioManager.Instance.PlaySoundEffect("Tools/particle",1f,0f,true);
		starObj.transform.DOScale(Vector3.one * 2f, 0.2f).OnComplete(delegate
			{
				// Reparented to toObj, so the anchored tween below moves it within toObj's space
				// toward m_toStarPos.
				starObj.transform.parent = toObj.transform;
				starObj.transform.DOScale(Vector3.one,0.7f);
				starObj.transform.DORotate(new Vector3(0f,0f,360f),0.5f,RotateMode.FastBeyond360);
				starObj.GetComponent<RectTransform>().DOAnchorPos(m_toStarPos,0.5f).OnComplete(delegate
					{
						Destroy(starObj);
						starObj = null;
						// Example: the score goes 17, 34, 51, 68, 85, then 102, which is clamped
						// to 100 on the sixth star.
						m_compeleteCur += m_compeleteAdd;
						if(m_compeleteCur >= ALLCOMPELETE)
						{
							m_compeleteCur = ALLCOMPELETE;
							if(!m_star)
							{
								m_star = true;
								// GYMStar rises by one for each full bar and never goes past 3.
								int curStar = PlayerPrefs.GetInt("GYMStar",0);
								curStar++;
								if(curStar >= 3)
								{
									curStar = 3;
								}
								PlayerPrefs.SetInt("GYMStar",curStar);
							}
						}
						// The bar takes a fraction from 0 to 1, so 34 / 100 gives 0.34, while the
						// text shows the raw score 34.
						bar.SetProgressValue(0.1f,m_compeleteCur / ALLCOMPELETE);
						bar.transform.Find("txt/cur").GetComponent<Text>().text = m_compeleteCur.ToString();
						if(null != cb)
						{
							cb();
						}
					});
			});
	}

	public void StarJudge()
	{
		m_curClickCount++;
		// Clicks 2, 4 and 6 launch a star; odd clicks do nothing.
		if(m_curClickCount % 2 == 0)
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

	public void ShowStarProgress(bool isShow,System.Action cb = null)
	{
		// The progress panel is the bar's parent; it slides to y -300 to show and back to y -150
		// to hide, taking 0.5 seconds each way.
		var progressObj = bar.transform.parent;
		if(isShow)
		{
			progressObj.GetComponent<RectTransform>().DOAnchorPosY(-300f,0.5f).OnComplete(delegate
				{
					if(null != cb)
					{
						cb();
					}
				});
		}
		else
		{
			progressObj.GetComponent<RectTransform>().DOAnchorPosY(-150f,0.5f).OnComplete(delegate
				{
					if(null != cb)
					{
						cb();
					}
				});
		}
	}

	/// <summary>
	/// Chains these steps: show the panel, fly one star, pause 0.5 seconds, hide the panel, then
	/// call cb.
	/// </summary>
	public void GOStar(System.Action cb = null)
	{
		ShowStarProgress(true,() =>
			{
				FlyStar(fromObj,() =>
					{
						AfterTime(0.5f,() =>
							{
								ShowStarProgress(false,() =>
									{
										if(null != cb)
										{
											cb();
										}
									});
							});
					});
			});
	}

	public void BackFirSelectByHairUp()
	{
        AudioManager.Instance.PlaySoundEffect("UI/button_common",1f,0f,true);
		// Stops any running tween on the panel before sliding it back to x 0.
		secSelectTrans.DOKill();
		secSelectTrans.DOAnchorPosX(0f, 0.75f).SetEase(Ease.OutCubic).OnComplete(delegate
			{
				if(m_huType == HairUpType.HeadStyle)
				{
				}
				if(m_huType == HairUpType.HighLights)
				{
				}
				if(m_huType == HairUpType.HairDye)
				{
				}

			});
	}

	public void AllCopmelete()
	{
		// The finish button appears only when all three done markers are active.
		if(HairDyeDoneObj.activeSelf && HighLightsDoneObj.activeSelf && HeadStyleDoneObj.activeSelf)
		{
			ShowFinishBtn();
		}
	}

	public void SetHICSprite(Sprite spr)
	{
		foreach(var image in hairColorImgList)
		{
			image.sprite = spr;
			// Each image resizes to the new sprite's native size.
			image.SetNativeSize();
		}
	}

	public void SetSmallHICSprite(Sprite spr)
	{
		foreach(var image in hairSmallColorImgList)
		{
			image.sprite = spr;
			// The small images keep a fixed 72 by 80 size instead of the sprite's own size.
			image.GetComponent<RectTransform>().sizeDelta = new Vector2(72f,80f);
		}
	}
}
