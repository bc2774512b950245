/*
 * Takes a screenshot and shows it in a share popup. Start hides the popup, sets the canvas plane
 * distance to 10000, spawns a logo, captures the full screen after two end-of-frame waits, and
 * then restores the plane distance and the popup's scale. It then plays a white flash, shows the
 * capture in pic, encodes it as JPG at quality 90 and writes it to a temp file. The save button
 * asks for permission and hands the bytes to the plugin; the share buttons hand over the temp
 * file's path. On iOS and Android, plugin result events show alert dialogs while the component is
 * enabled.
 */
using UnityEngine;

using DG.Tweening;

using UnityEngine.UI;

using System.Collections;
using System.IO;

public class PhotoPopUp : MonoBehaviour
{
	public Image mask;
	public Transform container;

	public RawImage pic;

	public GameObject logoPrefab;

	public GameObject bgObj;

	//截图//
	private byte[] m_bytes;
	/// <summary>
	/// Set at the very end of Start; until then the share buttons do nothing.
	/// </summary>
	private string m_tempPath;
	/// <summary>
	/// Full-screen rect; its width-to-height ratio also sizes pic and bgObj so the capture isn't
	/// stretched.
	/// </summary>
	private Rect m_rect;

	IEnumerator Start()
	{
        Messenger.DispatchEvent("EVENT_POPUP");

		m_rect = new Rect(0, 0, Screen.width, Screen.height);

		Debug.LogError("W:" + Screen.width + "\nH:" + Screen.height);

		pic.GetComponent<AspectRatioFitter>().aspectRatio = m_rect.width / m_rect.height;
		bgObj.GetComponent<AspectRatioFitter>().aspectRatio = m_rect.width / m_rect.height;

		// Scale zero keeps the popup itself out of the capture.
		transform.localScale = Vector3.zero;


		//获取并缓存UI相机的zfar
		Canvas canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
		// Saved so the original plane distance can be put back once the capture is done.
		float uiZFar = canvas.planeDistance;

		//暂时调整UI相机的zfar到界面前面
		canvas.planeDistance = 10000;

        // DontRequireReceiver lets this go through without an error when nothing on the canvas
        // handles the message.
        canvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);

		GameObject logo = Instantiate(logoPrefab);
		logo.transform.position = new Vector3(3000, 1000, 0);
		// ReadPixels needs a finished frame; the capture happens at the second end-of-frame point,
		// after a whole frame was drawn with the logo and the moved canvas.
		yield return new WaitForEndOfFrame();
		//截图
		yield return new WaitForEndOfFrame();
		Texture2D texture = Capture();

		if (logo) {
			Destroy(logo.gameObject);
		}

		yield return new WaitForEndOfFrame();
		transform.localScale = Vector3.one;
		canvas.planeDistance = uiZFar;
        canvas.SendMessage("OnCameraOver", SendMessageOptions.DontRequireReceiver);

		// A 2048-square Image in the default white, put on the canvas as a flash, fades out over
		// 0.75 s after 0.25 s and is then destroyed.
		GameObject flash = new GameObject("__temp");
		Image flashImg = flash.AddComponent<Image>();
		flashImg.rectTransform.sizeDelta = new Vector2(2048, 2048);
		flash.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		flash.transform.localScale = Vector3.one;
		flash.transform.localPosition = Vector3.zero;
		flashImg.DOFade(0, 0.75f).SetDelay(0.25f).OnComplete(() =>
		{
			Destroy(flash);
		});

		yield return new WaitForSeconds(0.1f);

		pic.texture = texture;

		yield return new WaitForSeconds(0.1f);

		// Encoded once; these bytes feed both the gallery save and the temp file.
		m_bytes = texture.EncodeToJPG(90);

		m_tempPath = SaveToLocal();
	}

    void OnEnable()
    {
        // The same platform check in OnDisable keeps adding and removing handlers paired.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
            PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
        }
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
            PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
        }
    }

    void OnShareDidSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
    }

    void OnShareDidFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
    }

    void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }

    void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
    }

	Texture2D Capture() {
		// Screen-sized RGB24 with no mipmaps; ReadPixels copies the active render target into it,
		// starting at its origin.
		Texture2D screenCapture = new Texture2D((int) m_rect.width, (int) m_rect.height, TextureFormat.RGB24, false);
		screenCapture.ReadPixels(m_rect, 0, 0, false);
		screenCapture.Apply();

		return screenCapture;
	}

	public void OnClickClose(){
        if (enabled) {
			AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");

            // Turning enabled off also runs OnDisable, which drops the plugin handlers, and it
            // blocks the share buttons.
            enabled = false;
            container.DOScale(0, 0.5f).SetEase(Ease.InBack);
            mask.DOFade(0, 0.25f).SetDelay(0.4f).OnComplete(()=>{
                Destroy(gameObject);
            });   
        }
	}

	public void OnClickDown(){
		AudioManager.Instance.PlaySoundEffect("UI/button_common");

        // Replaces any earlier permission handler; on a refusal, only Android shows the
        // save-failed alert.
        PluginManager.Instance.OnPermissionAction = (value, msg) => {
            if (value)
            {
				// m_bytes is filled only near the end of Start and is null before then.
				PluginManager.Instance.sharePlugin.SaveImage("Summer Beach Adventure", m_bytes, m_bytes.Length);
            }
			else if (Application.platform == RuntimePlatform.Android)
            {
                OnImageSaveFailed();
            }
        };
        PluginManager.Instance.RequestPermission();
	}

	public void OnClickFB(){
        if (enabled && !string.IsNullOrEmpty(m_tempPath))
        {
			PluginManager.Instance.sharePlugin.ShareToFacebook(string.Empty, m_tempPath);
        }
	}

	public void OnClickTwitter(){
        if (enabled && !string.IsNullOrEmpty(m_tempPath))
        {
			PluginManager.Instance.sharePlugin.ShareToTwitter("Glitter photo booth selfie fun here to invite you to come!", m_tempPath);
        }
	}

	public void OnClickEmail(){
        if (enabled && !string.IsNullOrEmpty(m_tempPath))
        {
			PluginManager.Instance.sharePlugin.ShareToEmail("Glitter Eyeshadow Photo Booth Day", "Come to join us have fun at the photo booth day!", m_tempPath);
        }
	}

    string SaveToLocal()
    {
        if (m_bytes != null && m_bytes.Length > 0)
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // dataPath ends in "/Assets", six characters, so "C:/Game/Assets" becomes
                // "C:/Game/screenshot.png".
                string path = Application.dataPath.Substring(0, Application.dataPath.Length - 6)+ "/screenshot.png";

                File.WriteAllBytes(path, m_bytes);

                return path;
            }else{
                string path = Application.persistentDataPath + "/screenshot.png";

                File.WriteAllBytes(path, m_bytes);

                return path;
            }
        }

        // Null when there are no bytes, which leaves the share buttons inert.
        return null;
    }

	void OnDestroy(){
		// The captured texture belongs to this popup, so it is freed here.
		Destroy(pic.texture);
		m_bytes = null;
	}
}
