/*
 * Controls level three as a static singleton. Init preloads the view before the ui. Once loading
 * is removed it starts music, sets a preference and enters a module. Only when the scene-lock
 * callback runs does it hide two ui objects and start the view. The unlock hooks forward to the
 * ui.
 */
using UnityEngine;

/// <summary>
/// Lv3Controller.cs
/// Lv3功能的总控类
/// </summary>
public class Lv3Controller : GamePageManager {

    #region 变量声明

    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one referenced.
    /// </summary>
    public static Lv3Controller Instance;    //对自身引用
    public Lv3Ui ui;
    public Lv3View view;

    #endregion

    #region MonoBehaviour functions

    void Awake()
    {
        Instance = this;
    }

    #endregion

    #region IStateManager functions

    protected override void Init()
    {
        //预加载各种素材和游戏状态量
        view.PreLoad();
        ui.PreLoad();
    }

    #endregion

    #region GamePageController functions

    protected override void OnLoadingRemoved()
    {
        AudioManager.Instance.PlayBgMusic("BGM/3 - spa,makeup,hair", true, true);
        PlayerPrefs.SetInt("MyAds", 1);
        ModuleManager.Instance.EnterModule("dailycare1.0_core_dressup", false);
        //Lv3功能开始
        ShowSceneLock("lv3", () =>
        {
            // Runs only when ShowSceneLock invokes this callback, so the view does not start until
            // then.
            UnlockManager.instance.SaveSideIconUnlockByLv("lv3");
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

    #endregion

}
