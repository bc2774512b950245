/*
 * Runs the home scene's sprite stage: PreLoad binds the background, play button and logo sprites,
 * reads whether the story is unlocked into GameManager and, outside the editor, creates save
 * folders. StartUp schedules a timed intro in which the play button grows in, the logo drops and
 * HomeUI's buttons slide in. Two flags gate input: m_isPlayClick enables taps once the play button
 * appears and is cleared when a scene change starts, and m_isTitleClick enables logo taps after
 * the drop. Play and story taps hand off to a Loading prefab targeting Map or Comic.
 */
using System;
using System.IO;
using UnityEngine;
using DG.Tweening;

public class HomeView : CommonViewManager
{
	private Transform m_bgTrans;
	private Transform m_playTrans;
	private Transform m_logoTrans;

	/// <summary>
	/// Set once the play button finishes growing; cleared before any scene change so a second tap
	/// cannot spawn another Loading.
	/// </summary>
	private bool m_isPlayClick;
	private bool m_isTitleClick;
	/// <summary>
	/// GUID of the intro music; empty means none is held, which StartUp and the 5 s callback both
	/// check.
	/// </summary>
	private string m_introMusicId;

	public override void PreLoad()
	{
		BindController();

	    m_bgTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/Lv0/022_home.png", ResManager.AssetPath.StreamingAssets).sprite;
	    m_playTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/Lv0/playbutton.png", ResManager.AssetPath.StreamingAssets).sprite;
        m_logoTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("DALMELIA0022/Lv0/Logo.png", ResManager.AssetPath.StreamingAssets).sprite;

        // Story counts as unlocked only when the saved "story" value is 1; with no saved value it
        // defaults to 0, so the play button leads to Comic.
        GameManager.Instance.unlockStory = 1 == PlayerPrefs.GetInt("story", 0);

        SetSaveMovieInfo();
    }

	private void OnDestroy()
	{
		ResManager.Instance.DisposeAll(false);
	}

	public override void BindController()
	{
		m_bgTrans = transform.Find("BgObj/BgSpr");

		m_playTrans = transform.Find("BgObj/PlaySpr");
		m_logoTrans = transform.Find("BgObj/LogoSpr");
	}

    private void SetSaveMovieInfo()
    {
        // Folder creation is skipped in the Windows or macOS editor. File.Exists is false for a
        // directory path, so CreateDirectory is reached each time; it leaves an existing directory
        // unchanged.
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
        {
            if (!File.Exists(Application.persistentDataPath + "/MoveSave1"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/MoveSave1");
            }
            if (!File.Exists(Application.persistentDataPath + "/MoveSave2"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/MoveSave2");
            }
            if (!File.Exists(Application.persistentDataPath + "/LocalSave"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/LocalSave");
            }
        }
    }

    public override void StartUp()
	{
	    // Starts the intro music only if no GUID is held, so a repeated StartUp does not layer a
	    // second copy.
	    if (string.IsNullOrEmpty(m_introMusicId))
	    {
	        m_introMusicId=AudioManager.Instance.PlayMusic("LVAll/roller animation");
	    }

	    // At 5.5 s the play button scales to 1 over 0.75 s, then pulses between 1 and 0.9 forever;
	    // taps are accepted from about 6.25 s.
	    AfterTime(5.5f,
			() => m_playTrans.DOScale(Vector3.one, 0.75f).OnComplete(() =>
			{
				m_playTrans.DOScale(Vector3.one * 0.9f, 1f).SetLoops(-1, LoopType.Yoyo);
				m_isPlayClick = true;
			}));

        AfterTime(6.0f,
            () =>
            {
                AudioManager.Instance.PlaySoundEffect("LVAll/toolspageturn");
            });

        // At 5 s the intro music stops and the logo drops to y 3.8 over 2 s, so the title voice,
        // logo pulse, HomeUI button slide-in and title taps follow at about 7 s.
        AfterTime(5,
			() =>
			{
				// play title animation
			    if (!string.IsNullOrEmpty(m_introMusicId))
			    {
			        AudioManager.Instance.StopMusicByGUID(m_introMusicId);
			        m_introMusicId = string.Empty;
			    }
				m_logoTrans.DOLocalMove(new Vector3(0, 3.8f, 0), 2f).SetEase(Ease.OutBounce).OnComplete(() =>
				{
					AudioManager.Instance.PlaySoundEffect("VO/0022 title");
					m_logoTrans.DOScale(Vector3.one * 0.9f, 1f).SetLoops(-1, LoopType.Yoyo);
					HomeController.Instance.uiController.ShowOtherButtons();
					m_isTitleClick = true;
				});
			});
	}

	private void OnClick(SpriteLayerInputManager.TouchEvent evt)
	{
		if (evt == null || evt.pointerOnObject == null)
			return;
		// Every tap, the logo included, is ignored until the play button is live and again once
		// play has been pressed.
		if (!m_isPlayClick)
			return;

        // Squash-and-stretch of 0.15 + 0.2 + 0.15 = 0.5 s, built on whichever object was hit.
        Sequence sequence = DOTween.Sequence();
        Transform btnTrans = evt.pointerOnObject.transform;
        sequence.Append(btnTrans.DOScale(new Vector3(1.05f, 0.95f, 1), 0.15f));
        sequence.Append(btnTrans.DOScale(new Vector3(0.95f, 1.05f, 1), 0.2f));
        sequence.Append(btnTrans.DOScale(Vector3.one, 0.15f));

        // 点击title时
        if (evt.pointerOnObject.name.Equals(m_logoTrans.name) && m_isTitleClick)
        {
            // The looping logo pulse is killed so it does not fight the squash; it is restarted
            // when the sequence completes.
            m_logoTrans.DOKill();
            sequence.Play();
            sequence.OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("UI/button_common");
                AudioManager.Instance.PlaySoundEffect("VO/0022 title");
                m_logoTrans.DOScale(Vector3.one * 0.9f, 1f).SetLoops(-1, LoopType.Yoyo);
            });
        }

		// 点击play按钮时
		if(evt.pointerOnObject.name.Equals(m_playTrans.name) && m_isPlayClick)
		{
			// Cleared before the animation so taps during the 0.5 s squash cannot queue another
			// scene load.
			m_isPlayClick = false;
            sequence.Play();
            sequence.OnComplete(() => {
                // Expects the pressed object to have a child named "ps" carrying a ParticleSystem.
                evt.pressObject.transform.Find("ps").GetComponent<ParticleSystem>().Play();
                AudioManager.Instance.PlaySoundEffect("UI/button_play");
                // With the story unlocked the saved "candyAd" value is reset and Map loads;
                // otherwise Comic loads.
                if (GameManager.Instance.unlockStory)
                {
                    PlayerPrefs.SetInt("candyAd", 0);
                    NextScene("Map", 1.5f);
                }
                else
                {
                    NextScene("Comic", 1.5f);
                }
            });
        }
	}

	public void GotoStoryScene()
	{
		// The click sound plays even when the call is ignored; the shared m_isPlayClick gate keeps
		// this and the play button from both starting a load.
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		if (!m_isPlayClick)
			return;
		m_isPlayClick = false;
		NextScene("Comic", 1.5f);
	}

	private void NextScene(string sceneName, float time)
	{
		// Loads the Loading prefab and passes it the target scene and delay, e.g. "Comic" with 1.5
		// s; this method only configures the instance.
		Loading load = Instantiate(Resources.Load<Loading>("Loading"));
		load.nextScene = sceneName;
		load.delay = time;
	}
}
