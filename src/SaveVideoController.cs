/*
 * Shows a popup with a message and a fill bar that follows GameManager.Instance.saveValue. Awake
 * finds three child images and starts loading their sprites. Show sets the text and stores the end
 * callback; once all three images have a sprite, the popup fades in the mask and scales the
 * container to 0.8. Each CreateBar call copies saveValue into the fill, and once it reaches 1 the
 * popup is closed, which destroys it and then runs the end callback. OnDestroy destroys the
 * sprites and textures the loads made.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityCommonAPI;

public class SaveVideoController : MonoBehaviour {

    public static SaveVideoController instance;
    public Image maskImg;
    public Transform container;
    public Image bar;
    public Text txt;
    Image _bgImg;
    Image _proImg;
    Image _proBgImg;
    public string bgPath;
    public string proPath;
    public string proBgPath;
    List<Sprite> srList;
    Action m_endCb;
	// Use this for initialization
    void Awake()
    {
        PreLoad();
    }
    #region 加载
    /// <summary>
    /// 控制器实物绑定
    /// </summary>
    void BindController()
    {
        // _proImg is bound to Progress and _proBgImg to Progress/bar, and PreLoad loads proPath
        // and proBgPath into them in that pairing.
        _bgImg = transform.Find("BgSr").GetComponent<Image>();
        _proImg = transform.Find("Progress").GetComponent<Image>();
        _proBgImg = transform.Find("Progress/bar").GetComponent<Image>();
    }
    /// <summary>
    /// 预加载资源
    /// </summary>
    void PreLoad()
    {
        srList = new List<Sprite>();
        srList.Clear();
        BindController();
        LoadSprToController(bgPath,_bgImg.gameObject);
        LoadSprToController(proPath, _proImg.gameObject);
        LoadSprToController(proBgPath, _proBgImg.gameObject);
    }
    /// <summary>
    /// 加载sprite到控件
    /// </summary>
    void LoadSprToController(string path,GameObject obj)
    {
        // On a failed load the callback gets null and the image is left as it was. If the image
        // had no sprite, JudgeLoadIsCompelete then stays false.
        this.LoadOrReplaceSpr(path,(sr) =>
            {
                if (sr != null)
                {
                    srList.Add(sr);
                    obj.GetComponent<Image>().sprite = sr;
                    obj.GetComponent<Image>().SetNativeSize();
                }
            }
        );
    }
    /// <summary>
    ///  加载图片并替换
    /// </summary>
    IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
    {
        // The URL is ResManager.streamingAssetPath with url appended directly, and an empty error
        // string counts as success.
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                var t2d = www.textureNonReadable;
                t2d.wrapMode = TextureWrapMode.Repeat;
                var sp = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), Vector2.one * 0.5f, 100f, 0, SpriteMeshType.FullRect);
                t2d.name = url;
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
    /// 加载图片并替换
    /// </summary>
    public void LoadOrReplaceSpr(string url, Action<Sprite> callBack = null)
    {
        StartCoroutine(LoadSpriteAndReplace(url, callBack));
    }
    /// <summary>
    /// 判断加载是否完成
    /// </summary>
    bool JudgeLoadIsCompelete()
    {
        // All three images need a sprite before ShowByWait goes on, and it polls this once per
        // frame.
        if (_bgImg.sprite == null)
            return false;
        if (_proImg.sprite == null)
            return false;
        if (_proBgImg.sprite == null)
            return false;
        return true;
    }
    #endregion
    #region 逻辑
    /// <summary>
    /// 显示
    /// </summary>
    /// <param name="str"></param>
    public void Show(string str, Action cb = null, Action endCb = null)
    {
        m_endCb = endCb;
        txt.text = str;
        container.localScale = Vector3.zero;
        // cb runs when the pop-in finishes, unless the close cuts it short. endCb runs after the
        // close.
        StartCoroutine(ShowByWait(str,cb,endCb));
    }
    void OnDestroy()
    {
        foreach (var item in srList)
        {
            if (item != null)
            {
                DestroyImmediate(item.texture);
                DestroyImmediate(item);
            }
        }
    }
    /// <summary>
    /// 加载完成并等待显示
    /// </summary>
    IEnumerator ShowByWait(string str, Action cb = null, Action endCb = null)
    {
        yield return new WaitUntil(() => JudgeLoadIsCompelete());
        //等待效果
        maskImg.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1);
        // The container ends at 0.8 of its size rather than full size. The scale-in starts after
        // 0.1 seconds and lasts 0.7.
        container.DOScale(Vector3.one * 0.8f, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            //执行成功操作
            enabled = true;
            if (cb != null)
            {
                cb();
            }
        });
    }
    #endregion

    /// <summary>
    /// 点击关闭
    /// </summary>
    public void OnClickClose()
    {
        // enabled is set when the pop-in ends and cleared here, so repeated calls from CreateBar
        // after the first one do nothing.
        if (enabled)
        {
            enabled = false;
            AudioManager.Instance.PlaySoundEffect("UI/button_shop_close", 1);
            // A pop-in still running is stopped, so its end cannot enable the popup again.
            container.DOKill();
            container.DOScale(0, 0.5f).SetEase(Ease.InBack);
            // Destroy takes effect at the end of the frame, so m_endCb still runs after it in this
            // callback.
            maskImg.DOFade(0f, 0.3f).SetDelay(0.3f).
            OnComplete(() =>
            {
                //执行成功操作
                Destroy(gameObject);
                if (m_endCb != null)
                {
                    m_endCb();
                }
            });
        }
    }
    /// <summary>
    /// Works like the RoleJf CreateAlert but with the VideoSave prefab, and returns null when that
    /// prefab is missing.
    /// </summary>
    public static SaveVideoController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("VideoSave");
        if (prefab)
        {
            RectTransform trans = Instantiate(prefab);
            trans.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            return trans.GetComponent<SaveVideoController>();
        }
        else
            return null;
    }
    /// <summary>
    /// The fill is copied from saveValue on each call. A value of 1 or more also closes the popup,
    /// but OnClickClose acts only while enabled, so a call before the pop-in ends does not close
    /// it.
    /// </summary>
    public void CreateBar()
    {
        if (bar != null)
        {
            bar.fillAmount = GameManager.Instance.saveValue;
        }
        if (GameManager.Instance.saveValue >= 1)
        {
            OnClickClose();
        }
    }
}
