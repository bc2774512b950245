/*
 * Sets up the level-two page: Init preloads the UI and view, and after loading is removed it
 * starts music, enters a module and shows a scene lock whose callback hides two objects and starts
 * the view.
 */
using UnityEngine;

public class Lv2Controller : GamePageManager
{
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static Lv2Controller Instance ;
    public Lv2Ui ui;
    public Lv2View view;

    private void Awake() {
        Instance = this;
    }
    protected override void Init()
    {
        ui.PreLoad();
        view.PreLoad();
    }
    protected override void OnLoadingRemoved()
    { 
       
        AudioManager.Instance.PlayBgMusic("BGM/3 - spa,makeup,hair", true, true);
        PlayerPrefs.SetInt("MyAds", 1);
        ModuleManager.Instance.EnterModule("dailycare1.0_core_makeup",false);
        // Saving side icons, hiding objects and starting the view all wait for ShowSceneLock to
        // invoke this callback.
        ShowSceneLock("lv2", ()=>{
            UnlockManager.instance.SaveSideIconUnlockByLv("lv2");
                ui.hideObj1.SetActive(false);
                ui.hideObj2.SetActive(false);
                view.StartUp();
            });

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
