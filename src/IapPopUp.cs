/*
 * A Unity in-app purchase popup: Awake starts asynchronous sprite loads from streaming assets for
 * every button, the background and the title, and hides the buttons at zero scale. Start waits
 * until those images have sprites, subscribes to PluginManager's purchase events, sets button
 * visibility from shopType and animates the panel in. Click handlers act only while the component
 * is enabled, which is switched off during transitions. They unlock directly in the editor;
 * elsewhere they check UnlockManager state and the network before calling
 * PluginManager.PurchaseById. Purchase and restore results go to the Unlock methods, which save
 * the unlock, broadcast Messenger events and, unless shopType is All, close the popup; OnDestroy
 * frees loaded sprites and unsubscribes.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class IapPopUp : MonoBehaviour
{

    /// <summary>
    /// Chooses which buttons InitBtns shows and whether a successful unlock closes the popup: every
    /// value except All closes it.
    /// </summary>
    public enum IapShopType
    {
        All = 0,
        Full_Level = 1,
        Full_Decora = 2,
        Full_Caracters = 3,
    }

    public IapShopType shopType;

    /// <summary>
    /// Shown by OnClickVideo when PluginManager reports no network.
    /// </summary>
    const string m_Alert = "The rewarding ads is not avaliable,please check your network settings & try again later.";


    /// <summary>
    /// m_tip1 is shown when the full version is already owned, m_tip2 when there is no network, and
    /// m_tip3 when the specific item is already owned.
    /// </summary>
    const string m_tip1 = "You've already purchased all items.";
    const string m_tip2 = "Network is NOT available.";
    const string m_tip3 = "You've already purchased this item.";
    const string m_tip4 = "Thank you for your purchase.";
    const string m_tip5 = "Purchase failed.";
    const string m_tip6 = "Your purchase was canceled. No purchase was made and your account was not charged.";
    const string m_tip7 = "Purchase not ready.";
    const string m_tip8 = "We have detected a problem restoring your purchases. No purchases were restored. Please check your device settings and storage and try again later.";

    public Button btnFullVersion;
    public Button btnAllLevel;
    public Button btnAllContent;
    public Button btnNoAds;
    public Button btnRestore;
    public Button btnClose;
    public Button btnStore;

    /// <summary>
    /// Each path is appended to ResManager.streamingAssetPath, and BindController loads it into the
    /// Image on the matching object.
    /// </summary>
    public string fullVersionPath;
    public string storePath;
    public string allLevelPath;
    public string allContentPath;
    public string noAdsPath;
    public string bgPath;
    public string closePath;
    public string restorePath;
    public string maskPath;
    public string titlePath;

    public Image titleImg;
    public GameObject bgObj;

    /// <summary>
    /// Set by SetVideoUnlockCallback; OnClickVideo does nothing while this is null or empty.
    /// </summary>
    string m_videoId;

    public Image mask;
    public RectTransform container;

    /// <summary>
    /// Run once after OnUnlocked's fade finishes, then cleared.
    /// </summary>
    Action callBack;

    /// <summary>
    /// Collects every sprite made by the loader so OnDestroy can destroy it and its texture.
    /// </summary>
    List<Sprite> srList;
    /// <summary>
    /// Captured in Start and written back to AudioManager in OnUnlocked.
    /// </summary>
    float m_Vol = 1f;

    /// <summary>
    /// Starts one load coroutine per target. The loads run concurrently and may finish in any
    /// order, so readiness is judged by polling JudgeLoadIsCompelete, not by counting callbacks.
    /// </summary>
    private void BindController()
    {
        LoadSprToController(fullVersionPath, btnFullVersion.gameObject);
        LoadSprToController(allLevelPath, btnAllLevel.gameObject);
        LoadSprToController(allContentPath, btnAllContent.gameObject);
        LoadSprToController(noAdsPath, btnNoAds.gameObject);
        LoadSprToController(closePath, btnClose.gameObject);
        LoadSprToController(restorePath, btnRestore.gameObject);
        // The store button is optional: its art loads only when a path is set, and the
        // completeness check skips it when the button is null or has no path.
        if (!string.IsNullOrEmpty(storePath))
        {
            LoadSprToController(storePath, btnStore.gameObject);
        }
        LoadSprToController(bgPath, bgObj);
        LoadSprToController(titlePath, titleImg.gameObject);
    }

    /// <summary>
    /// The list must exist before BindController runs, because the load callbacks add to it.
    /// </summary>
    private void PreLoad()
    {
        srList = new List<Sprite>();
        srList.Clear();
        BindController();
    }

    /// <summary>
    /// On a failed load the callback receives null, so the Image keeps whatever sprite it already
    /// had and nothing is added to srList.
    /// </summary>
    private void LoadSprToController(string path, GameObject obj)
    {
        LoadOrReplaceSpr(path, sr =>
       {
           {
               if (sr != null)
               {
                   srList.Add(sr);
                   obj.GetComponent<Image>().sprite = sr;
               }
           }
       });
    }

    /// <summary>
    /// Polled every frame by Start's WaitUntil. It returns true only when each required Image has a
    /// non-null sprite, and a sprite already set on the object counts the same as a loaded one.
    /// </summary>
    private bool JudgeLoadIsCompelete()
    {
        if (btnFullVersion.GetComponent<Image>().sprite == null) return false;
        if (btnAllLevel.GetComponent<Image>().sprite == null) return false;
        if (btnAllContent.GetComponent<Image>().sprite == null) return false;
        if (btnNoAds.GetComponent<Image>().sprite == null) return false;
        if (btnClose.GetComponent<Image>().sprite == null) return false;
        if (btnRestore.GetComponent<Image>().sprite == null) return false;
        if (btnStore != null && !string.IsNullOrEmpty(storePath))
        {
            if (btnStore.GetComponent<Image>().sprite == null) return false;
        }
        if (titleImg.sprite == null) return false;
        return bgObj.GetComponent<Image>().sprite != null;
    }


    /// <summary>
    /// Yields until the WWW request finishes. On success it wraps the whole texture in a sprite
    /// with a centre pivot at 100 pixels per unit. For example, a 256x128 texture gives the rect
    /// (0, 0, 256, 128) and a sprite 2.56 by 1.28 units in size. On error it passes null, and the
    /// request is disposed in both cases.
    /// </summary>
    IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;

        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                var tempTexture = www.textureNonReadable;
                // Clamp stops the texture from wrapping, so pixels from the opposite edge are not
                // sampled at the sprite's borders.
                tempTexture.wrapMode = TextureWrapMode.Clamp;
                var tempSprite = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), Vector2.one * .5f, 100);
                tempTexture.name = url;
                if (callBack != null)
                {
                    callBack(tempSprite);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour. It stops if the GameObject is deactivated or
    /// destroyed, but it keeps running when only the component is disabled.
    /// </summary>
    public void LoadOrReplaceSpr(string url, Action<Sprite> callBack = null)
    {
        StartCoroutine(LoadSpriteAndReplace(url, callBack));
    }


    /// <summary>
    /// Runs before Start, so the loads are already in flight when Start begins waiting. The buttons
    /// start at zero scale so Start can pop them in, the container sits 950 units up, and the mask
    /// is fully transparent.
    /// </summary>
    void Awake()
    {
        PreLoad();
        if (btnFullVersion)
        {
            btnFullVersion.transform.localScale = Vector3.zero;
        }
        if (btnAllLevel)
        {
            btnAllLevel.transform.localScale = Vector3.zero;
        }
        if (btnAllContent)
        {
            btnAllContent.transform.localScale = Vector3.zero;
        }
        if (btnNoAds)
        {
            btnNoAds.transform.localScale = Vector3.zero;
        }
        if (btnRestore)
        {
            btnRestore.transform.localScale = Vector3.zero;
        }

        container.anchoredPosition = new Vector2(0, 950);
        mask.color = new Color(0, 0, 0, 0);
    }


    /// <summary>
    /// Runs as a coroutine; everything after the first yield waits until all images are ready.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitUntil(() => JudgeLoadIsCompelete());
        // Needs a Canvas on this GameObject.
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        m_Vol = AudioManager.Instance.volume;
        Messenger.DispatchEvent("EVENT_POPUP");
        // Subscribes only after loading, which is why OnDestroy's unsubscribe must tolerate
        // handlers that were never added; in C# removing an absent handler does nothing.
        AddIapListener();
        InitBtns();
        bool isFullVersion = UnlockManager.instance.GetUnlockFullVersion();

        // Blocks the click handlers during the intro. This coroutine keeps running because
        // disabling a component does not stop its coroutines.
        enabled = false;
        mask.DOFade(0.5f, 0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop", 1, 0.25f);
        // The container slides from y 950 to 0 over 0.75 s after a 0.2 s delay, so the buttons
        // start popping in about 0.95 s after loading completes.
        yield return container.DOAnchorPosY(0, 0.75f).SetEase(Ease.OutBack).SetDelay(0.2f).WaitForCompletion();
        // When the full version is not owned, this button then pulses between scale 1 and 0.95
        // indefinitely; Close calls DOKill to stop it.
        btnFullVersion.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            if (!isFullVersion)
                btnFullVersion.transform.DOScale(0.95f, 0.6f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        });
        // These tweens are not awaited, so clicks are accepted again while the remaining buttons
        // are still scaling up.
        if (btnAllContent)
            btnAllContent.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f);
        if (btnAllLevel)
            btnAllLevel.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f);
        if (btnRestore)
            btnRestore.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetDelay(0.2f);
        if (btnNoAds)
            btnNoAds.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetDelay(0.2f);

        enabled = true;
        // Drag stays off while the popup is open; every closing path turns it back on.
        GameManager.Instance.canDrag = false;
    }


    /// <summary>
    /// All leaves the active states as set on the objects, and Full_Caracters hides both the
    /// content and level buttons. Ownership is not consulted here.
    /// </summary>
    void InitBtns()
    {
        switch (shopType)
        {
            case IapShopType.All:
                break;
            case IapShopType.Full_Decora:
                btnAllContent.gameObject.SetActive(true);
                btnAllLevel.gameObject.SetActive(false);
                break;
            case IapShopType.Full_Level:
                btnAllContent.gameObject.SetActive(false);
                btnAllLevel.gameObject.SetActive(true);
                break;
            case IapShopType.Full_Caracters:
                btnAllContent.gameObject.SetActive(false);
                btnAllLevel.gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// In the editor the unlock is applied without the store. On device, ownership is checked
    /// first, then the network, and only then is the purchase requested. The result arrives later
    /// through OnPurchaseSuccess.
    /// </summary>
    public void OnClickGetFullVersion()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            if (Application.isEditor)
            {
                UnlockedFullVersion();
            }
            else
            {
                if (UnlockManager.instance.GetUnlockFullVersion())
                {
                    PluginManager.Instance.internalSDk.popAlertDialog(m_tip1);
                }
                else
                {
                    if (PluginManager.netAvailable)
                    {
                        PluginManager.Instance.PurchaseById(UnlockManager.full_version);
                    }
                    else
                    {
                        PluginManager.Instance.internalSDk.popAlertDialog(m_tip2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Owning the full version takes precedence, so a full-version owner gets m_tip1 rather than
    /// m_tip3.
    /// </summary>
    public void OnClickGetAllContent()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            if (Application.isEditor)
            {
                UnlockAllContent();
            }
            else
            {
                if (UnlockManager.instance.GetUnlockFullVersion())
                {
                    PluginManager.Instance.internalSDk.popAlertDialog(m_tip1);
                }
                else if (UnlockManager.instance.GetUnlockAllContent())
                {
                    PluginManager.Instance.internalSDk.popAlertDialog(m_tip3);
                }
                else
                {
                    if (PluginManager.netAvailable)
                    {
                        PluginManager.Instance.PurchaseById(UnlockManager.all_content);
                    }
                    else
                    {
                        PluginManager.Instance.internalSDk.popAlertDialog(m_tip2);
                    }
                }
            }
        }
    }

    public void OnClickGetAllLevel()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            if (Application.isEditor)
            {
                UnlockAllLevel();
            }
            else
            {
                if (UnlockManager.instance.GetUnlockFullVersion())
                {
                    PluginManager.Instance.internalSDk.popAlertDialog(m_tip1);
                }
                else if (UnlockManager.instance.GetUnlockAllLevel())
                {
                    PluginManager.Instance.internalSDk.popAlertDialog(m_tip3);
                }
                else
                {
                    if (PluginManager.netAvailable)
                    {
                        PluginManager.Instance.PurchaseById(UnlockManager.all_level);
                    }
                    else
                    {
                        PluginManager.Instance.internalSDk.popAlertDialog(m_tip2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ownership here is read from PluginManager.IsAdRemovedByIAP rather than from UnlockManager.
    /// </summary>
    public void OnClickGetNoAds()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            if (Application.isEditor)
            {
                UnlockNoAds();
            }
            else
            {
                if (UnlockManager.instance.GetUnlockFullVersion())
                {
                    PluginManager.Instance.internalSDk.popAlertDialog(m_tip1);
                }
                else if (PluginManager.Instance.IsAdRemovedByIAP)
                {
                    PluginManager.Instance.internalSDk.popAlertDialog(m_tip3);
                }
                else
                {
                    if (PluginManager.netAvailable)
                    {
                        PluginManager.Instance.PurchaseById(UnlockManager.no_ads);
                    }
                    else
                    {
                        PluginManager.Instance.internalSDk.popAlertDialog(m_tip2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike the purchase buttons, this has no editor shortcut. The restored ids come back through
    /// OnRestoreQuerySuccess.
    /// </summary>
    public void OnClickRestore()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");

            if (UnlockManager.instance.GetUnlockFullVersion())
            {

                PluginManager.Instance.internalSDk.popAlertDialog(m_tip1);
            }
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.RestoreAllPurchases();
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog(m_tip2);
            }
        }
    }

    /// <summary>
    /// Must be called before OnClickVideo can do anything, since that handler needs a non-empty id.
    /// </summary>
    public void SetVideoUnlockCallback(string id, Action callBack)
    {
        this.callBack = callBack;
        m_videoId = id;
    }

    public void OnClickVideo()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");

            if (!string.IsNullOrEmpty(m_videoId))
            {
                if (Application.isEditor)
                {
                    OnUnlocked();
                }
                else
                {
                    if (PluginManager.netAvailable)
                    {
                        // The reward handler is subscribed only when the ad call returns true, so
                        // when it returns false no unlock can follow.
                        if (PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady())
                        {
                            PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
                        }
                    }
                    else
                    {
                        PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribes before unlocking, so each subscription unlocks at most once.
    /// </summary>
    private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        RemoveAllVideoListeners();
        OnUnlocked();
    }

    #region video
    private void RemoveAllVideoListeners()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
    }
    #endregion

    /// <summary>
    /// Shrinks the container and fades the mask. When the fade completes it restores the volume,
    /// dispatches the close event and re-enables dragging. Unity defers Destroy to the end of the
    /// frame, so the lines after it in the lambda still run, including the callback.
    /// </summary>
    void OnUnlocked()
    {
        enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_close");
        container.DOScale(0, 0.5f).SetEase(Ease.InBack);
        mask.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            AudioManager.Instance.volume = m_Vol;
            Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
            Destroy(this.gameObject);
            GameManager.Instance.canDrag = true;
            if (callBack != null)
            {
                callBack();
            }

            callBack = null;
        });
    }
    /// <summary>
    /// After the fade, a new popup is created from the Resources prefab IapPopUp under the object
    /// tagged Canvas. It gets sorting layer Bear, order 60, and this popup is destroyed.
    /// </summary>
    public void OnClickStore()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            enabled = false;
            container.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
            mask.DOFade(0, 0.3f).SetDelay(0.4f).OnComplete(() =>
            {
                Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
                var storeWin = Instantiate(Resources.Load<Transform>("IapPopUp"));
                storeWin.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
                storeWin.localScale = Vector3.one;
                storeWin.localPosition = Vector3.zero;
                var canvas = storeWin.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.sortingLayerName = "Bear";
                    canvas.sortingOrder = 60;
                }
                Destroy(gameObject);
            });


        }

    }
    public void OnClickClose()
    {
        if (enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_shop_close");
            Close();
        }
    }
    /// <summary>
    /// The All layout staggers the buttons out, then the container's child named Bg, and fades the
    /// mask with a 1.0 s delay, ending about 1.3 s after the call. Other layouts shrink the whole
    /// container and fade after 0.4 s.
    /// </summary>
    void Close()
    {
        RemoveAllVideoListeners();
        enabled = false;
        if (shopType == IapShopType.All)
        {
            if (btnFullVersion)
            {
                // Kills the looping pulse first; otherwise it would keep fighting the scale-down
                // tween.
                btnFullVersion.transform.DOKill();
                btnFullVersion.transform.DOScale(0, 0.5f).SetEase(Ease.InBack);
            }
            if (btnAllContent)
            {
                btnAllContent.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(0.1f);
            }
            if (btnAllLevel)
            {
                btnAllLevel.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(0.1f);
            }
            if (btnRestore)
            {
                btnRestore.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(0.2f);
            }
            if (btnNoAds)
            {
                btnNoAds.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(0.2f);
            }
            // Requires a direct child named Bg under the container.
            container.transform.Find("Bg").transform.DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(0.3f);
            mask.DOFade(0, 0.3f).SetDelay(1.0f).OnComplete(() =>
            {
                Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
                Destroy(gameObject);
                GameManager.Instance.canDrag = true;
            });
        }
        else
        {
            container.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
            mask.DOFade(0, 0.3f).SetDelay(0.4f).OnComplete(() =>
            {
                Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
                Destroy(gameObject);

                GameManager.Instance.canDrag = true;
            });

        }
    }

    void OnDestroy()
    {
        // Sprites built with Sprite.Create and their loaded textures are not released with the
        // object, so every loaded sprite and its texture is destroyed here. Sprites added to the
        // list after this point are not covered.
        foreach (var sr in srList)
        {
            if (sr != null)
            {
                DestroyImmediate(sr.texture);
                DestroyImmediate(sr);
            }
        }
        // Stops PluginManager events from reaching this popup after it is gone.
        RemoveIapListener();
        RemoveAllVideoListeners();
    }



    #region IAP
    private void AddIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    }

    private void RemoveIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;

    }

    /// <summary>
    /// Compares ids by exact string equality; an id matching none of the four products is ignored.
    /// </summary>
    private void OnPurchaseSuccess(string iapId)
    {

        if (iapId.Equals(UnlockManager.full_version))
        {
            UnlockedFullVersion();
        }
        else if (iapId.Equals(UnlockManager.all_content))
        {
            UnlockAllContent();

        }
        else if (iapId.Equals(UnlockManager.all_level))
        {
            UnlockAllLevel();
        }
        else if (iapId.Equals(UnlockManager.no_ads))
        {
            UnlockNoAds();
        }
    }

    private void OnPurchaseFailed(string iapId)
    {
    }

    private void OnPurchaseCancelled(string iapId)
    {
    }

    private void OnRestoreFailed(string iapId)
    {

    }

    /// <summary>
    /// Null or empty input does nothing. A full_version id stops the loop, since that unlock covers
    /// the rest. For example, [no_ads, full_version, all_level] runs UnlockNoAds, then
    /// UnlockedFullVersion, and never reaches all_level.
    /// </summary>
    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                var ip = iapIds[i];

                if (ip.Equals(UnlockManager.full_version))
                {
                    UnlockedFullVersion();
                    break;
                }
                else if (ip.Equals(UnlockManager.all_content))
                {
                    UnlockAllContent();
                }
                else if (ip.Equals(UnlockManager.all_level))
                {
                    UnlockAllLevel();
                }
                else if (ip.Equals(UnlockManager.no_ads))
                {
                    UnlockNoAds();
                }
            }
        }
    }
    /// <summary>
    /// Shows the block layer while a store request is in progress; OnProductRequestEnd removes it
    /// with a 0.5 argument.
    /// </summary>
    private void OnProductRequestBegin()
    {
        BlockLayer.Show("BlockLayer");
    }

    private void OnProductRequestEnd()
    {
        BlockLayer.Remove(0.5f);
    }

    private void OnProductsNotReady()
    {

    }
    /// <summary>
    /// Saves and broadcasts only on the first unlock, and also marks ads as removed. InitBtns and,
    /// for non-All layouts, Close run even when the full version was already owned.
    /// </summary>
    private void UnlockedFullVersion()
    {
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            UnlockManager.instance.SaveUnlockFullVersion();
            PluginManager.Instance.IsAdRemovedByIAP = true;
            Messenger.DispatchEvent("EVENT_UNLOCK_CONTENT");
            Messenger.DispatchEvent("EVENT_UNLOCK_LEVEL");
            Messenger.DispatchEvent("EVENT_UNLOCK_CARACTERS");
            Messenger.DispatchEvent("EVENT_UNLOCK_CANDYLV");
        }
        InitBtns();

        if (shopType != IapShopType.All)
        {
            Close();
        }
    }

    /// <summary>
    /// The save and the content event happen only once; the refresh and close rules match
    /// UnlockedFullVersion.
    /// </summary>
    private void UnlockAllContent()
    {
        if (!UnlockManager.instance.GetUnlockAllContent())
        {
            UnlockManager.instance.SaveUnlockAllContent();
            Messenger.DispatchEvent("EVENT_UNLOCK_CONTENT");
        }
        InitBtns();
        if (shopType != IapShopType.All)
        {
            Close();
        }
    }

    /// <summary>
    /// Besides the level event, this also dispatches EVENT_UNLOCK_CANDYLV, as the full-version
    /// unlock does.
    /// </summary>
    private void UnlockAllLevel()
    {
        if (!UnlockManager.instance.GetUnlockAllLevel())
        {
            UnlockManager.instance.SaveUnlockAllLevel();
            Messenger.DispatchEvent("EVENT_UNLOCK_LEVEL");
            Messenger.DispatchEvent("EVENT_UNLOCK_CANDYLV");
        }
        InitBtns();
        if (shopType != IapShopType.All)
        {
            Close();
        }
    }

    /// <summary>
    /// Sets the flag unconditionally and never closes the popup, whatever the shopType.
    /// </summary>
    private void UnlockNoAds()
    {
        PluginManager.Instance.IsAdRemovedByIAP = true;
        InitBtns();
    }

    #endregion
}
