/*
 * Abstract page base that drives start-up. Start hooks ad events and begins preloading;
 * PreLoadComplete then registers unlock listeners, runs the subclass's Init, positions
 * bottomAnchor for the banner and clears the loading screen, possibly after a full-screen candy
 * ad, leading to OnLoadingRemoved. Ad events pause game time for candy ads and move bottomAnchor
 * for banners. Random voice lines play on two AudioSources that are added on demand, each limited
 * by its own call counter. OnDestroy removes the listener and ad subscriptions made here.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public abstract class GamePageManager : BasePageManager
{
    /// <summary>
    /// Refers to the page whose Start ran most recently.
    /// </summary>
    public static GamePageManager gamePageInstance;

    public RectTransform bottomAnchor;

    private bool isShowAdd;

    /// <summary>
    /// With no preload assets, PreLoadComplete, Init and RemoveLoading all run inside StartPreLoad,
    /// before Start returns.
    /// </summary>
    protected virtual void Start()
    {
        PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemoveHandler;
        gamePageInstance = this;
        StartPreLoad();
        PluginManager.Instance.OnAdsWillRemoveHandler += OnCandyAdsRemoveHandler;
    }

    private void OnAdsShowHandler(AdType at)
    {
        if (at == AdType.CandyAd)
        {
            // Game time stops while a candy ad is up and returns to 1 when that ad is removed.
            Time.timeScale = 0f;
        }
        else if (at == AdType.BannerAd)
        {
            if (bottomAnchor)
            {
                // With a banner shown, the anchor sits at y -480, 100 units above the -580 used
                // without one.
                bottomAnchor.anchoredPosition = new Vector2(-145, -480f);
            }
        }
    }

    private void OnAdsRemoveHandler(AdType at)
    {
        if (at == AdType.CandyAd)
        {
            Time.timeScale = 1f;
        }
        else if (at == AdType.BannerAd)
        {
            if (bottomAnchor)
            {
                bottomAnchor.anchoredPosition = new Vector2(-145, -580);
            }
        }
    }

    protected override void PreLoadComplete(ResManager.Asset[] assetArray)
    {
        base.PreLoadComplete(assetArray);
        // OnDestroy removes these same three listeners.
        Messenger.AddListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        Messenger.AddListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
        Messenger.AddListener(GameManager.EVENT_UNLOCK_CARACTERS, OnUnlockCaracters);
        Init();

        if (bottomAnchor)
        {
            // The starting position matches the banner handlers: no banner is assumed once ads are
            // removed by purchase.
            if (PluginManager.Instance.IsAdRemovedByIAP)
            {
                bottomAnchor.anchoredPosition = new Vector2(-145, -580f);
            }
            else
            {
                bottomAnchor.anchoredPosition = new Vector2(-145, -480f);
            }
        }
        RemoveLoading();
    }

    /// <summary>
    /// 糖果广告
    /// </summary>
    /// <param name="cb">Cb.</param>
    public void OnCandyAds(Action cb = null)
    {
        // Only a stored 1 turns candy ads on; a missing key reads as 0, so cb runs right away.
        int openCandyAd = PlayerPrefs.GetInt("candyAd",0);
        if (openCandyAd == 1)
        {
            if (!PluginManager.Instance.IsAdRemovedByIAP )
            {
                // When an ad shows, cb is not called: OnCandyAdsRemoveHandler removes the block
                // layer and the loading screen when the ad closes.
                NewBlockLayer.Show(Color.black, false, () =>
                {
                    RemoveNativeBlack();
                    if (!PluginManager.Instance.adsPlugin.ShowAd((int)AdType.CandyAd))
                    {
                        // ShowAd returning false means no ad appeared, so the black layer comes
                        // off at once and the page goes on through cb.
                        NewBlockLayer.Remove(0f, false);
                        if (cb != null) cb();
                    }
                });
            }
            else if (cb != null)
            {
                cb();
            }
        }
        else if (cb != null)
        {
            cb();
        }
        RemoveNativeBlack();
    }

    private void OnCandyAdsRemoveHandler(AdType type)
    {
        // Lock ads are handled here too, although OnCandyAds only requests candy ads.
        if (type == AdType.CandyAd || type == AdType.LockAd)
        {
            NewBlockLayer.Remove();
            // A lock ad can close after the loading screen is gone.
            if (Loading.current) Loading.current.Remove();
            RemoveNativeBlack();
        }
    }

    public void RemoveNativeBlack()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
    }

    //移除Loading
    protected void RemoveLoading()
    {
        if (Loading.current)
        {
            // If loading has already reached its end, the candy ad step runs now; otherwise it
            // waits for OnLoadEnd. In both cases the step's callback removes the loading screen.
            if (Loading.current.loadingProgressIsEnd)
            {
                OnCandyAds(() =>
                {
                    Loading.current.Remove();
                });
            }
            else
            {
                Loading.current.OnLoadEnd += (Loading loading) =>
                {
                    OnCandyAds(() =>
                    {
                        Loading.current.Remove();
                    });
                };
            }
            // Subclasses learn that the loading screen was removed through OnLoadingRemoved.
            Loading.current.OnRemoved += (Loading loading) =>
            {
                OnLoadingRemoved();
            };

        }
        else
        {
            // Without a loading screen, the page goes straight to OnLoadingRemoved and the candy
            // ad step is skipped.
            OnLoadingRemoved();
        }
    }

    protected abstract void Init();

    protected virtual void OnUnlockContents()
    { }

    protected virtual void OnUnlockLevels()
    { }

    protected virtual void OnUnlockCaracters()
    { }

    protected abstract void OnLoadingRemoved();

    #region 声音 
    public string[] sounds = new string[] {"common 1",
"common 2","common 3",
"common 4","common 5",
"common 6","common 7","common 8","common 9"};
    /// <summary>
    /// 播放音效对象
    /// </summary>
    /// <value>The sound audio.</value>
    AudioSource soundAudio
    {
        get
        {
            // Unity's null test also catches a destroyed component, so a fresh AudioSource is
            // added on first use or after the old one was destroyed.
            if (!m_soundAudio)
            {
                m_soundAudio = gameObject.AddComponent<AudioSource>();
                m_soundAudio.loop = false;
                m_soundAudio.playOnAwake = false;
            }
            return m_soundAudio;
        }
    }
    private AudioSource m_soundAudio;


    private int m_soundIndex = -1;

    protected int randCount = 3; // 随机播放次数

    private int m_randCount = 3; // 随机播放次数

    /// <summary>
    /// 播放随机音效
    /// </summary>
    public void PlayRandomSound()
    {
        // The counter wraps at randCount, and a sound plays only when it wraps: starting at 3 with
        // randCount 3, calls 1, 4 and 7 play and the calls between stay silent.
        m_randCount++;
        if (m_randCount >= randCount)
        {
            m_randCount = 0;
        }

        if (m_randCount == 0)
        {
            // Draws again until the pick differs from the last one, so with two or more sounds the
            // same one never plays twice in a row.
            while (true)
            {
                int i = UnityEngine.Random.Range(0, sounds.Length);
                if (m_soundIndex != i || sounds.Length < 2)
                {
                    m_soundIndex = i;
                    break;
                }
            }
            AudioClip clip = Resources.Load<AudioClip>("Voices/" + sounds[m_soundIndex]);
            soundAudio.PlayOneShot(clip, 1f);
        }
    }

    /// <summary>
    /// 主动调用随机音效
    /// </summary>
    public void PlayRandomSoundImmediately(){
        // Plays on every call but still advances the shared counter, which shortens the wait for
        // the next PlayRandomSound. The counter may pass randCount here; it wraps on that next
        // call.
        m_randCount++;
        while (true)
        {
            int i = UnityEngine.Random.Range(0, sounds.Length);
            if (m_soundIndex != i || sounds.Length < 2)
            {
                m_soundIndex = i;
                break;
            }
        }
        AudioClip clip = Resources.Load<AudioClip>("Voices/" + sounds[m_soundIndex]);
        soundAudio.PlayOneShot(clip, 1f);
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="path">相对于 Resources 目录的路径，不带后缀.</param>
    public void PlayAudio(string path, bool addRandomCount = true)
    {
        // When addRandomCount is true, this clip counts toward the random-sound cycle.
        if (addRandomCount) m_randCount++;
        AudioClip clip = Resources.Load<AudioClip>(path);
        soundAudio.PlayOneShot(clip, 1f);
    }

    /// <summary>
    /// 停止播放音效
    /// </summary>
    public void StopSound()
    {
        // Stops only soundAudio, including one-shots from PlayAudio; soundEffectAudio keeps
        // playing.
        soundAudio.Stop();
    }

    /// <summary>
    /// 音效播放对象
    /// </summary>
    /// <value>The sound audio.</value>
    AudioSource soundEffectAudio
    {
        get
        {
            if (!m_soundEffectAudio)
            {
                m_soundEffectAudio = gameObject.AddComponent<AudioSource>();
                m_soundEffectAudio.loop = false;
                m_soundEffectAudio.playOnAwake = false;
            }
            return m_soundEffectAudio;
        }
    }

    private AudioSource m_soundEffectAudio;
    private int m_soundEffectIndex = -1;
    protected string[] soundEffects = new string[] { "1 - Amazing","2 - Fantastic",
		"3 - Looks Cute","4 - Perfect",
		"5 - wow"};

    protected int randEffectCount = 3; // 随机播放次数

    private int m_randEffectCount = 3; // 随机播放次数

    /// <summary>
    /// 播放随机音效
    /// </summary>
    public void PlayRandomSoundEffect()
    {
        // Uses the same wrap-and-play scheme as PlayRandomSound, with its own counter, last index
        // and folder.
        m_randEffectCount++;
        if (m_randEffectCount >= randEffectCount)
        {
            m_randEffectCount = 0;
        }

        if (m_randEffectCount == 0)
        {
            while (true)
            {
                int i = UnityEngine.Random.Range(0, soundEffects.Length);
                if (m_soundEffectIndex != i || soundEffects.Length < 2)
                {
                    m_soundEffectIndex = i;
                    break;
                }
            }
            AudioClip clip = Resources.Load<AudioClip>("VO/dress/" + soundEffects[m_soundEffectIndex]);
            soundEffectAudio.PlayOneShot(clip, 1f);
        }
    }
    #endregion

    public void ShowSceneLock(string sceneId, Action onLockRemoved)
    {
        // An unlocked scene calls onLockRemoved at once. For a locked scene the callback is handed
        // to the lock overlay together with the scene id.
        if (!UnlockManager.instance.GetMapSceneUnlockStatus(sceneId))
        {
            Transform tfPrefabContainer = Resources.Load<Transform>("SceneLocked");
            Transform tfInstance = Instantiate(tfPrefabContainer);
            ScenLockedController slc = tfInstance.GetComponent<ScenLockedController>();
            slc.unlockId = sceneId;
            slc.removed = onLockRemoved;
            Transform tfCanvasTop = GameObject.FindWithTag("Canvas").transform;
            // SetParent keeps the world transform by default, so scale and position are reset
            // afterwards. As the first sibling, the overlay is drawn beneath the canvas's other
            // children.
            tfInstance.SetParent(tfCanvasTop);
            tfInstance.SetAsFirstSibling();
            tfInstance.localScale = Vector3.one;
            tfInstance.localPosition = Vector3.zero;
        }
        else
        {
            if (onLockRemoved != null)
            {
                onLockRemoved();
            }
        }
    }

    protected override void OnDestroy()
    {
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_CARACTERS, OnUnlockCaracters);
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;
        PluginManager.Instance.OnAdsWillRemoveHandler -= OnCandyAdsRemoveHandler;
        // base.OnDestroy disposes ResManager resources after the unsubscriptions.
        base.OnDestroy();
    }
}
