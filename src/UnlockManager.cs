using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent unlock state, kept in PlayerPrefs: the purchased products, the map scenes unlocked
/// by a watched video, and whether the player rated the app. The product ids are the store ids
/// passed to PluginManager.PurchaseById and compared with its purchase and restore results.
/// </summary>
public class UnlockManager
{
    public static readonly string full_version = "full_version";
    public static readonly string all_content = "all_content";
    public static readonly string all_level = "all_level";
    public static readonly string no_ads = "no_ads";

    private const string KEY_FULL_VERSION = "UnlockFullVersion";
    private const string KEY_ALL_CONTENT = "UnlockAllContent";
    // The map reads this key to show every opened level as unlocked.
    private const string KEY_ALL_LEVEL = "CandyLv";
    private const string KEY_RATE_USED = "RateUsed";
    private const string KEY_SCENE_PREFIX = "UnlockScene_";
    private const string KEY_ICON_PREFIX = "UnlockIcon_";
    private const string KEY_ICON_LV_PREFIX = "UnlockIconLv_";

    private static UnlockManager m_instance;
    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }

    public bool GetUnlockFullVersion()
    {
        return PlayerPrefs.GetInt(KEY_FULL_VERSION, 0) == 1;
    }

    public bool GetUnlockAllContent()
    {
        return PlayerPrefs.GetInt(KEY_ALL_CONTENT, 0) == 1;
    }

    public bool GetUnlockAllLevel()
    {
        return PlayerPrefs.GetInt(KEY_ALL_LEVEL, 0) == 1;
    }

    // The Save* unlocks are called only after the store has confirmed a purchase or a restore.
    /// <summary>
    /// The full version covers every other product, levels included.
    /// </summary>
    public void SaveUnlockFullVersion()
    {
        Save(KEY_FULL_VERSION);
        Save(KEY_ALL_LEVEL);
    }

    public void SaveUnlockAllContent()
    {
        Save(KEY_ALL_CONTENT);
    }

    public void SaveUnlockAllLevel()
    {
        Save(KEY_ALL_LEVEL);
    }

    public void SaveRateused()
    {
        Save(KEY_RATE_USED);
    }

    /// <summary>
    /// A map scene ("lv2".."lv6") is open once unlocked by a watched video, or when all levels or
    /// the full version were bought.
    /// </summary>
    public bool GetMapSceneUnlockStatus(string sceneId)
    {
        return PlayerPrefs.GetInt(KEY_SCENE_PREFIX + sceneId, 0) == 1 || GetUnlockAllLevel() || GetUnlockFullVersion();
    }

    public void SaveMapSceneUnlocked(string sceneId)
    {
        Save(KEY_SCENE_PREFIX + sceneId);
    }

    /// <summary>
    /// A tool icon is open once unlocked by itself (by its id), when the level it is in ("lv2" for
    /// scene Lv2) had its icons unlocked, or when all content or the full version were bought.
    /// </summary>
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        string lv = SceneManager.GetActiveScene().name.ToLower();
        return PlayerPrefs.GetInt(KEY_ICON_PREFIX + icon.id, 0) == 1 || PlayerPrefs.GetInt(KEY_ICON_LV_PREFIX + lv, 0) == 1
            || GetUnlockAllContent() || GetUnlockFullVersion();
    }

    public void SaveSideIconUnlock(ToolIconButton icon)
    {
        Save(KEY_ICON_PREFIX + icon.id);
    }

    /// <summary>
    /// Unlocks every tool icon of a level ("lv2".."lv6") once its scene lock is passed.
    /// </summary>
    public void SaveSideIconUnlockByLv(string lv)
    {
        Save(KEY_ICON_LV_PREFIX + lv);
    }

    private void Save(string key)
    {
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }
}
