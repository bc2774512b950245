/*
 * Drives the home screen's overlay buttons: PreLoad finds the privacy, audio toggle, shop, rate-us
 * and story buttons, loads their sprites, records each one's anchored position and pushes it away
 * from that resting place. ShowOtherButtons, called by HomeView once the title animation ends,
 * tweens them back to the recorded spots, so PreLoad must run first. The audio toggle keeps a mute
 * flag in PlayerPrefs. The other click handlers play a button sound and then open a pop-up or a
 * web page.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeUI : CommonUIManager
{
	private Transform m_urlTrans;
	private Transform m_musicTrans;
	private Transform m_musicOffTrans;
	private Transform m_iapTrans;
    private Transform m_rusTrans;
    private Transform m_storyTrans;

    private Vector2 m_shopPos;
	private Vector2 m_soundPos;
	private Vector2 m_privacyPos;
    private Vector2 m_rateUsPos;
    private Vector2 m_storyPos;

    public override void PreLoad()
	{
	    // Binding has to come first because every sprite assignment and InitBtnPos below
	    // dereference the transforms it looks up.
	    BindController();

	    m_urlTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/privacypolicy.png", ResManager.AssetPath.StreamingAssets).sprite;
	    m_musicTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/music.png", ResManager.AssetPath.StreamingAssets).sprite;
	    m_musicOffTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/off.png", ResManager.AssetPath.StreamingAssets).sprite;
	    m_iapTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/store_2.png", ResManager.AssetPath.StreamingAssets).sprite;
        m_rusTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/rateus_2.png", ResManager.AssetPath.StreamingAssets).sprite;
        m_storyTrans.GetComponent<Image>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/UI/intro.png", ResManager.AssetPath.StreamingAssets).sprite;

        InitBtnPos();
	}

	private void OnDestroy()
	{
		// Hands off to ResManager.DisposeAll when this UI is destroyed, paired with the GetAsset
		// loads in PreLoad.
		ResManager.Instance.DisposeAll(false);
	}

	public override void BindController()
	{
		m_urlTrans = transform.Find("ButtonPrivacy");
		m_musicTrans = transform.Find("ToggleAudio/Background");
		m_musicOffTrans = transform.Find("ToggleAudio/Background/Checkmark");
		m_iapTrans = transform.Find("BottomLeft/ButtonIAP");
        m_rusTrans = transform.Find("BottomLeft/ButtonRateus");
        m_storyTrans = transform.Find("TopRight/IntroBtn");
    }
    private void InitBtnPos()
	{
        RectTransform iapRect = m_iapTrans.GetComponent<RectTransform>();
        RectTransform musicRect = m_musicTrans.GetComponent<RectTransform>();
        RectTransform urlRect = m_urlTrans.GetComponent<RectTransform>();
        RectTransform rusRect = m_rusTrans.GetComponent<RectTransform>();
        RectTransform storyRect = m_storyTrans.GetComponent<RectTransform>();
        Toggle toggle = m_musicTrans.parent.GetComponent<Toggle>();

        // Resting positions are captured before the offsets below, because ShowOtherButtons tweens
        // back to exactly these values.
        m_shopPos = iapRect.anchoredPosition;
		m_soundPos = musicRect.anchoredPosition;
		m_privacyPos = urlRect.anchoredPosition;
        m_rateUsPos = rusRect.anchoredPosition;
        m_storyPos = storyRect.anchoredPosition;

        // Top buttons start 200 units higher, e.g. a button resting at (0, -80) starts at (0, 120)
        // and drops back in 0.5 s.
        storyRect.anchoredPosition += Vector2.up * 200f;
        musicRect.anchoredPosition += Vector2.up * 200f;
        urlRect.anchoredPosition += Vector2.up * 200f;
        // The bottom-left shop and rate-us buttons start 400 units to the left and return with an
        // OutBack ease, overshooting slightly before settling.
        iapRect.anchoredPosition += Vector2.left * 400f;
        rusRect.anchoredPosition += Vector2.left * 400f;

        // The saved "audio" value is 1 for sound on and 0 for muted, defaulting to 1, so the
        // toggle's isOn means muted.
        var music = PlayerPrefs.GetInt("audio", 1);
		toggle.isOn = music == 0;
		// The listener is added after isOn is restored, so restoring the saved state does not run
		// OnAudioChange, play a click or write PlayerPrefs.
		toggle.onValueChanged.AddListener(OnAudioChange);
	}

	public void ShowOtherButtons()
	{
        RectTransform iapRect = m_iapTrans.GetComponent<RectTransform>();
        RectTransform musicRect = m_musicTrans.GetComponent<RectTransform>();
        RectTransform urlRect = m_urlTrans.GetComponent<RectTransform>();
        RectTransform rusRect = m_rusTrans.GetComponent<RectTransform>();
        RectTransform storyRect = m_storyTrans.GetComponent<RectTransform>();

        urlRect.DOAnchorPos(m_privacyPos, 0.5f);
        musicRect.DOAnchorPos(m_soundPos, 0.5f);
        // The story button only comes back once the story is unlocked; otherwise it stays 200
        // units above its resting spot.
        if (GameManager.Instance.unlockStory)
        {
            storyRect.DOAnchorPos(m_storyPos, 0.5f);
        }
        iapRect.DOAnchorPos(m_shopPos, 0.5f).SetEase(Ease.OutBack);
        rusRect.DOAnchorPos(m_rateUsPos, 0.5f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("Tools/fly");
	}
	
	public void OnClickShop()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		Transform iapPopUp = Instantiate(Resources.Load<Transform>("IapPopUp"));
		// SetParent with one argument keeps world position, so local scale and position are reset
		// afterwards to centre the pop-up on the canvas at unit scale.
		iapPopUp.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		iapPopUp.localScale = Vector3.one;
		iapPopUp.localPosition = Vector3.zero;
	}

	private void OnAudioChange(bool isOn)
	{
		Toggle toggle = m_musicTrans.parent.GetComponent<Toggle>();
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		toggle.isOn = isOn;
		// A checked toggle mutes: it stores 0 and sets the global listener volume to 0; unchecking
		// stores 1 and restores volume 1, and Save writes the preference out immediately.
		PlayerPrefs.SetInt("audio", isOn ? 0 : 1);
		AudioListener.volume = isOn ? 0 : 1;
		PlayerPrefs.Save();
	}

	public void ShowPrivacy()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Application.OpenURL("http://www.kidstudio.example/privacy/");
    }

    public void ShowRateus()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // Same placement as OnClickShop: attach to the object tagged Canvas, then reset local
        // scale and position.
        RateUsPopUp rateUsPopUp = Instantiate<RateUsPopUp>(Resources.Load<RateUsPopUp>("RateUsPopUp"));
        rateUsPopUp.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        rateUsPopUp.transform.localScale = Vector3.one;
        rateUsPopUp.transform.localPosition = Vector3.zero;
    }
}
