using System;
using System.Collections;
using Bones2D;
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

    private RectTransform m_secIcons;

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
        // Called again on every check: a button already in (active and enabled) stays as it is.
        if (buttonFinish.gameObject.activeSelf && buttonFinish.enabled)
        {
            return;
        }
        buttonFinish.gameObject.SetActive(true);
        buttonFinish.enabled = true;
        buttonFinish.transform.DOKill();
        buttonFinish.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutBack);
    }

    public void HideFinishBtn()
    {
        buttonFinish.transform.DOKill();
        buttonFinish.gameObject.SetActive(false);
    }

    public void ShowFirSelect()
    {
        firSelectTrans.DOKill();
        firSelectTrans.DOAnchorPosX(465f, 0.75f).SetEase(Ease.OutCubic);
    }

    public void HideFirSelect()
    {
        firSelectTrans.DOKill();
        firSelectTrans.DOAnchorPosX(0f, 0.75f).SetEase(Ease.OutCubic);
    }

    protected void ShowSecSelect(RectTransform icons)
    {
        // Only the chosen item list shows in the second panel.
        if (m_secIcons && m_secIcons != icons)
        {
            m_secIcons.gameObject.SetActive(false);
        }
        icons.gameObject.SetActive(true);
        m_secIcons = icons;
        firSelectTrans.DOKill();
        firSelectTrans.DOAnchorPosX(0f, 0.75f).SetEase(Ease.OutCubic).OnComplete(delegate
        {
            secSelectTrans.DOKill();
            secSelectTrans.DOAnchorPosX(465f, 0.75f).SetEase(Ease.OutCubic);
        });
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
        Transform template = transform.Find("Show");
        Transform dialogTrans = Instantiate(template, template.parent);
        dialogTrans.name = name;
        dialogTrans.gameObject.SetActive(true);
        dialogTrans.localPosition = pos;
        return dialogTrans;
    }

    protected void SetCaracterInfo(Transform dialogTrans, string armPath, string animName, float scale, Vector2 pos, Action cb = null)
    {
        Armature arm = Instantiate(Resources.Load<Armature>(armPath), dialogTrans.Find("Caracter"));
        arm.name = "cObj";
        arm.transform.localScale = Vector3.one * scale;
        arm.transform.localPosition = pos;
        arm.GetComponent<Animator>().Play(animName);
        if (cb != null)
        {
            cb();
        }
    }

    protected void SetTxtInfo(Transform dialogTrans, string txt, Vector2 pos)
    {
        Transform txtTrans = dialogTrans.Find("Dialog/Txt");
        txtTrans.GetComponent<TextMesh>().text = txt;
        txtTrans.localPosition = pos;
    }

    protected void SetDialogInfo(Transform dialogTrans, Vector2 size, Vector2 offset1, Vector2 offset2, Vector2 offset3, bool leftTail)
    {
        // The bubble body is its Up and Down halves; the tail is Left (leftTail) or Right.
        Transform up = dialogTrans.Find("Dialog/Up");
        Transform down = dialogTrans.Find("Dialog/Down");
        Transform tail = dialogTrans.Find(leftTail ? "Dialog/Left" : "Dialog/Right");
        up.GetComponent<SpriteRenderer>().size = size;
        down.GetComponent<SpriteRenderer>().size = size;
        up.localPosition = offset1;
        down.localPosition = offset2;
        tail.localPosition = offset3;
        tail.gameObject.SetActive(true);
        dialogTrans.Find(leftTail ? "Dialog/Right" : "Dialog/Left").gameObject.SetActive(false);
    }

    protected void ShowCaracter(Transform dialogTrans, Action cb)
    {
        // The bubble waits, closed, while the guide rises in from below.
        dialogTrans.Find("Dialog").localScale = Vector3.zero;
        Transform caracter = dialogTrans.Find("Caracter");
        caracter.DOKill();
        caracter.localPosition = new Vector3(0f, -1000f, 0f);
        caracter.DOLocalMoveY(0f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            if (cb != null)
            {
                cb();
            }
        });
    }

    protected void ScaleDialogOnly(Transform dialogTrans, bool show = true)
    {
        Transform dialog = dialogTrans.Find("Dialog");
        dialog.DOKill();
        dialog.DOScale(show ? Vector3.one : Vector3.zero, 0.3f).SetEase(show ? Ease.OutBack : Ease.InBack);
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
