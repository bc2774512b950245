using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the page UI scripts. The page's controller calls PreLoad, which binds the child
/// objects (BindController) and loads their art.
/// </summary>
public class CommonUIManager : MonoBehaviour
{
    public Button buttonFinish;
    public RectTransform firSelectTrans;
    public RectTransform secSelectTrans;
    public RectTransform secondContent;
    public GameObject maskObj;

    public virtual void PreLoad()
    {
    }

    public virtual void BindController()
    {
    }

    public virtual void OnClickFinish()
    {
    }

    public void ShowFinishBtn()
    {
        // TODO
    }

    public void HideFinishBtn()
    {
        // TODO
    }

    public void ShowFirSelect()
    {
        // TODO
    }

    public void HideFirSelect()
    {
        // TODO
    }

    protected void ShowSecSelect(RectTransform icons)
    {
        // TODO
    }

    /// <summary>
    /// Shows or hides the tool's progress bar at the top.
    /// </summary>
    public void ShowProgress(bool show)
    {
        transform.Find("AnchorTop/Progress").gameObject.SetActive(show);
    }

    /// <summary>
    /// Fills the tool's progress bar to value (0..1). A sound, when given, plays each time the
    /// fill passes another tenth, as the tool keeps working.
    /// </summary>
    public void SetProgress(float value, string audioPath = null)
    {
        Image bar = transform.Find("AnchorTop/Progress/Bar").GetComponent<Image>();
        int lastTenth = (int)(bar.fillAmount * 10f);
        bar.fillAmount = value;
        if (!string.IsNullOrEmpty(audioPath) && (int)(value * 10f) != lastTenth)
        {
            AudioManager.Instance.PlaySoundEffect(audioPath);
        }
    }

    public void TipWindowOpen(GameObject window, Action cb)
    {
        // TODO
    }

    public void TipWindowClose(GameObject window, Action cb)
    {
        // TODO
    }

    protected Transform CloneShowDialog(string name, Vector2 pos = default(Vector2))
    {
        // TODO
        return null;
    }

    protected void SetCaracterInfo(Transform dialogTrans, string armPath, string animName, float scale, Vector2 pos, Action cb = null)
    {
        // TODO
    }

    protected void SetTxtInfo(Transform dialogTrans, string txt, Vector2 pos)
    {
        // TODO
    }

    protected void SetDialogInfo(Transform dialogTrans, Vector2 size, Vector2 offset1, Vector2 offset2, Vector2 offset3, bool flag)
    {
        // TODO
    }

    protected void ShowCaracter(Transform dialogTrans, Action cb)
    {
        // TODO
    }

    protected void ScaleDialogOnly(Transform dialogTrans, bool show = true)
    {
        // TODO
    }

    /// <summary>
    /// Runs cb after the given seconds of scaled time, as a coroutine of this component, so
    /// StopAllCoroutines cancels it.
    /// </summary>
    protected void AfterTime(float seconds, Action cb)
    {
        StartCoroutine(AfterTimeRoutine(seconds, cb));
    }

    private IEnumerator AfterTimeRoutine(float seconds, Action cb)
    {
        yield return new WaitForSeconds(seconds);
        if (cb != null)
        {
            cb();
        }
    }
}
