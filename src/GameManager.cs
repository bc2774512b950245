/*
 * Holds game-wide state in a lazily created singleton: public flags and counters, a share plugin
 * made on first use, and string keys for events sent through Messenger.
 */
using UnityEngine;
using cross_platform_api_ext;


public class GameManager {
	private static GameManager m_Instance;
    public static GameManager Instance
    {
        get
        {
            // Created on first access; the private field is set only here, so the same instance is
            // returned from then on.
            if (m_Instance == null)
            {
                m_Instance = new GameManager();
            }
            return GameManager.m_Instance;
        }
    }

    private ShareControllerScript m_sharePlugin;
    public ShareControllerScript sharePlugin
    {
        get
        {
            // The share target object name "Video" is set once, when the plugin is first created.
            if (m_sharePlugin == null)
            {
                m_sharePlugin = new ShareControllerScript();
                m_sharePlugin.SetGameObjectNameForShare("Video");
            }
            return m_sharePlugin;
        }
    }

	/// <summary>
	/// 上一次保存的物体变换值
	/// </summary>
	public float saveValue = 0f;

    public bool canClick = true;

    public bool canDrag = true;

    public bool isUp = false;

	public bool canRL = false;

    public int clickS = 1;

    public int myPage = 1;

    public bool isChangeCloth = false;

    public bool isUiChangeCloth = false;

    public GameObject savedBoy;

    public bool unlockStory = false;

    /// <summary>
    /// Each key's value equals its own name. GamePageManager listens for the first three unlock
    /// keys, and a message reaches a listener only when both sides use the same string.
    /// </summary>
    public const string EVENT_UNLOCK_CONTENT = "EVENT_UNLOCK_CONTENT";
    public const string EVENT_UNLOCK_LEVEL = "EVENT_UNLOCK_LEVEL";
    public const string EVENT_UNLOCK_CARACTERS = "EVENT_UNLOCK_CARACTERS";
    public const string EVENT_UNLOCK_CANDYLV = "EVENT_UNLOCK_CANDYLV";

    public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";
    public const string EVENT_UIEVENT_GIVE_PROGRESS = "EVENT_UIEVENT_GIVE_PROGRESS";
    public const string EVENT_UIEVENT_PAINTER_PROGRESS = "EVENT_UIEVENT_PAINTER_PROGRESS";
    public const string EVENT_UIEVENT_BEGIN_PROGRESS = "EVENT_UIEVENT_BEGIN_PROGRESS";
    public const string EVENT_UIEVENT_END_PROGRESS = "EVENT_UIEVENT_END_PROGRESS";
    public const string EVENT_UIEVENT_OVER_PROGRESS = "EVENT_UIEVENT_OVER_PROGRESS";

    public const string EVENT_POPUP = "EVENT_POPUP";

    public const string EVENT_OPENYES = "EVENT_OPENYES";
    
    public const string EVENT_CLOSEYES = "EVENT_CLOSEYES";

    public const string CAMERA_ABOUT = "CAMERA_ABOUT";

    public const string CAMERA_START = "CAMERA_START";

    public const string CAMERA_END = "CAMERA_END";

    public const string BEACH_WIPE_ABOUT = "BEACH_WIPE_ABOUT";

    public const string UPDATE_ROLEINFO = "UPDATE_ROLEINFO";

    public const string UPDATE_ROLEIMG = "UPDATE_ROLEIMG";

    public const string UPDATE_COUNTRY = "UPDATE_COUNTRY";

    public const string UPDATE_NAME = "UPDATE_NAME";

    public const string LV_FINISH = "LV_FINISH";

    public const string LAST_LV_FINISH = "LAST_LV_FINISH";

    public const string MAP_WINDOW_OPEN = "MAP_WINDOW_OPEN";

    public const string MAP_WINDOW_CLOSE = "MAP_WINDOW_CLOSE";

    public const string MAP_RANKING_AFTER = "MAP_RANKING_AFTER";

    public const string SAVE_LOADING = "SAVE_LOADING";

    public void ResetAll()
    {
        // Only the rateUs preference is reset; other fields keep their values, and
        // PlayerPrefs.Save is not called here.
        PlayerPrefs.SetInt("rateUs", 0);
    }
}
