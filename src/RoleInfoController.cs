/*
 * Runs a role-information window for the main character: name, fans, rank, country, portrait and
 * three skill levels with progress bars. Awake finds nine child Images by path and starts a
 * download for each, using the same two bar images for all three skills. Callers create the window
 * with CreateAlert and then call Show. Show fills in the data at once, waits for all nine sprites,
 * then animates the window in, blocks map dragging and registers the caller's callback. While the
 * component is enabled, messages refresh the name and the country flag. Closing animates out,
 * sends MAP_WINDOW_CLOSE, fires the callbacks with true, destroys the window and allows dragging
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RoleInfoController : MonoBehaviour
{
    public static RoleInfoController instance;
    public Image maskImg;
    public Transform container;


    public Text nameTxt;
    public Text rankTxt;
    public Text fansTxt;
    public Text styleTxt;
    public Text FitnessTxt;
    public Text FloorTxt;

    public ProgressBar styleBar;
    public ProgressBar fitnessBar;
    public ProgressBar floorBar;

    public Image countryImg;
    public Image roleImg;
    public Image tempImg;

    /// <summary>
    /// Set by BindController. Each path must exist under this object, or Find returns null and the
    /// GetComponent call throws.
    /// </summary>
    private Image _bgImg;
    private Image _closeImg;
    private Image _cNameBImg;

    private Image _styleImg;
    private Image _styleSrImg;
    private Image _fitnessImg;
    private Image _fitnessSrImg;
    private Image _floorImg;
    private Image _floorSrImg;

    /// <summary>
    /// Collects callbacks passed to Show. OnClickClose fires them once and then clears the event.
    /// </summary>
    public event System.Action<bool> OnCallBack;

    public string bgPath;
    public string closePath;
    public string cnamePath;

    public string loadingBgPath;//背景条
    public string loadingPrePath;//加载条

    /// <summary>
    /// Holds every sprite this window loads, including each new flag from UpdateCountry, so
    /// OnDestroy can free sprites and textures together.
    /// </summary>
    private List<Sprite> srList;
    private bool m_loadCompelete = true;

    private void BindController()
    {
        _bgImg = transform.Find("BgObj/BgSr").GetComponent<Image>();
        _closeImg = transform.Find("BgObj/CloseBtn").GetComponent<Image>();
        _cNameBImg = transform.Find("InfoObj/cNamebtn").GetComponent<Image>();

        _styleImg = transform.Find("SkillObj/style").GetComponent<Image>();
        _styleSrImg = transform.Find("SkillObj/style/sr").GetComponent<Image>();
        _fitnessImg = transform.Find("SkillObj/Fitness").GetComponent<Image>();
        _fitnessSrImg = transform.Find("SkillObj/Fitness/sr").GetComponent<Image>();
        _floorImg = transform.Find("SkillObj/Floor").GetComponent<Image>();
        _floorSrImg = transform.Find("SkillObj/Floor/sr").GetComponent<Image>();
    }

    void Awake()
    {
        PreLoad();
    }

    void OnDestroy()
    {
        foreach (Sprite sr in srList)
        {
            if (sr != null)
            {
                DestroyImmediate(sr.texture);
                DestroyImmediate(sr);
            }
        }
    }

    void PreLoad()
    {
        srList = new List<Sprite>();
        srList.Clear();
        BindController();
        LoadSprToController(bgPath, _bgImg.gameObject);
        LoadSprToController(closePath, _closeImg.gameObject);
        LoadSprToController(cnamePath, _cNameBImg.gameObject);

        // Six of the nine loads use the two bar files, so each skill gets its own track and fill
        // sprite, each built from a separate texture.
        LoadSprToController(loadingBgPath, _styleImg.gameObject);
        LoadSprToController(loadingPrePath, _styleSrImg.gameObject);
        LoadSprToController(loadingBgPath, _fitnessImg.gameObject);
        LoadSprToController(loadingPrePath, _fitnessSrImg.gameObject);
        LoadSprToController(loadingBgPath, _floorImg.gameObject);
        LoadSprToController(loadingPrePath, _floorSrImg.gameObject);

    }


    void LoadSprToController(string path, GameObject obj)
    {
        LoadOrReplaceTexByUi(path, (Sprite sr) =>
        {
            if (sr != null)
            {
                srList.Add(sr);
                obj.GetComponent<Image>().sprite = sr;
                // Resizes the Image to the sprite's pixel size, so the layout follows the
                // dimensions of the loaded file.
                obj.GetComponent<Image>().SetNativeSize();
            }

        });
    }

    public void LoadOrReplaceTexByUi(string url, Action<Sprite> callBack = null)
    {
        StartCoroutine(LoadTextureAndReplaceByUi(url, callBack));
    }

    IEnumerator LoadTextureAndReplaceByUi(string url, Action<Sprite> callBack)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;

        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (callBack != null)
                {
                    // The sprite covers the whole texture with a centre pivot at 100 pixels per
                    // unit. The texture is named only after the callback has run.
                    callBack(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, PixelPerUnit));
                }
                tex.name = url;
            }
            else {
                if (callBack != null)
                {
                    callBack(null);

                }
            }
        }
        www.Dispose();
    }
    const float PixelPerUnit = 100.0f;

    void OnEnable()
    {
        // Subscribed only while enabled. Closing sets enabled to false, which runs OnDisable, so
        // updates stop as soon as the exit animation starts.
        Messenger.AddListener("UPDATE_COUNTRY", UpdateCountry);
        Messenger.AddListener("UPDATE_NAME", UpdateName);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("UPDATE_COUNTRY", UpdateCountry);
        Messenger.RemoveListener("UPDATE_NAME", UpdateName);
    }

    public void UpdateCountry()
    {
        // The saved RoleCountry value is used as a streaming-assets path. Each call loads a new
        // sprite and adds it to srList, and the sprite it replaces stays listed until OnDestroy.
        LoadSprToController(PlayerPrefs.GetString("RoleCountry"), countryImg.gameObject);
    }

    public void UpdateName()
    {
        if (nameTxt != null && nameTxt.GetComponent<Text>() != null)
        {
            // Uses the built-in default name when none has been saved.
            nameTxt.text = PlayerPrefs.GetString("RoleName", "Shelly");
        }
    }

    /// <summary>
    /// Must be called on an instance returned by CreateAlert. The text fields are filled at once,
    /// while the open animation waits in ShowByWait.
    /// </summary>
    public void Show(Sprite roleSpr, Sprite tempRoleSpr, Action<bool> callBack = null)
    {
        Messenger.DispatchEvent("MAP_WINDOW_OPEN");

        // Keeps the window invisible until every sprite has loaded.
        container.localScale = Vector3.zero;
        SetRoleInfo(roleSpr, tempRoleSpr);

        StartCoroutine(ShowByWait(roleSpr, tempRoleSpr, callBack));
    }

    bool JudgeLoadIsCompelete()
    {
        return _bgImg.sprite != null
            && _closeImg.sprite != null
            && _cNameBImg.sprite != null
            && _fitnessImg.sprite != null
            && _fitnessSrImg.sprite != null
            && _floorImg.sprite != null
            && _floorSrImg.sprite != null
            && _styleImg.sprite != null
            && _styleSrImg.sprite != null;
    }

    IEnumerator ShowByWait(Sprite roleSpr, Sprite tempRoleSpr, Action<bool> callBack = null)
    {
        yield return new WaitUntil(() => JudgeLoadIsCompelete());

        this.maskImg.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        // OnClickClose does nothing until this completion handler sets enabled to true, so the
        // window can be closed only after it has fully opened.
        this.container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(delegate ()
        {
            this.enabled = true;
            GameManager.Instance.canDrag = false;
        });

        // The callback is registered only after loading finishes, so a Show call whose images
        // never load never registers it.
        OnCallBack += callBack;

    }

    public void OnClickClose()
    {
        if (enabled)
        {
            enabled = false;
            AudioManager.Instance.PlaySoundEffect("UI/button_shop_close");
            this.container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
            // The fade ends at 0.6 s, after the 0.5 s scale-out, so teardown starts once both
            // animations are done.
            this.maskImg.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
            {
                Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
                if (OnCallBack != null)
                {
                    OnCallBack(true);
                }
                // Clearing the event makes sure each registered callback fires only once.
                OnCallBack = null;
                Destroy(gameObject);
                // Destroy is deferred to the end of the frame, so this line still runs.
                GameManager.Instance.canDrag = true;

            });
        }
    }

    public static RoleInfoController CreateAlert()
    {

        RectTransform prefab = Resources.Load<RectTransform>("RoleInfo");
        // Returns null if the RoleInfo prefab cannot be loaded from Resources. Otherwise the
        // window is placed at the centre of the object tagged Canvas.
        if (prefab)
        {
            RectTransform itemRt = UnityEngine.Object.Instantiate(prefab);
            itemRt.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            itemRt.localScale = Vector3.one;
            itemRt.localPosition = Vector3.zero;
            return itemRt.GetComponent<RoleInfoController>();
        }
        else
        {
            return null;
        }
    }

    public void SetRoleInfo(Sprite roleSpr, Sprite tempRoleSpr)
    {
        // Without a main role, nothing is updated, and the texts and images keep their prefab
        // values.
        if (MainRole.Instance == null || MainRole.Instance.role == null)
        {
            return;
        }
        var role = MainRole.Instance.role;
        nameTxt.text = PlayerPrefs.GetString("RoleName", "Shelly");
        fansTxt.text = role.fans.ToString();

        roleImg.sprite = roleSpr;
        tempImg.sprite = tempRoleSpr;

        rankTxt.text = MainRole.Instance.rank.ToString();

        // Each skill pairs a level key with an experience key in PlayerPrefs.
        SetSkillProgress("StyleLv", "StyleExe", ref styleBar, ref styleTxt);
        SetSkillProgress("FitnessLv", "FitnessExe", ref fitnessBar, ref FitnessTxt);
        SetSkillProgress("FloorLv", "FloorExe", ref floorBar, ref FloorTxt);

    }

    void SetSkillProgress(string lvPath, string exePath, ref ProgressBar bar, ref Text text)
    {
        // Defaults to level 1 with 0 experience when nothing has been saved.
        var lv = PlayerPrefs.GetInt(lvPath, 1);
        var exe = PlayerPrefs.GetInt(exePath, 0);
        // Reaching 100 experience raises the level by exactly one and resets experience to 0,
        // saving both. For example, level 3 with 130 becomes level 4 with 0, and the extra 30 is
        // dropped.
        if (exe >= 100)
        {
            lv++;
            exe = 0;
            PlayerPrefs.SetInt(lvPath, lv);
            PlayerPrefs.SetInt(exePath, exe);
        }
        // Experience is shown as a fraction of 100: 45 gives a bar at 0.45, labelled with the
        // current level, such as "Lv.3".
        bar.progress = exe / 100.0f;
        text.text = "Lv." + lv;
    }

    public void OnOpenCountry()
    {
        // Opens the country window without a callback. While this window stays enabled, it
        // refreshes its flag when UPDATE_COUNTRY arrives.
        CountryController.CreateAlert().Show(null);
    }

    public void OnOpenName()
    {
        // Opens the name window without a callback. The label is refreshed through the UPDATE_NAME
        // listener.
        NameController.CreateAlert().Show(null);
    }
}
