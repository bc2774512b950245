using UnityEngine;

/// <summary>
/// Root of the HomePage scene: Init preloads the view and the UI, and the home music and the view's
/// intro start once the loading screen is gone.
/// </summary>
public class HomeController : GamePageManager
{
	public static HomeController Instance;

	public HomeView view;
	public HomeUI uiController;

	void Awake()
	{
		Instance = this;
	}

	protected override void Init()
	{
		view.PreLoad();
		uiController.PreLoad();
	}

	protected override void OnLoadingRemoved()
	{
		AudioManager.Instance.StopAll();
		AudioManager.Instance.PlayBgMusic("BGM/1 - home, story");
		view.StartUp();
	}
}
