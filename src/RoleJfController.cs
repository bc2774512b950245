/*
 * Shows a results popup that raises one of three stored skill levels (style, fitness and floor)
 * after a level. On Awake it finds its child images and starts loading eight sprites from
 * streaming assets. Show writes the stored level and progress into the texts and bars, then waits
 * until every image has a sprite before fading in the mask and scaling the container up. When that
 * scale-in ends, the skill tied to whichever level controller exists gets random experience, saved
 * to PlayerPrefs. OnClickClose scales the popup away, sends "LV_FINISH" and destroys it, and
 * OnDestroy then destroys the sprites and textures the loads made.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityCommonAPI;

public class RoleJfController : MonoBehaviour
{
    public static RoleJfController instance;
    public Image maskImg;
    public Transform container;
    public Text styleTxt;
    public Text FitnessTxt;
    public Text FloorTxt;
    public ProgressBar styleBar;
    public ProgressBar fitnessBar;
    public ProgressBar floorBar;
    int m_styleExeAdd;
    int m_fitnessExeAdd;
    int m_floorExeAdd;
    Image _bgImg;
    Image _closeImg;
    Image _styleImg;
    Image _styleSrImg;
    Image _fitnessImg;
    Image _fitnessSrImg;
    Image _floorImg;
    Image _floorSrImg;
    public string bgPath;
    public string closePath;
    public string progressBgPath;
    public string progressPath;
    List<Sprite> srList;
    bool m_loadCompelete = true;
    public event Action<bool> OnCallBack;
    public void Awake()
    {
        PreLoad();
    }
    #region 加载
    /// <summary>
    /// 控制器实物绑定
    /// </summary>
    void BindController()
    {
        // Paths are relative to this object's transform. If a child is missing, Find returns null
        // and the line throws, so the prefab must keep these names.
        _bgImg = transform.Find("BgObj/BgSr").GetComponent<Image>();
        _closeImg = transform.Find("BgObj/CloseBtn").GetComponent<Image>();

        _styleImg = transform.Find("SkillObj/style").GetComponent<Image>();
        _styleSrImg = transform.Find("SkillObj/style/sr").GetComponent<Image>();
        _fitnessImg = transform.Find("SkillObj/Fitness").GetComponent<Image>();
        _fitnessSrImg = transform.Find("SkillObj/Fitness/sr").GetComponent<Image>();
        _floorImg = transform.Find("SkillObj/Floor").GetComponent<Image>();
        _floorSrImg = transform.Find("SkillObj/Floor/sr").GetComponent<Image>();
    }
    /// <summary>
    /// 预加载资源
    /// </summary>
    void PreLoad()
    {
        srList = new List<Sprite>();
        srList.Clear();
        BindController();
        // The three background images all use progressBgPath and the three fill images all use
        // progressPath, but each call runs its own load and creates its own texture and sprite.
        LoadSprToController(bgPath, _bgImg.gameObject);
        LoadSprToController(closePath, _closeImg.gameObject);
        LoadSprToController(progressBgPath, _styleImg.gameObject);
        LoadSprToController(progressPath, _styleSrImg.gameObject);
        LoadSprToController(progressBgPath, _fitnessImg.gameObject);
        LoadSprToController(progressPath, _fitnessSrImg.gameObject);
        LoadSprToController(progressBgPath, _floorImg.gameObject);
        LoadSprToController(progressPath, _floorSrImg.gameObject);
    }
    /// <summary>
    /// 加载sprite到控件
    /// </summary>
    void LoadSprToController(string path, GameObject obj)
    {
        // The load runs as a coroutine, so the sprite arrives in a later frame. On a failed load
        // the callback gets null and the image is left as it was.
        this.LoadOrReplaceSpr(path, (sr) =>
        {
            if (sr != null)
            {
                // Kept so OnDestroy can destroy every sprite created at runtime, and its texture.
                srList.Add(sr);
                obj.GetComponent<Image>().sprite = sr;
                obj.GetComponent<Image>().SetNativeSize();
            }
        });
    }
    /// <summary>
    ///  加载图片并替换
    /// </summary>
    IEnumerator LoadSpriteAndReplace(string url, Action<Sprite> callBack)
    {
        // The URL is ResManager.streamingAssetPath with url appended directly, so url must carry
        // any separator it needs.
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            // An empty error string counts as success, just as a null one does.
            if (www.error == null || www.error.Length == 0)
            {
                var t2d = www.textureNonReadable;
                t2d.wrapMode = TextureWrapMode.Repeat;
                // The sprite covers the whole texture, pivots at its center and maps 100 pixels to
                // one unit. FullRect gives it a plain quad mesh.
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
        // The request is disposed once the coroutine resumes, whether the load succeeded or
        // failed.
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
        // Each of the eight images is checked in turn, and any null sprite means not ready.
        // ShowByWait polls this once per frame, so an image left without a sprite keeps the popup
        // from appearing.
        if (_bgImg.sprite == null)
            return false;
        if (_closeImg.sprite == null)
            return false;
        if (_styleImg.sprite == null)
            return false;
        if (_styleSrImg.sprite == null)
            return false;
        if (_fitnessImg.sprite == null)
            return false;
        if (_fitnessSrImg.sprite == null)
            return false;
        if (_floorImg.sprite == null)
            return false;
        if (_floorSrImg.sprite == null)
            return false;
        return true;
    }
    #endregion
    #region 逻辑
    /// <summary>
    /// 显示
    /// </summary>
    /// <param name="callBack"></param>
    public void Show(Action<bool> callBack = null)
    {
        // PreAdd only displays the saved level and progress before the popup appears. The
        // experience is added later, in SetSkillProgress, once the scale-in ends.
        PreAdd(ref m_styleExeAdd, "StyleLv", "StyleExe",styleBar,styleTxt);
        PreAdd(ref m_fitnessExeAdd, "FitnessLv", "FitnessExe", fitnessBar, FitnessTxt);
        PreAdd(ref m_floorExeAdd, "FloorLv", "FloorExe", floorBar, FloorTxt);
        // Starting at zero scale hides the panel while sprites load and gives the scale-in its
        // starting point.
        container.localScale = Vector3.zero;
        StartCoroutine(ShowByWait(callBack));
    }
    /// <summary>
    /// 加载完成并等待显示
    /// </summary>
    IEnumerator ShowByWait(Action<bool> callBack = null)
    {
        yield return new WaitUntil(() => JudgeLoadIsCompelete());
        //等待效果
        maskImg.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1);
        // The scale-in starts after 0.1 seconds, lasts 0.7 and overshoots with OutBack. Only its
        // completion sets enabled, so OnClickClose does nothing before then.
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
         {
             //执行成功操作
             enabled = true;
             AudioManager.Instance.PlaySoundEffect("UI/clock",1);
             //增减熟练度
             if (Lv2Controller.Instance != null || Lv3Controller.Instance != null || Lv4Controller.Instance != null || Lv6Controller.Instance != null)
             {
                 // The skill that grows depends on which level controller instance exists: levels
                 // 2, 3, 4 and 6 feed style, level 5 feeds fitness and level 1 feeds floor. If
                 // several instances are set, more than one skill grows.
                 SetSkillProgress(m_styleExeAdd, "StyleLv", "StyleExe", styleBar, styleTxt);
             }
             if (Lv5Controller.Instance != null)
             {
                 SetSkillProgress(m_fitnessExeAdd, "FitnessLv", "FitnessExe", fitnessBar, FitnessTxt);
             }
             if (Lv1Controller.Instance != null)
             {
                 SetSkillProgress(m_floorExeAdd, "FloorLv", "FloorExe", floorBar, FloorTxt);
             }
         });
        OnCallBack += callBack;
    }
    #endregion
    /// <summary>
    /// 点击关闭
    /// </summary>
    public void OnClickClose()
    {
        // enabled acts as a guard. It is set when the scale-in ends and cleared here, so a second
        // click during the close does nothing.
        if (enabled)
        {
            enabled = false;
            AudioManager.Instance.PlaySoundEffect("UI/button_shop_close", 1);
            container.DOScale(0, 0.5f).SetEase(Ease.InBack);
            // The mask fade starts at 0.3 seconds and ends at 0.6, after the 0.5-second scale-out.
            // Only then is "LV_FINISH" sent and the object destroyed.
            maskImg.DOFade(0f, 0.3f).SetDelay(0.3f).
                    OnComplete(() =>
                    {
                        //执行成功操作
                        Messenger.DispatchEvent("LV_FINISH");
                        Destroy(gameObject);
                    });
        }
    }

    void OnDestroy()
    {
        // srList holds only sprites that arrived through LoadSprToController. Each texture is
        // destroyed before its sprite, because the sprite is what leads to the texture.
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
    /// Loads the RoleJf prefab from Resources, parents it under the object tagged Canvas and
    /// centers it. Returns null when the prefab is missing, and throws if no object carries that
    /// tag.
    /// </summary>
    public static RoleJfController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("RoleJf");
        if (prefab)
        {
            RectTransform trans = Instantiate(prefab);
            trans.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            return trans.GetComponent<RoleJfController>();
        }
        else
            return null;
    }
    /// <summary>
    /// Adds a random 10 to 49 points (the int Range excludes 50) to one skill's saved experience,
    /// and 100 points make a level. Example: level 3 with 80 points gaining 30 reaches 110. The bar
    /// fills, and level 4 with 10 points is saved. One second later the text reads Lv.4 and
    /// bounces, and the bar restarts at 0 and moves to 0.1.
    /// </summary>
    void SetSkillProgress(int addExe,string lvPath,string exePath,ProgressBar bar,Text text)
    {
        int skillLv = PlayerPrefs.GetInt(lvPath, 1);
        int skillExe = PlayerPrefs.GetInt(exePath, 0);
        skillExe += UnityEngine.Random.Range(10, 50);
        int partExe = 0;
        /// <summary>
        /// 升级
        /// </summary>
        if (skillExe >= 100)
        {
            // Only one level is gained per call. With saved points below 100, the rest here is at
            // most 48, since 99 + 49 = 148.
            partExe = skillExe - 100;
            bar.SetProgressValue(1f,1f);
            skillLv++;
            PlayerPrefs.SetInt(lvPath,skillLv);
            PlayerPrefs.SetInt(exePath, partExe);
            AfterTime(1f, () =>
            {
                text.text = "Lv." + skillLv;
                float scaleRate = 1f;
                Sequence sequence = DOTween.Sequence();
                sequence.Append(text.transform.DOScale(new Vector3(scaleRate + 0.1f, scaleRate - 0.1f, 1), 0.15f));
                sequence.Append(text.transform.DOScale(new Vector3(scaleRate - 0.1f, scaleRate + 0.1f, 1), 0.2f));
                sequence.Append(text.transform.DOScale(new Vector3(scaleRate, scaleRate, 1), 0.15f));
                sequence.Play().OnComplete(()=>
                {
                    // The text object must carry a ParticleSystem, which plays when the bounce
                    // ends.
                    text.GetComponent<ParticleSystem>().Play();
                    AudioManager.Instance.PlaySoundEffect("Tools/particle", 1);
                });
                // Setting progress to 0 snaps the full bar back before the rest is shown. At
                // exactly 100 points the rest is 0 and the bar stays empty.
                bar.progress = 0;
                if (partExe != 0)
                {
                    bar.SetProgressValue(1f, partExe / 100f);
                }
            });
        }
        else
        {
            // Below 100 the level is saved unchanged and the bar goes to the new fraction; for
            // example, 40 points show as 0.4.
            PlayerPrefs.SetInt(lvPath, skillLv);
            PlayerPrefs.SetInt(exePath, skillExe);
            bar.SetProgressValue(1f, skillExe / 100f);
            AfterTime(1f, () =>
                {
                    text.text = "Lv." + skillLv;
                });
        }
    }
    /// <summary>
    /// Shows a skill's saved level and progress without changing them. Missing keys read as level 1
    /// with 0 points, so a first run shows Lv.1 and an empty bar.
    /// </summary>
    void PreAdd(ref int addExe, string lvPath, string exePath, ProgressBar bar, Text text)
    {
        int skillLv = PlayerPrefs.GetInt(lvPath, 1);
        text.text = "Lv." + skillLv;
        int skillExe = PlayerPrefs.GetInt(exePath, 0);
        bar.progress = skillExe / 100f;
    }
    /// <summary>
    /// 延迟时间显示
    /// </summary>
    public void AfterTime(float time, Action call = null)
    {
        // The delay runs as a coroutine on this object, so destroying the popup before it ends
        // drops the callback.
        StartCoroutine(DelayTimeBegin(time, call));
    }
    IEnumerator DelayTimeBegin(float time, Action callBack)
    {
        yield return new WaitForSeconds(time);
        if (callBack != null)
            callBack();
    }
    //ui图片
    public void LoadOrReplaceTexByUi(string url, Action<Sprite> callBack = null)
    {
        // Unlike LoadSprToController, this does not put the sprite into srList, so OnDestroy
        // leaves it and its texture to the caller.
        StartCoroutine(LoadTextureAndReplaceByUi(url, callBack));
    }
    /// <summary>
    /// 加载图片并替换
    /// </summary>
    IEnumerator LoadTextureAndReplaceByUi(string url, Action<Sprite> callBack)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                var t2d = www.textureNonReadable;
                t2d.wrapMode = TextureWrapMode.Repeat;
                if (callBack != null)
                    callBack(Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), Vector2.one * 0.5f, 100f, 0, SpriteMeshType.FullRect));
                t2d.name = url;
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }
        www.Dispose();
    }
}
