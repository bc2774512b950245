/*
 * Drives the level-4 page. Awake publishes the instance, and Init preloads the UI and then the
 * view. Once loading is removed, it starts the music and the module, then shows the scene lock;
 * when that completes, it records the unlock, hides two UI objects and starts the view.
 */
using MiniTooltip;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Lv4Controller : GamePageManager
{
    public static Lv4Controller Instance;
    public Lv4Ui ui = null;
    public Lv4View view = null;
    private void Awake()
    {
        // Set in Awake so other scripts can reach this controller through Instance.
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
        ModuleManager.Instance.EnterModule("dailycare1.0_core_hairsalon", false);
        // Everything in this callback runs only after the lock step for "lv4" completes.
        ShowSceneLock("lv4", () =>
        {
            UnlockManager.instance.SaveSideIconUnlockByLv("lv4");
            ui.hideObj3.SetActive(false);
            ui.hideObj2.SetActive(false);
            view.StartUp();
        });
    }

    /// <summary>
    /// 解锁内容
    /// </summary>
    protected override void OnUnlockContents()
    {
        ui.UnlockContents();
    }

    protected override void OnUnlockLevels()
    {
        ui.UnlockLevels();
    }
}
