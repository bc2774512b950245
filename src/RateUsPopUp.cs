/*
 * Shows a rate prompt whose artwork is loaded at run time from streaming-assets files instead of
 * being built into the prefab. Awake starts one download coroutine for each of the five images and
 * hides the popup. Each finished download becomes a sprite on its Image and is recorded in srList.
 * Start waits until all five Images have sprites, then plays the open animation. The rate button
 * reports the rating and leaves the popup open. Both close buttons animate out, destroy the popup
 * and invoke OnClose, and OnClickClose also opens RateUsPopUp2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RateUsPopUp : MonoBehaviour
{
	public GameObject rateUsObj;
	public GameObject notNowObj;
	public GameObject closeObj;
	public GameObject bgObj;
	public GameObject wordObj;

	public string rateUsPath;
	public string notNowPath;
	public string closePath;
	public string bgPath;
	public string wordPath;

	public Image mask;
    public Transform container;
	
	public Action OnClose;

	/// <summary>
	/// Every sprite made by a finished load goes here so OnDestroy can free it and its texture.
	/// </summary>
	private List<Sprite> srList;

	private void BindController()
	{
		LoadSprToController(rateUsPath, rateUsObj);
		LoadSprToController(notNowPath, notNowObj);
		LoadSprToController(closePath, closeObj);
		LoadSprToController(bgPath, bgObj);
		LoadSprToController(wordPath, wordObj);

	}

	/// <summary>
	/// Sprites made by Sprite.Create and their loaded textures belong to this popup, so they are
	/// destroyed along with it.
	/// </summary>
	void OnDestroy()
	{
		foreach (Sprite sr in srList)
		{
			if (sr != null)
			{
				DestroyImmediate(sr.texture);
				DestroyImmediate(sr);
			}
		}
	}

	void PreLoad()
	{
		// The list has to exist before BindController starts the loads, because their callbacks
		// add to it.
		srList = new List<Sprite>();
		srList.Clear();
		BindController();
	}

	void LoadSprToController(string path,GameObject obj)
	{
		// The callback runs only after the download finishes, usually frames after Awake. A null
		// sprite means the request failed, and then the Image keeps whatever sprite it already
		// had.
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
		// Start's WaitUntil polls this every frame, so the popup appears only once all five Images
		// hold a sprite.
		return rateUsObj.GetComponent<Image>().sprite != null
			&& notNowObj.GetComponent<Image>().sprite != null
			&& closeObj.GetComponent<Image>().sprite != null
			&& wordObj.GetComponent<Image>().sprite != null
			&& bgObj.GetComponent<Image>().sprite != null;
	}

	IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
	{
		// The path is appended directly to the streaming-assets prefix, so it must carry any
		// separator it needs.
		WWW www = new WWW(ResManager.streamingAssetPath + url);
		// Yielding the request suspends the coroutine until the download has finished.
		yield return (www);

		if (www.isDone)
		{
			if (www.error == null || www.error.Length == 0)
			{
				Texture2D tex = www.textureNonReadable;
				// Clamp keeps pixels from the opposite edge from bleeding into the border when the
				// image is scaled.
				tex.wrapMode = TextureWrapMode.Clamp;
				// The sprite covers the whole texture, with its pivot at the centre and 100 pixels
				// per unit. For example, a 200×100 file becomes a sprite 2×1 units in size.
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
		// A transparent mask and a zero-scale container keep the popup invisible until Start
		// animates it in.
		this.mask.color = new Color(0f, 0f, 0f, 0f);
		this.container.localScale = Vector3.zero;
	}

	IEnumerator Start()
	{
		// Keeps the popup hidden (Awake zeroed the mask and the container) until every Image has
		// its sprite.
		yield return new WaitUntil(() => JudgeLoadIsCompelete());
        Messenger.DispatchEvent("EVENT_POPUP");
        this.mask.DOFade(0.5f, 0.25f);
        // The container grows to 0.95 rather than full size over one second, starting after 0.1 s,
        // and OutBack makes it overshoot briefly before settling.
        this.container.DOScale(Vector3.one*.95f, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

	public void OnClickRateUs()
	{
		// The close handlers clear enabled, so this guard ignores clicks made while the popup is
		// closing.
		if (enabled)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
			PluginManager.Instance.internalSDk.rateUs();
            UnlockManager.instance.SaveRateused();
            // The rating is also saved under rateUsOk as 1, and the popup stays open afterwards.
            PlayerPrefs.SetInt("rateUsOk", 1);
        }
	}

    public void OnClickClose()
	{
		if (enabled)
		{
			// Disabling the component first makes further clicks on any button do nothing during
			// the 0.6 s exit.
			enabled = false;
			AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
			this.container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
            // The mask fade runs from 0.3 s to 0.6 s, which ends after the 0.5 s scale-out, so the
            // callback fires only once both animations are done.
            this.mask.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
            {
                // Destroy takes effect at the end of the frame, so the rest of this delegate still
                // runs.
                Destroy(gameObject);
                // Loads the RateUsPopUp2 prefab from Resources and places it at the centre of the
                // object tagged Canvas at unit scale.
                RateUsPopUp2 r2 = Instantiate(Resources.Load<RateUsPopUp2>("RateUsPopUp2"));
                r2.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
                r2.transform.localScale = Vector3.one;
                r2.transform.localPosition = Vector3.zero;
                if (OnClose != null)
                {
                    OnClose();
                }
            });
        }
	}

	/// <summary>
	/// Closes the popup exactly as OnClickClose does, but without opening RateUsPopUp2.
	/// </summary>
	public void OnClickClose2()
	{
		if (enabled)
		{
			enabled = false;
			AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
			this.container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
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
