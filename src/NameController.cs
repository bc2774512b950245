/*
 * Shows a popup for renaming the player. On Awake it binds three child Images and starts loading
 * their sprites from files under ResManager.streamingAssetPath; Show waits until all three have
 * sprites before fading in the mask, scaling up the panel and turning off dragging in GameManager.
 * Confirming stores the Text's content in PlayerPrefs under "RoleName", broadcasts "UPDATE_NAME"
 * and closes with result true, while any other close reports false. Handlers on OnCallBack get
 * that result once, when the close animation ends; the popup then destroys itself and turns
 * dragging back on.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class NameController : MonoBehaviour
{
    public static NameController instance;

    public Image maskImg;
    public Transform container;

    public Text txt;

    /// <summary>
    /// Bound by child name in BindController, not through the inspector.
    /// </summary>
    Image bgImg, yesImg, noImg;

    public string bgPath;
    public string yesPath;
    public string noPath;

    public event Action<bool> OnCallBack;
    private bool m_result = false;

    /// <summary>
    /// Every sprite that loads is recorded here so OnDestroy can free it and its texture.
    /// </summary>
    List<Sprite> srList;

    private void Awake()
    {
        PreLoad();
    }

    void BindController()
    {
        // The names "bgSr", "Yes" and "no" must match the prefab's children, or Find gives null
        // and GetComponent throws.
        bgImg = transform.Find("bgSr").GetComponent<Image>();
        yesImg = transform.Find("Yes").GetComponent<Image>();
        noImg = transform.Find("no").GetComponent<Image>();
    }

    private void OnDestroy()
    {
        // These sprites and their loaded textures belong to this popup, so they are destroyed
        // with it.
        foreach (Sprite sr in srList)
        {
            if (sr != null) DestroyImmediate(sr.texture);
            if (sr != null) DestroyImmediate(sr);
        }
    }

    void PreLoad()
    {
        // The list exists before any load starts, so the load callbacks can add to it.
        srList = new List<Sprite>();
        srList.Clear();
        BindController();

        // The paths are read during Awake, which runs inside Instantiate, so they must come from
        // the prefab; setting them after CreateAlert returns has no effect.
        LoadSprToController(bgPath, bgImg.gameObject);
        LoadSprToController(yesPath, yesImg.gameObject);
        LoadSprToController(noPath, noImg.gameObject);
    }

    /// <summary>
    /// 加载图片到指定控件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="obj"></param>
    void LoadSprToController(string path, GameObject obj)
    {
        LoadOrReplaceSpr(path, (Sprite sr) =>
        {
            // When a load fails nothing is assigned, so that Image keeps whatever sprite the
            // prefab gave it; if it had none, ShowByDelay keeps waiting.
            if (sr != null)
            {
                srList.Add(sr);
                obj.GetComponent<Image>().sprite = sr;

                //设置图片原始尺寸//
                obj.GetComponent<Image>().SetNativeSize();
            }
        });
    }

    IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D newTexture = www.textureNonReadable;
                newTexture.wrapMode = TextureWrapMode.Clamp;

                // Covers the whole texture, with its pivot at the centre.
                Sprite sr = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), Vector2.one * 0.5f);

                //为Item顶图重命名//
                newTexture.name = url;

                //回调//
                if (callBack != null) callBack(sr);
            }
            else
            {
                //回调//
                if (callBack != null) callBack(null);
            }
        }
        // The request is disposed on both the success and the error path.
        www.Dispose();
    }

    public void LoadOrReplaceSpr(string url, Action<Sprite> callBack = null)
    {
        StartCoroutine(LoadSpriteAndReplace(url, callBack));
    }

    bool JudgeLoadIsCompelete()
    {
        return bgImg.sprite != null && yesImg.sprite != null && noImg.sprite != null;
    }

    public void Show(Action<bool> callBack = null)
    {
        StartCoroutine(ShowByDelay(callBack));
    }

    IEnumerator ShowByDelay(Action<bool> callBack)
    {
        // The panel stays at scale zero while the sprites load, so it isn't seen half-built.
        container.localScale = Vector3.zero;
        yield return new WaitUntil(() => JudgeLoadIsCompelete());
        maskImg.DOFade(0.5f, 0.25f);

        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");

        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            enabled = true;
            GameManager.Instance.canDrag = false;
        });

        // Every Show call adds one more handler; all of them run once on close and are then
        // cleared.
        OnCallBack += callBack;
    }

    public void OnClickClose()
    {
        // Because enabled also serves as a lock, repeat clicks during the close animation are
        // ignored.
        if (enabled == false) return;
        enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_close");
        container.DOScale(0, 0.5f).SetEase(Ease.InBack);
        maskImg.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            // m_result stays false unless OnYesClick set it first.
            if (OnCallBack != null) OnCallBack(m_result);
            OnCallBack = null;
            Destroy(gameObject);
            GameManager.Instance.canDrag = true;
        });
    }

    #region 静态函数速用
    /// <summary>
    /// Loads the "NameModify" prefab and parents it under the object tagged "Canvas"; it returns
    /// null if the prefab is missing. Sprite loading has already begun by the time this returns.
    /// </summary>
    public static NameController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("NameModify");

        if (prefab)
        {
            RectTransform trans = Instantiate(prefab);
            trans.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;

            return trans.GetComponent<NameController>();
        }
        return null;
    }
    #endregion

    public void OnYesClick()
    {
        PlayerPrefs.SetString("RoleName", txt.text);
        PlayerPrefs.Save();
        Messenger.DispatchEvent("UPDATE_NAME");

        m_result = true;
        OnClickClose();
    }
}
