using System;
using UnityEngine;
using Plugins;
using cross_platform_api_ext;

/// <summary>
/// The game's side of the native services: ads, billing, sharing, the alert dialog and the rating page.
/// It forwards requests to them and turns their callbacks into the game's events. Plain C#
/// singleton, like GameManager.
/// </summary>
public class PluginManager
{
    private static PluginManager m_Instance;
    public static PluginManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PluginManager();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Purchases, restores and rewarded videos are tried only while this is true.
    /// </summary>
    public static bool netAvailable
    {
        get { return InternalSDK.networkAvailable; }
    }

    private AdsPlugin m_adsPlugin;
    public AdsPlugin adsPlugin
    {
        get { return m_adsPlugin; }
    }

    private InternalSDK m_internalSDk;
    public InternalSDK internalSDk
    {
        get { return m_internalSDk; }
    }

    private BillingPlugin m_billing;

    public event Action<AdType> OnAdsShowHandler;
    public event Action<AdType> OnAdsWillRemoveHandler;
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<string, int, bool> OnAdsRewardHandler;

    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;

    private PluginManager()
    {
        m_adsPlugin = new AdsPlugin();
        m_internalSDk = new InternalSDK();
        m_billing = BillingPlugin.Instance;

        m_adsPlugin.AdShown += type => { if (OnAdsShowHandler != null) OnAdsShowHandler((AdType)type); };
        m_adsPlugin.AdWillClose += type => { if (OnAdsWillRemoveHandler != null) OnAdsWillRemoveHandler((AdType)type); };
        m_adsPlugin.AdClosed += type => { if (OnAdsRemoveHandler != null) OnAdsRemoveHandler((AdType)type); };
        m_adsPlugin.Rewarded += (itemName, amount, isSkipped) => { if (OnAdsRewardHandler != null) OnAdsRewardHandler(itemName, amount, isSkipped); };

        m_billing.RequestStarted += () => { if (OnStartIapEvent != null) OnStartIapEvent(); };
        m_billing.RequestEnded += () => { if (OnEndIapEvent != null) OnEndIapEvent(); };
        m_billing.Purchased += iapId => { if (OnPurchaseSuccessEvent != null) OnPurchaseSuccessEvent(iapId); };
        m_billing.Restored += iapIds => { if (OnRestoreQuerySuccessEvent != null) OnRestoreQuerySuccessEvent(iapIds); };

        sharePlugin.ImageSaved += saved => { Action handler = saved ? OnImageSaveSuccessed : OnImageSaveFailed; if (handler != null) handler(); };
        sharePlugin.Shared += shared => { Action handler = shared ? OnShareDidSuccessed : OnShareDidFailed; if (handler != null) handler(); };
    }

    /// <summary>
    /// Set after a confirmed no-ads or full-version purchase; kept in PlayerPrefs.
    /// </summary>
    public bool IsAdRemovedByIAP
    {
        get { return PlayerPrefs.GetInt("IsAdRemovedByIAP", 0) == 1; }
        set
        {
            PlayerPrefs.SetInt("IsAdRemovedByIAP", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public void PurchaseById(string iapId)
    {
        m_billing.Purchase(iapId);
    }

    public void RestoreAllPurchases()
    {
        m_billing.Restore();
    }

    /// <summary>
    /// True when a rewarded video is showing (its reward comes through OnAdsRewardHandler).
    /// Otherwise the cross-promotion page is shown instead, which gives no reward.
    /// </summary>
    public bool ShowRewardAdOrShowCrossIfRewardNotReady()
    {
        if (m_adsPlugin.ShowRewardAd())
        {
            return true;
        }
        m_adsPlugin.ShowCrossPromo();
        return false;
    }

    public event Action OnImageSaveSuccessed;
    public event Action OnImageSaveFailed;
    public event Action OnShareDidSuccessed;
    public event Action OnShareDidFailed;

    public Action<bool, string> OnPermissionAction;

    public ShareControllerScript sharePlugin
    {
        get { return GameManager.Instance.sharePlugin; }
    }

    /// <summary>
    /// Asks for access to the photo album; the answer goes to OnPermissionAction.
    /// </summary>
    public void RequestPermission()
    {
        sharePlugin.RequestPermission((value, msg) => { if (OnPermissionAction != null) OnPermissionAction(value, msg); });
    }
}
