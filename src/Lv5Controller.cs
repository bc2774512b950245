/*
 * Drives this level's page by preloading its UI and view, then starting music, module tracking and
 * the view once loading ends and the scene lock callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 教具准备关 控制器
/// </summary>
public class Lv5Controller : GamePageManager
{
    public static Lv5Controller Instance;

    public Lv5Ui ui;

    public Lv5View view;
    void Awake()
    {
        // Each Awake overwrites the static Instance, so it points at the most recently woken
        // controller.
        Instance = this;
    }

    #region 系统函数

    /// <summary>
    /// 补充父类的虚方法
    /// </summary>
    protected override void Init()
    {
        ui.PreLoad();
        view.PreLoad();
    }

    /// <summary>
    /// 自定义白屏移除后开始游戏逻辑
    /// </summary>
    protected override void OnLoadingRemoved()
    {
        AudioManager.Instance.PlayBgMusic("BGM/2", true, true);
        PlayerPrefs.SetInt("MyAds", 1);
        ModuleManager.Instance.EnterModule("dailycare1.0_core_training", false);

        // The side-icon unlock save and view start-up wait until ShowSceneLock invokes this
        // callback.
        ShowSceneLock("lv5", () =>
        {
            UnlockManager.instance.SaveSideIconUnlockByLv("lv5");
            view.StartUp();
        });
    }

    /// <summary>
    /// Unlock events go to the UI first, then the view.
    /// </summary>
    protected override void OnUnlockContents()
    {
        ui.UnlockContents();
        view.UnlockContents();
    } 
    
    protected override void OnUnlockLevels()
    {
        ui.UnlockLevels();
        view.UnlockLevels();
    }

    #endregion
}
