/*
 * Handles the camera, home and map buttons. Each one returns at once unless
 * GameManager.Instance.canClick is true, then plays a sound and dispatches messenger events. Home
 * and map open the back-map popup with the matching wording. On YES, they instantiate the Loading
 * prefab aimed at "HomePage" or "Map" and set the "candyAd" preference to 1.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CommUIButtonController : MonoBehaviour {
    static System.Action<bool> ResultHandler;
    static System.Action<bool> ResultHandlerYES;
    public CommUIButtonController()
	{
	}
	void Start () {
	
	}
	


	#region Public Methods
	public void OnClickCameraButton()
	{
		if (!GameManager.Instance.canClick)
			return;
        Messenger.DispatchEvent("EVENT_POPUP");
        AudioManager.Instance.PlaySoundEffect("UI/button_camera");
		TakePhoto.Show();
    }

    public void OnClickHomeButton()
    {
        if (!GameManager.Instance.canClick)
            return;
        Messenger.DispatchEvent("EVENT_POPUP");
        Messenger.DispatchEvent("EVENT_OPENYES");
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // CreateAlert returns null when its prefab resource is missing, and the next call would
        // then throw.
        BackMapAlertPopController backMapInstance = BackMapAlertPopController.CreateAlert();
        // false selects Word2; the map button passes true to select Word1.
        backMapInstance.OnChangeWord(false);
        backMapInstance.Show(value => {
            if (value == true)
            {
                // nextScene is assigned after Instantiate, so the Loading object's Awake has
                // already run without it.
                Loading loading = UnityEngine.Object.Instantiate<Loading>(Resources.Load<Loading>("Loading"));
                loading.nextScene = "HomePage";
                PlayerPrefs.SetInt("candyAd", 1);
            }
        });
    }

    public void OnClickMapButton()
    {
        if (!GameManager.Instance.canClick)
            return;
        Messenger.DispatchEvent("EVENT_OPENYES");
        Messenger.DispatchEvent("EVENT_POPUP");
        // Only the map path dispatches CAMERA_START, while the popup's Close dispatches CAMERA_END
        // for both paths.
        Messenger.DispatchEvent("CAMERA_START");
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        BackMapAlertPopController backMapInstance = BackMapAlertPopController.CreateAlert();
        backMapInstance.OnChangeWord(true);
        backMapInstance.Show(value => {
            if (value == true)
            {
                Loading loading = UnityEngine.Object.Instantiate<Loading>(Resources.Load<Loading>("Loading"));
                loading.nextScene = "Map";
                PlayerPrefs.SetInt("candyAd", 1);
            }
        });
    }
    #endregion
}
