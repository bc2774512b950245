/*
 * Shows the second-stage rate prompt, using the same download-to-sprite steps for four images:
 * rate, not-now, background and text. Awake starts the loads. Start does not wait for them to
 * finish. It announces the popup and animates it in straight away, from zero scale back to
 * whatever scale the container had. The rate button reports the rating and leaves the popup open.
 * The single close button fades it out, destroys it and invokes OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RateUsPopUp2 : MonoBehaviour
{
	public GameObject rateUsObj;
	public GameObject notNowObj;
	public GameObject bgObj;
	public GameObject wordObj;

	public string rateUsPath;
	public string notNowPath;
	public string bgPath;
	public string wordPath;

	public Image mask;
    public Transform container;
	
	public Action OnClose;

	/// <summary>
	/// Filled by the load callbacks, and OnDestroy releases each entry.
	/// </summary>
	private List<Sprite> srList;

	private void BindController()
	{
		LoadSprToController(rateUsPath, rateUsObj);
		LoadSprToController(notNowPath, notNowObj);
		LoadSprToController(bgPath, bgObj);
		LoadSprToController(wordPath, wordObj);

	}

	void OnDestroy()
	{
		foreach (Sprite sr in srList)
		{
			if (sr != null)
			{
				DestroyImmediate(sr);
			}
		}
	}

	void PreLoad()
	{
		srList = new List<Sprite>();
		srList.Clear();
		BindController();
	}

	void LoadSprToController(string path,GameObject obj)
	{
		// A failed load passes null, and that Image then keeps its previous sprite.
		LoadOrReplaceSpr(path, (Sprite sr) => {
			if(sr != null)
			{
				srList.Add(sr);
				obj.GetComponent<Image>().sprite = sr;
			}
		});

	}

	bool JudgeLoadIsCompelete()
	{
		return rateUsObj.GetComponent<Image>().sprite != null
			&& notNowObj.GetComponent<Image>().sprite != null
			&& wordObj.GetComponent<Image>().sprite != null
			&& bgObj.GetComponent<Image>().sprite != null;
	}

	IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
	{
		WWW www = new WWW(ResManager.streamingAssetPath + url);
		// Suspends the coroutine until the request completes.
		yield return (www);

		if (www.isDone)
		{
			if (www.error == null || www.error.Length == 0)
			{
				Texture2D tex = www.textureNonReadable;
				tex.wrapMode = TextureWrapMode.Clamp;
				// Centre pivot at 100 pixels per unit: a 300×150 file gives a 3×1.5 unit sprite.
				Sprite texSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, PixelPerUnit);
				tex.name = url;
				if (callBack != null)
				{
					callBack(texSprite);
				}
			}
			else {
				if (callBack != null)
				{
					callBack(null);
				}

			}
		}
		www.Dispose();
	}
	const float PixelPerUnit = 100.0f;
	
	public void LoadOrReplaceSpr(string url, Action<Sprite> callBack = null)
	{
		StartCoroutine(LoadSpriteAndReplace(url, callBack));
	}

	void Awake()
	{
		PreLoad();
	}

	/// <summary>
	/// The animation begins without waiting for the downloads, so images can still be blank while
	/// the popup scales in.
	/// </summary>
	void Start()
	{
        Messenger.DispatchEvent("EVENT_POPUP");
        this.mask.color = new Color(0f, 0f, 0f, 0f);
        // Records the container's scale before zeroing it, so the scale-in returns to that size
        // instead of to one.
        Vector3 endScale = this.container.localScale;
        this.container.localScale = Vector3.zero;
		this.mask.DOFade(0.5f, 0.25f);
        // Starts 0.1 s after the mask begins fading and overshoots with OutBack before settling.
        this.container.DOScale(endScale, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

	public void OnClickRateUs()
	{
		if (enabled)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
			PluginManager.Instance.internalSDk.rateUs();
            UnlockManager.instance.SaveRateused();
            // Persists rateUsOk as 1. The popup is not closed here.
            PlayerPrefs.SetInt("rateUsOk", 1);
        }
	}

    public void OnClickClose()
	{
		if (enabled)
		{
			// Disabling the component makes both buttons ignore clicks while the exit animation
			// plays.
			enabled = false;
			AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
			this.container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
            // The fade ends at 0.6 s, after the 0.5 s scale-out, and only then is the popup
            // destroyed and OnClose called.
            this.mask.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
            {
                Destroy(gameObject);
                if (OnClose != null)
                {
                    OnClose();
                }
            });
        }
	}
}
