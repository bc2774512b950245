/*
 * Shows a yes/no popup whose five images are loaded at runtime from files under
 * ResManager.streamingAssetPath, not taken from the prefab. CreateAlert instantiates the prefab
 * under the object tagged "Canvas". Awake binds the child images, starts one load coroutine per
 * image, and hides the mask and container. Show waits until all five sprites have arrived before
 * it dispatches events and animates in. A YES or NO click records the answer and calls Close,
 * whose fade-out completion invokes and clears the callback, restores dragging and destroys the
 * popup; OnDestroy then frees the sprites and textures made at runtime.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BackMapAlertPopController : MonoBehaviour
{
    public static BackMapAlertPopController instance;
    public Image mask;
    public RectTransform container;
    public GameObject Word1;
    public GameObject Word2;
    /// <summary>
    /// Set by the click handlers and read later, inside Close's fade-out completion callback.
    /// </summary>
    private bool m_result;
    private Image bgImg;
    private Image word1Img;
    private Image word2Img;
    private Image yesImg;
    private Image noImg;
    /// <summary>
    /// Paths relative to ResManager.streamingAssetPath; PreLoad loads each one into the matching
    /// child image.
    /// </summary>
    public string bgPath;
    public string word1Path;
    public string word2Path;
    public string yesPath;
    public string noPath;
    List<Sprite> srList;
    /// <summary>
    /// ShowByDelay subscribes to this only after loading finishes; Close invokes it with the answer
    /// and then clears it.
    /// </summary>
    public event Action<bool> OnCallBack;

    private void BindController()
    {
        // The child paths are fixed. If a child is missing, Find returns null, GetComponent
        // throws, and PreLoad stops.
        bgImg = transform.Find("Content/Bg").GetComponent<Image>();
        word1Img =transform.Find("Content/Word").GetComponent<Image>();
        word2Img = transform.Find("Content/Word2").GetComponent<Image>();
        yesImg = transform.Find("Content/ButtonYES").GetComponent<Image>();
        noImg = transform.Find("Content/ButtonNO").GetComponent<Image>();
    }

    private void PreLoad()
    {
        // Holds every sprite this popup creates, so OnDestroy can free them and their textures. The
        // GameObject does not own sprites made by Sprite.Create.
        srList = new List<Sprite>();
        srList.Clear();
        BindController();
        // Each call starts its own coroutine, so the five loads run at the same time and may
        // finish in any order. JudgeLoadIsCompelete is what waits for all of them.
        LoadSprToController(bgPath, bgImg.gameObject);
        LoadSprToController(word1Path, word1Img.gameObject);
        LoadSprToController(word2Path, word2Img.gameObject);
        LoadSprToController(yesPath, yesImg.gameObject);
        LoadSprToController(noPath, noImg.gameObject);
    }
    private void LoadSprToController(string path,GameObject obj)
    {
        LoadOrReplaceSpr(path, sr =>
        {
            // A failed load passes null, which leaves the image's current sprite in place. If that
            // image has no sprite, ShowByDelay's wait never ends.
            if (sr != null)
            {
                srList.Add(sr);
                obj.GetComponent<Image>().sprite = sr;
                // Resizes the image's RectTransform to the loaded sprite, so the layout follows
                // the file's own pixel dimensions.
                obj.GetComponent<Image>().SetNativeSize();
            }
        });
    }
    private IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
    {
        // The path is joined by plain concatenation, so url must supply any separator that the
        // prefix lacks.
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if ((www.error == null || www.error.Length == 0))
            {
                Texture2D tex2d = www.textureNonReadable;
                tex2d.wrapMode = TextureWrapMode.Clamp;
                // The pivot (0.5, 0.5) is the centre, at 100 pixels per unit; a 200x100 texture
                // gives a sprite 2 by 1 units in size.
                Sprite sp = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height),
                                            Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                tex2d.name = url;
                if (callBack != null)
                {
                    callBack(sp);  // 回调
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
        // Runs after both the success and error branches, releasing the request once the callback
        // has had the texture.
        www.Dispose();

    }
    public void LoadOrReplaceSpr(string url, Action<Sprite> callBack = null)
    {
        StartCoroutine(LoadSpriteAndReplace(url, callBack));
    }


    /// <summary>
    /// Returns true only when all five images have a sprite. ShowByDelay's WaitUntil checks this
    /// every frame.
    /// </summary>
    private bool JudgeLoadIsCompelete()
    {
        return bgImg.sprite != null
            && word1Img.sprite != null
            && word2Img.sprite != null
            && yesImg.sprite != null
            && noImg.sprite != null;
    }
    void Awake()
    {
        PreLoad();
        // The popup starts fully transparent and at zero scale, so nothing is visible before Show
        // animates it in.
        Color c = mask.color;
        c.a = 0;
        mask.color = c;
        container.localScale = Vector3.zero;
    }

    IEnumerator ShowByDelay(Action<bool> callBack)
    {
        // Nothing is dispatched or animated until every sprite exists, so calling Show right after
        // CreateAlert never displays half-loaded images.
        yield return new WaitUntil(() => JudgeLoadIsCompelete());
        Messenger.DispatchEvent("EVENT_POPUP");
        Messenger.DispatchEvent("MAP_WINDOW_OPEN");

        Canvas rootCanvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        if (rootCanvas)
        {
            // DontRequireReceiver stops SendMessage from logging an error when nothing on the
            // canvas handles OnCameraStart.
            rootCanvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);
        }
        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        // Dragging turns off only after the 0.1 s delay plus the 0.7 s scale-up, about 0.8 s after
        // loading completes.
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() => {
            GameManager.Instance.canDrag = false;
        });
        // Because this uses +=, calling Show more than once on the same popup stacks callbacks,
        // and Close invokes them all with one answer.
        OnCallBack += callBack;
    }

    public void Show(Action<bool> callBack)
    {
        StartCoroutine(ShowByDelay(callBack));
    }

    public void OnClickYES()
    {
        // Close disables the component, so a second click during the closing animation is ignored.
        if (this.enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            m_result = true;
            Close();
        }
    }
    public void OnClickNO()
    {
        if (this.enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
            m_result = false;
            Close();
        }
    }

    private void Close()
    {
        // Disabling blocks both click handlers, but it does not stop the tweens or their
        // completion callback.
        this.enabled = false;
        container.DOScale(0, 0.5f).SetEase(Ease.InBack);
        // The fade starts after 0.3 s and lasts 0.3 s, so completion runs about 0.6 s after the
        // click, once the 0.5 s scale-down has ended.
        mask.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(() => {
            Messenger.DispatchEvent("EVENT_CLOSEYES");
            Messenger.DispatchEvent("CAMERA_END");
            if (OnCallBack != null)
            {
                OnCallBack(m_result);
            }
            // Clearing the callback after invoking it delivers the answer at most once.
            OnCallBack = null;
            Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
            GameManager.Instance.canDrag = true;
            Destroy(gameObject);
        });
    }

    void OnDestroy()
    {
        // Each sprite's texture is destroyed first and then the sprite itself. Entries that are
        // already destroyed compare equal to null and are skipped.
        foreach (Sprite item in srList)
        {
            if(item!=null)
            {
                DestroyImmediate(item.texture);
                DestroyImmediate(item);
            }
        }
        instance = null;
    }
    /// <summary>
    /// Returns null when the "BackMapAlertPop" resource is absent. Awake runs during Instantiate,
    /// so the image loads begin before the popup is parented to the canvas.
    /// </summary>
    public static BackMapAlertPopController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("BackMapAlertPop");
        if (prefab)
        {
            RectTransform trans = UnityEngine.Object.Instantiate<RectTransform>(prefab);
            trans.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            return trans.GetComponent<BackMapAlertPopController>();
        }
        return null;
    }

    /// <summary>
    /// Exactly one of the two word objects is shown: Word1 when isMap is true, Word2 when it is
    /// false.
    /// </summary>
    public void OnChangeWord(bool isMap)
    {
        Word1.SetActive(isMap);
        Word2.SetActive(!isMap);
    }
}
