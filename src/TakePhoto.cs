/*
 * Captures the current screen as a photo and shows it in a share popup. Awake binds the popup's
 * images and buttons and starts coroutine loads of their sprites from streaming assets. Start runs
 * a coroutine that waits until every bound image has a sprite, hides the other canvas children,
 * runs an optional static pre-capture callback, reads the screen into a texture, and encodes and
 * writes it as a JPEG. It then restores the hidden UI and animates the popup in. The share and
 * save buttons pass the saved path or bytes to the plugin manager, whose result events raise alert
 * dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TakePhoto : PopUpUIManager
{
    /// <summary>
    /// Logo overlay root. It is active only while the screen is read, so the logo appears in the
    /// photo but not in the live popup.
    /// </summary>
    private Transform _logo;

    /// <summary>
    /// Bound to the Android "Share" button in Awake, and its click is routed to FaceBook.
    /// </summary>
    private Button _share;
    private Button _faceBook;
    private Button _contact;
    private Button _save;
    private Button _twitter;

    /// <summary>
    /// Shows the captured screen texture, which OnDestroy destroys.
    /// </summary>
    private RawImage _photo;

    /// <summary>
    /// Sibling "Rect" frame under the mask; its AspectRatioFitter gets the same screen aspect as
    /// the photo.
    /// </summary>
    private Transform _photoRect;

    private Rect _rect;

    /// <summary>
    /// These are static so Show(cb1, cb2) can set them before an instance exists. TakingPhoto runs
    /// each one at most once and then clears it.
    /// </summary>
    private static Action _preCallBack;
    private static Action _afterCallBack;

    /// <summary>
    /// JPEG encoding of the capture at quality 90, passed to SaveImage and written to disk by
    /// SaveToLocal.
    /// </summary>
    private byte[] _photoBytes;
    /// <summary>
    /// Path returned by SaveToLocal, or null when there were no bytes. The share actions do nothing
    /// while it is null or empty.
    /// </summary>
    private string _photoPath;

    /// <summary>
    /// Targets for the runtime-loaded sprites. JudgeLoadIsCompelete requires all twelve to have a
    /// sprite before capture.
    /// </summary>
    private Image _bgImg;
    private Image _bgRectImg;
    private Image _closeImg;
    private Image _iosFaceBookImg;
    private Image _iosContactImg;
    private Image _iosTwitterImg;
    private Image _iosSaveImg;
    private Image _androidFaceBookImg;
    private Image _androidContactImg;
    private Image _androidTwitterImg;
    private Image _androidSaveImg;
    private Image _logoImg;
    // Every sprite loaded here, so OnDestroy can free them with their textures.
    private List<Sprite> _sprList = new List<Sprite>();

    /// <summary>
    /// Paths appended to ResManager.streamingAssetPath. faceBookPath, contactPath, savePath and
    /// twitterPath each load the same image into both the iOS and the Android button.
    /// </summary>
    public string bgPath;
    public string bgRectPath;
    public string closePath;
    public string faceBookPath;
    public string contactPath;
    public string twitterPath;
    public string savePath;
    public string logoPath;

    /// <summary>
    /// Looks up each image by a fixed hierarchy path. Every path must exist, or GetComponent is
    /// called on a null Transform and throws. The Android twitter image is the "Share" child.
    /// </summary>
    private void BindController()
    {
        _bgImg = transform.Find("PopUp/Background").GetComponent<Image>();
        _bgRectImg = transform.Find("PopUp/Mask/Rect").GetComponent<Image>();
        _closeImg = transform.Find("PopUp/Close").GetComponent<Image>();
        _iosFaceBookImg = transform.Find("PopUp/ios/Facebook").GetComponent<Image>();
        _iosContactImg = transform.Find("PopUp/ios/Contact").GetComponent<Image>();
        _iosTwitterImg = transform.Find("PopUp/ios/Twitter").GetComponent<Image>();
        _iosSaveImg = transform.Find("PopUp/ios/Save").GetComponent<Image>();
        _androidFaceBookImg = transform.Find("PopUp/android/Facebook").GetComponent<Image>();
        _androidContactImg = transform.Find("PopUp/android/Contact").GetComponent<Image>();
        _androidTwitterImg = transform.Find("PopUp/android/Share").GetComponent<Image>();
        _androidSaveImg = transform.Find("PopUp/android/Save").GetComponent<Image>();
        _logoImg = transform.Find("Logo/logo").GetComponent<Image>();
    }

    /// <summary>
    /// Binding must come first because the image fields are dereferenced to get the GameObjects
    /// passed to each load. Each load is its own coroutine, so sprites can arrive in any order, and
    /// completion is detected later by polling.
    /// </summary>
    private void PreLoad()
    {
        BindController();
        LoadSprToController(bgPath,   _bgImg.gameObject);
        LoadSprToController(bgRectPath,    _bgRectImg.gameObject);
        LoadSprToController(contactPath,  _iosContactImg.gameObject);
        LoadSprToController(faceBookPath, _iosFaceBookImg.gameObject);
        LoadSprToController(savePath,     _iosSaveImg.gameObject);
        LoadSprToController(twitterPath,  _iosTwitterImg.gameObject);
        LoadSprToController(contactPath,  _androidContactImg.gameObject);
        LoadSprToController(faceBookPath, _androidFaceBookImg.gameObject);
        LoadSprToController(savePath,     _androidSaveImg.gameObject);
        LoadSprToController(twitterPath,  _androidTwitterImg.gameObject);
        LoadSprToController(logoPath,     _logoImg.gameObject);
        LoadSprToController(closePath,     _closeImg.gameObject);
    }

    /// <summary>
    /// On success, records the sprite for cleanup, assigns it and resizes the image to the sprite's
    /// native size. On failure, the image is left as it was.
    /// </summary>
    private void LoadSprToController(string path, GameObject obj)
    {
        LoadOrReplaceSpr(path, (sr) =>
        {
            if (sr != null)
            {
                _sprList.Add(sr);
                obj.GetComponent<Image>().sprite = sr;
                obj.GetComponent<Image>().SetNativeSize();
            }
               
        });
    }
    
    /// <summary>
    /// Loads the file through WWW and builds a full-rect sprite with a centre pivot at 100 pixels
    /// per unit, then passes it to the callback. A load error passes null instead. The WWW is
    /// disposed after either outcome.
    /// </summary>
    private IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            // A null or empty error string counts as success.
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;
                Sprite sp = Sprite.Create(texture,
                    new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f, 100,
                    0,
                    SpriteMeshType.FullRect);
                texture.name = url;
                if (callBack != null)
                    callBack(sp);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }

        www.Dispose();
    }

    /// <summary>
    /// Starts the load as a coroutine on this component, so it stops if this object is deactivated
    /// or destroyed.
    /// </summary>
    public void LoadOrReplaceSpr(string url, Action<Sprite> callBack = null)
    {
        StartCoroutine(LoadSpriteAndReplace(url, callBack));
    }

    /// <summary>
    /// Polled every frame by the WaitUntil in TakingPhoto; the capture does not start until this
    /// returns true.
    /// </summary>
    private bool JudgeLoadIsCompelete()
    {
        return _bgImg.sprite != null
            && _bgRectImg.sprite != null
            && _closeImg.sprite != null
            && _iosContactImg.sprite != null
            && _iosFaceBookImg.sprite != null
            && _iosSaveImg.sprite != null
            && _iosTwitterImg.sprite != null
            && _androidContactImg.sprite != null
            && _androidFaceBookImg.sprite != null
            && _androidSaveImg.sprite != null
            && _androidTwitterImg.sprite != null
            && _logoImg.sprite != null;
    }
    
    /// <summary>
    /// Delegates to the name-based Show with "TakePhoto".
    /// </summary>
    public static void Show()
    {
        Show("TakePhoto");
    }

    public static void Show(Action cb)
    {
        Show("TakePhoto", cb);
    }

    /// <summary>
    /// Stores both callbacks before showing. The new instance's TakingPhoto runs cb1 after the
    /// other UI is hidden and just before the capture, and runs cb2 after ShowUI has started the
    /// popup animation.
    /// </summary>
    public static void Show(Action cb1, Action cb2)
    {
        _preCallBack = cb1;
        _afterCallBack = cb2;
        Show();
    }


    /// <summary>
    /// Sets the inherited fields (_transform, _gameObject, CloseBtn, Mask, PopUp) directly. The iOS
    /// button group is hidden and only the Android group is bound, so on every platform the Android
    /// buttons are the ones shown and wired.
    /// </summary>
    protected override void Awake()
    {
        PreLoad();
        _transform = transform;
        _gameObject = gameObject;
        _gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        CloseBtn = _transform.Find("PopUp/Close").GetComponent<Button>();
        var ios = _transform.Find("PopUp/ios");
        var android = _transform.Find("PopUp/android");
        ios.gameObject.SetActive(false);
        android.gameObject.SetActive(true);
        _share = android.Find("Share").GetComponent<Button>();
        _contact = android.Find("Contact").GetComponent<Button>();
        _save = android.Find("Save").GetComponent<Button>();
        _faceBook =android.Find("Facebook").GetComponent<Button>();
        _photo = _transform.Find("PopUp/Mask/Photo").GetComponent<RawImage>();
        _photoRect = _photo.transform.parent.Find("Rect");
        _logo = _transform.Find("Logo");
        Mask = _transform.Find("Mask").GetComponent<Image>();
        PopUp = _transform.Find("PopUp");
    }

    /// <summary>
    /// Replaces the base Start with the capture coroutine.
    /// </summary>
    protected override void Start()
    {
        StartCoroutine(TakingPhoto());
    }

    private IEnumerator TakingPhoto()
    {
        yield return new WaitUntil(() => JudgeLoadIsCompelete());
        SoundManager.PlayOneShot("UI/button_camera");
        // GameObject.Find returns only active objects, so a tool that is already hidden is neither
        // found nor re-enabled afterwards.
        GameObject toolObj = GameObject.Find("WoodTool");
        if (toolObj != null)
        {
            toolObj.SetActive(false);
        }
        _transform.Find("PopUp").gameObject.SetActive(false);
        _transform.Find("Logo").gameObject.SetActive(false);
        _logo.gameObject.SetActive(true);
        // Hides every canvas child except PhotoObj and MYOBJ, and records the indices of children
        // that were already inactive. Example: for children A (active), B (inactive) and PhotoObj,
        // defaultHide is [1], and the restore loop activates indices 0 and 2. The restore relies
        // on the children keeping the same count and order.
        var canvasObj = GameObject.FindGameObjectWithTag("Canvas");
        List<int> defaultHide = new List<int>();
        int count = canvasObj.transform.childCount;
        Transform child;
        for (int i = 0; i < count; i++)
        {
            child = canvasObj.transform.GetChild(i);

            if (!child.name.Equals("PhotoObj") && !child.name.Equals("MYOBJ"))
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
                else
                {
                    defaultHide.Add(i);
                }
            }
        }
        
        // The first end-of-frame wait lets the hidden state render. The second wait, after the
        // pre-capture callback, lets that callback's changes render before the pixels are read.
        yield return new WaitForEndOfFrame();
        if (_preCallBack != null)
        {
            _preCallBack();
            _preCallBack = null;
        }
        yield return new WaitForEndOfFrame();
        // Copies the whole screen from the active render target into a screen-sized RGB24 texture
        // without mipmaps. Apply uploads it so the RawImage can display it.
        _rect = new Rect(0, 0, Screen.width, Screen.height);
        Texture2D tex = new Texture2D((int) _rect.width, (int) _rect.height, TextureFormat.RGB24, false);
        tex.ReadPixels(_rect, 0, 0, false);
        tex.Apply();
        _photo.texture = tex;
       _photo.GetComponent<AspectRatioFitter>().aspectRatio = _rect.width / _rect.height;
       _photoRect.GetComponent<AspectRatioFitter>().aspectRatio = _rect.width / _rect.height;
       // The bytes are encoded and written to disk before the popup appears, so the share buttons
       // already have a path.
       _photoBytes = tex.EncodeToJPG(90);
       _photoPath = SaveToLocal();
       _logo.gameObject.SetActive(false);
       if (toolObj != null)
       {
           toolObj.SetActive(true);
       }
       _transform.Find("PopUp").gameObject.SetActive(true);
       
       // Re-activates every child not recorded in defaultHide, which includes PhotoObj and MYOBJ.
       for (int i = 0; i < count; i++)
       {
           
           child = canvasObj.transform.GetChild(i);

           if (!defaultHide.Contains(i))
           {
               child.gameObject.SetActive(true);
           }
       }
       ShowUI();
       if (_afterCallBack != null)
       {
           _afterCallBack();
           _afterCallBack = null;
       }
       
       _gameObject.GetComponent<Canvas>().sortingLayerName = "UI";

    }
    
    
    /// <summary>
    /// Shows the mask as opaque white and fades it to transparent over 0.5 s. When the fade
    /// completes, it plays a sound, turns the mask into a 60% black dim and scales the popup from
    /// zero to 0.9 over 0.3 s with an overshoot ease.
    /// </summary>
    private void ShowUI()
    {
				Color color = Color.white;
				color.a = 1;
				Mask.color = color;
				Mask.gameObject.SetActive(true);
				Mask.DOFade(0f, 0.5f).OnComplete(() =>
                    {
						AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop", 1, 0, true);

						PopUp.gameObject.SetActive(true);
						PopUp.localScale = Vector3.zero;
						color = Color.black;
						color.a = 0.6f;
						Mask.color = color;
						PopUp.DOScale(Vector3.one * 0.9f, 0.3f).SetEase(Ease.OutBack);
						_gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
                    });
    }

    /// <summary>
    /// Plugin events are subscribed only on Android and iOS. removeListener removes the same four
    /// handlers under the same platform check, so subscriptions stay balanced.
    /// </summary>
    protected override void addListener()
    {
        AddButtonClick(CloseBtn, Close);
        AddButtonClick(_share, FaceBook);
        AddButtonClick(_contact, Contact);
        AddButtonClick(_save, Save);
        AddButtonClick(_faceBook, FaceBook);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed += this.OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed += this.OnShareDidFailed;
            PluginManager.Instance.OnShareDidSuccessed += this.OnShareDidSuccessed;
            PluginManager.Instance.OnImageSaveSuccessed += this.OnImageSaveSuccessed;
        }
    }

    protected override void removeListener()
    {
        removeButtonClick(CloseBtn, Close);
        removeButtonClick(_share, FaceBook);
        removeButtonClick(_contact, Contact);
        removeButtonClick(_save, Save);
        removeButtonClick(_faceBook, FaceBook);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed -= this.OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed -= this.OnShareDidFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= this.OnImageSaveSuccessed;
            PluginManager.Instance.OnShareDidSuccessed -= this.OnShareDidSuccessed;
        }
    }

    /// <summary>
    /// Shares the file on disk by path, not the in-memory bytes.
    /// </summary>
    private void FaceBook()
    {
        if (!string.IsNullOrEmpty(_photoPath))
        {
            PluginManager.Instance.sharePlugin.ShareToFacebook("To be the gymnastic superstar right now", _photoPath);
        }
    }

    private void Contact()
    {
        if (!string.IsNullOrEmpty(_photoPath))
        {
            PluginManager.Instance.sharePlugin.ShareToEmail("Gymnastic Superstar Girl", "To be the gymnastic superstar right now", _photoPath);
        }
    }

    /// <summary>
    /// Installs the permission callback before making the request, since the result comes back
    /// through OnPermissionAction, and replaces any earlier callback. When permission is granted,
    /// it saves the JPEG bytes rather than the file. A denial shows the save-failed alert only on
    /// iOS.
    /// </summary>
    private void Save()
    {
        PluginManager.Instance.OnPermissionAction = (value, msg) =>
        {
            if (value)
            {
                PluginManager.Instance.sharePlugin.SaveImage("Gymnastic Superstar Girl",
                _photoBytes, _photoBytes.Length);
            }
            else
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                    OnImageSaveFailed();
            }
            
        };
        PluginManager.Instance.RequestPermission();
    }

    private void Twitter()
    {
        if (!string.IsNullOrEmpty(_photoPath))
        {
            PluginManager.Instance.sharePlugin.ShareToTwitter("To be the gymnastic superstar right now", _photoPath);
        }
    }
    
    

    /// <summary>
    /// This handler and the three below raise alert dialogs for the plugin result events subscribed
    /// in addListener.
    /// </summary>
    private void OnShareDidSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
    }

    private void OnShareDidFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
    }

    private void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }
    private void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Photo saved in album.");
    }

    /// <summary>
    /// Writes to a fixed screenshot.jpg, overwriting any earlier capture. In the editor, the base
    /// path is Application.dataPath with 6 characters trimmed from the end; otherwise it is
    /// persistentDataPath. Returns null when there are no bytes.
    /// </summary>
    private string SaveToLocal()
    {
        if (_photoBytes != null && _photoBytes.Length > 0)
        {
            if (Application.platform == RuntimePlatform.OSXEditor
                || Application.platform == RuntimePlatform.WindowsEditor)
            {
                var path = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.jpg";
                File.WriteAllBytes(path, _photoBytes);
                return path;
            }
            else
            {
                var path = Application.persistentDataPath + "/screenshot.jpg";
                File.WriteAllBytes(path, _photoBytes);
                return path;
            }
        }

        return null;
    }

    /// <summary>
    /// The captured texture and the loaded sprites and textures are created at runtime and are not
    /// freed with the object, so they are destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(_photo.texture);
        foreach (Sprite sr in _sprList)
        {
            Destroy(sr.texture);
            Destroy(sr);
        }
        _photoBytes = null;
    }
}
