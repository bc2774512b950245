/*
 * Map page controller. Init publishes the static Instance and preloads the view and UI. Once
 * loading is removed, it restarts audio with map music, resets "candyAd", enters the map module
 * and starts the view.
 */
using UnityEngine;

public class MapController : GamePageManager
{

    public static MapController Instance;

    [Space]
    public MapView view;
    public MapUi ui;

    protected override void Init()
    {
        Instance = this;
        view.PreLoad();
        ui.PreLoad();
    }

    protected override void OnLoadingRemoved()
    {
        AudioManager.Instance.StopAll(false);
        AudioManager.Instance.PlayBgMusic("BGM/2 - map", true, true);
        PlayerPrefs.SetInt("candyAd", 0);
        ModuleManager.Instance.EnterModule("dailycare1.0_map", false);
        view.StartUp();
    }

    protected override void OnUnlockContents()
    {

    }

    protected override void OnUnlockLevels()
    {
    }

}
