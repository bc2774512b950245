/*
 * Level 7 page controller that exposes itself through a static Instance and drives its Lv7Ui and
 * Lv7View through GamePageManager's lifecycle overrides.
 */
using UnityEngine;

public class Lv7Controller : GamePageManager {

    #region 控制器实例化

    public static Lv7Controller Instance;

    public Lv7Ui ui;
    public Lv7View view;

    private void Awake()
    {
        // Set in Awake so that other scripts can reach it before Init runs.
        Instance = this;
    }

    #endregion
    #region 重写方法

    protected override void Init()
    {
        // The book's pictures are set before either PreLoad runs.
        ui.bookObj.GetComponent<Book>().SetPic();
        view.PreLoad();
        ui.PreLoad();
    }

    protected override void OnLoadingRemoved()
    {
        AudioManager.Instance.PlayBgMusic("BGM/2 - map", true, true);
        // Stores 1 under the "MyAds" key before the module is entered.
        PlayerPrefs.SetInt("MyAds", 1);
        ModuleManager.Instance.EnterModule("dailycare1.0_core_competition", false);
        ui.hideObj2.SetActive(false);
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

    #endregion
}
