/*
 * Builds and runs a popup panel whose images are loaded at runtime from streaming-asset paths.
 * CreateAlert instantiates the VideoShow prefab under the Canvas-tagged object, and Awake then
 * binds each child Image and starts one coroutine per image that downloads a texture, wraps it in
 * a sprite and assigns it. Show hides the container, waits until every bound image has a sprite,
 * then fades in the mask and scales the container up. OnClickClose tweens the panel out, calls the
 * registered handlers with true and destroys the object, and OnDestroy frees the sprites that were
 * created.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoShowController : MonoBehaviour
{
    public static VideoShowController instance;
    public Image maskImg;
    public Transform container;

    private Image bgImg; 
    private Image leftImg;
    private Image rightImg;
    private Image video1BgImg;
    private Image video1pBtnImg;
    private Image video1dBtnImg;
    private Image video2BgImg;
    private Image video2pBtnImg;
    private Image video2dBtnImg;
    private Image srImg;
    private Image closeBtnImg;


    public string bgPath;
    public string leftPath;
    public string rightPath;
    public string videoBgPath;
    public string videopBtnPath;
    public string videodBtnPath;
    public string srPath;
    public string closePath;
    public event System.Action<bool> OnCallBack;
    /// <summary>
    /// Collects each sprite produced by a successful load so that OnDestroy can release it; failed
    /// loads add nothing.
    /// </summary>
    List<Sprite> srList;
    bool m_loadCompelete = true;
    void Awake( )
    {
        PreLoad();

    }
    void BindController()
    {
        // The paths are tied to the prefab hierarchy; if a child is missing, Find returns null and
        // the GetComponent call on it throws.
        bgImg = transform.Find("BgObj/bgSr").GetComponent<Image>();
        leftImg = transform.Find("LeftBtn").GetComponent<Image>();
        rightImg = transform.Find("RightBtn").GetComponent<Image>();
        video1BgImg = transform.Find("ScrollView/View/content/Video1Obj/bgSr").GetComponent<Image>();
        video1dBtnImg = transform.Find("ScrollView/View/content/Video1Obj/DeleteBtn").GetComponent<Image>();
        video1pBtnImg = transform.Find("ScrollView/View/content/Video1Obj/PlayBtn").GetComponent<Image>();
        video2BgImg = transform.Find("ScrollView/View/content/Video2Obj/bgSr").GetComponent<Image>();
        video2dBtnImg = transform.Find("ScrollView/View/content/Video2Obj/DeleteBtn").GetComponent<Image>();
        video2pBtnImg = transform.Find("ScrollView/View/content/Video2Obj/PlayBtn").GetComponent<Image>();
        srImg = transform.Find("sr").GetComponent<Image>();
        closeBtnImg = transform.Find("closeBtn").GetComponent<Image>();


    }
    void  PreLoad( )
    {
        // The list must exist and the images must be bound before any load starts, because the
        // load callbacks add to the list and write to the bound images.
        srList = new List<Sprite>();
        srList.Clear();
        BindController();
        LoadSprToController(bgPath, bgImg.gameObject);
        LoadSprToController(leftPath, leftImg.gameObject);
        LoadSprToController(rightPath, rightImg.gameObject);
        // Both video slots use the same three paths, so each of those files is downloaded twice
        // and yields two separate sprites.
        LoadSprToController(videoBgPath, video1BgImg.gameObject);
        LoadSprToController(videopBtnPath, video1pBtnImg.gameObject);
        LoadSprToController(videodBtnPath, video1dBtnImg.gameObject);
        LoadSprToController(videoBgPath, video2BgImg.gameObject);
        LoadSprToController(videopBtnPath,video2pBtnImg.gameObject);
        LoadSprToController(videodBtnPath, video2dBtnImg.gameObject);
        LoadSprToController(closePath, closeBtnImg.gameObject);
        LoadSprToController(srPath, srImg.gameObject);
       
    }
    void LoadSprToController(string path, GameObject obj)
    {
        LoadOrReplaceSpr(path, (sr) =>
        {
            // A failed load passes null, which leaves the image's sprite unchanged.
            if (sr != null)
            {
                srList.Add(sr);
                obj.GetComponent<Image>().sprite = sr;
                obj.GetComponent<Image>().SetNativeSize();
                
            }
        });
    }

    IEnumerator LoadSpriteAndReplace(string url, System.Action<Sprite> callBack)
    {
        // The url is appended with no separator added, so it must carry any leading slash itself.
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                // The sprite covers the whole texture, with its pivot at the centre and 100 pixels
                // per unit.
                var tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Repeat;
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.Tight);
                tex.name = url;

                if (callBack != null) callBack(sprite);
            }
            else
            {
                if (callBack != null) callBack(null);
            }
        }
        www.Dispose();
    }

    public void LoadOrReplaceSpr(string url, System.Action<Sprite> callBack = null)
    {
        StartCoroutine(LoadSpriteAndReplace(url, callBack));
    }

    /// <summary>
    /// Returns true only when all eleven bound images hold a sprite; ShowByWait polls it every
    /// frame through WaitUntil.
    /// </summary>
    bool JudgeLoadIsCompelete()
    {
        if (bgImg.sprite == null) return false;
        if (leftImg.sprite == null) return false;
        if (rightImg.sprite == null) return false;
        if (video1BgImg.sprite == null) return false;
        if (video1dBtnImg.sprite == null) return false;
        if (video1pBtnImg.sprite == null) return false;
        if (video2BgImg.sprite == null) return false;
        if (video2dBtnImg.sprite == null) return false;
        if(video2pBtnImg.sprite == null) return false;
        if(closeBtnImg.sprite == null) return false;
        if(srImg.sprite == null) return false;
        return true;
    }
    public void Show(System.Action<bool> callBack = null)
    {
        StartCoroutine(ShowByWait(callBack));
    }

    IEnumerator ShowByWait(System.Action<bool> callBack = null)
    {
        // The open event goes out and the container shrinks to zero before loading ends, so the
        // panel stays invisible while its sprites arrive.
        Messenger.DispatchEvent("MAP_WINDOW_OPEN");
        container.localScale = Vector3.zero;
        

        yield return new WaitUntil(() => JudgeLoadIsCompelete());
        maskImg.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        // The scale-up lasts 0.7s with OutBack easing after a 0.1s delay, and enabled is set true
        // only when it completes, which is the flag OnClickClose checks.
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(
            () =>
            {
                enabled = true;
                GameManager.Instance.canDrag = false;
            });
        // Callers' handlers are added only after loading finishes; they run once when the panel
        // closes.
        OnCallBack += callBack;
    }

    public void OnClickClose()
    {
        // enabled works as a one-shot guard: the first accepted click clears it, so later clicks
        // during the close animation return early.
        if (enabled)
        {
            enabled = false;
        }
        else {
            return;
        }
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_close");
        container.DOScale(0, 0.5f).SetEase(Ease.InBack);
        // The mask fade starts at 0.3s and lasts 0.3s, so cleanup runs at about 0.6s, after the
        // 0.5s scale-down has finished.
        maskImg.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(
        () =>
            {
                Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
                if (OnCallBack != null)
                {
                    OnCallBack(true);
                }
                // Handlers are cleared after one call so that a second close cannot invoke them
                // again.
                OnCallBack = null;
                Destroy(gameObject); GameManager.Instance.canDrag = true;
            });
        
    }

    private void OnDestroy()
    {
        // Sprites made with Sprite.Create and their loaded textures are not released with the
        // object, so each one is destroyed explicitly.
        foreach (Sprite item in srList)
        {
            if (item != null)
            {
                // The texture is read from the sprite, so it has to be destroyed before the sprite
                // itself.
                DestroyImmediate(item.texture);
                DestroyImmediate(item);
            }
        }
    }
    public static VideoShowController CreateAlert()
    {
        // Returns null when no VideoShow prefab is found in Resources, so callers must check the
        // result.
        var prefab = Resources.Load<RectTransform>("VideoShow");

        if (prefab)
        {
            var go = Instantiate(prefab);
            // SetParent keeps the world position by default, so local scale and position are reset
            // afterwards to place the panel at the canvas origin.
            go.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            go.localScale = Vector3.one;
            go.localPosition = Vector3.zero;
            return go.GetComponent<VideoShowController>();
        }
        return null;
    }
}
