/*
 * Entry point for level 6. Init preloads the view and then the UI. When loading is removed, it
 * starts music, sets an ad flag, enters a module and shows the scene lock, whose callback saves
 * the unlock, hides two objects and starts the view.
 */
using UnityEngine;
using DG.Tweening;

public class Lv6Controller : GamePageManager
{

    public static Lv6Controller Instance;
    public Lv6Ui ui;
    public Lv6View view;
    public Lv6Controller()
    {
        
    }
    
    void Awake ()
    {
        // Each Awake overwrites the static Instance, so other code reaches whichever controller
        // woke most recently.
        Instance = this;
    }

    protected override void Init()
    {
        view.PreLoad();
        ui.PreLoad();
       
    }

    protected override void OnLoadingRemoved()
    {
        AudioManager.Instance.PlayBgMusic("BGM/4 - shoes design", true, true);

        PlayerPrefs.SetInt("MyAds", 1);
        ModuleManager.Instance.EnterModule("dailycare1.0_core_design_skates",false);
        ShowSceneLock("lv6",()=>
        {
            UnlockManager.instance.SaveSideIconUnlockByLv("lv6");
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
