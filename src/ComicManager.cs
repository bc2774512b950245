/*
 * Prepares the comic scene in two steps: Init hides the skip button and preloads the view, then,
 * once loading is removed, audio is reset to story music and the view starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicManager : GamePageManager
{
	public ComicView view;
	public Button skipBtn;

	protected override void Init()
	{
		skipBtn.enabled = false;
		skipBtn.transform.localScale = Vector3.zero;
		view.PreLoad();
	}

	protected override void OnLoadingRemoved()
	{
		AudioManager.Instance.StopAll();
		AudioManager.Instance.PlayBgMusic("BGM/1 - home, story");
		PlayerPrefs.SetInt("MyAds", 0);
        ModuleManager.Instance.EnterModule("dailycare1.0_core_story_intro");

        view.StartUp();
	}
}
