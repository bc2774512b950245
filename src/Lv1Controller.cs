/*
 * Forwards the GamePageManager hooks to its Lv1Ui and Lv1View: Init preloads both, and once
 * loading is removed it starts looping music, saves a preference, enters a module and starts the
 * view.
 */
using UnityEngine;

public class Lv1Controller : GamePageManager
{
	public static Lv1Controller Instance;

	public Lv1Ui ui;
	public Lv1View view;

	void Awake()
	{
		Instance = this;
	}

	protected override void Init()
	{
		ui.PreLoad();
		view.PreLoad();
	}

	protected override void OnLoadingRemoved()
	{
		AudioManager.Instance.PlayBgMusic("BGM/3 - spa,makeup,hair",true,true);
		PlayerPrefs.SetInt("MyAds",1);
		ModuleManager.Instance.EnterModule("dailycare1.0_noncore_spa",false);
		view.StartUp();
	}

	protected override void OnUnlockContents()
	{
		ui.UnlockContents();
	}

	protected override void OnUnlockLevels()
	{
		ui.UnlockLevels();
	}
}
