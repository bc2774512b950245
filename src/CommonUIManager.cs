using System;
using System.Collections;
using DG.Tweening;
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

    public void ShowProgress(bool show)
    {
        // TODO
    }

    public void SetProgress(float value, string audioPath = null)
    {
        // TODO
    }

    /// <summary>
    /// Shows the window and scales it in from zero, then cb.
    /// </summary>
    public void TipWindowOpen(GameObject window, Action cb)
    {
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0.0f, true);
        window.SetActive(true);
        window.transform.DOKill(false);
        window.transform.localScale = Vector3.zero;
        window.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            if (cb != null)
            {
                cb();
            }
        });
    }

    /// <summary>
    /// Scales the window out to zero and hides it, then cb.
    /// </summary>
    public void TipWindowClose(GameObject window, Action cb)
    {
        window.transform.DOKill(false);
        window.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            window.SetActive(false);
            if (cb != null)
            {
                cb();
            }
        });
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
