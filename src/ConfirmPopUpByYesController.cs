/*
 * A yes/no popup with a text message, instantiated from the "ConfirmPopUpByYes" resource under the
 * root "/Canvas" object. Awake registers the static instance and hides the mask and container.
 * Show sets the text, dispatches events, stores the callback and animates in. A click records the
 * answer, and Close fades out, then dispatches EVENT_CLOSEYES, invokes and clears the callback,
 * and destroys the object.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpByYesController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. A second popup opened on top overwrites it, and
    /// destroying the first popup then clears it.
    /// </summary>
    public static ConfirmPopUpByYesController instance;

    public Image mask;
    public RectTransform container;
    public Text txtInfo;

    private bool m_result;

    public event Action<bool> OnCallBack;

    void Awake()
    {
        instance = this;
        Color c = mask.color;
        c.a = 0;
        mask.color = c;
        container.localScale = Vector3.zero;
    }

    public void Show(string info, Action<bool> callBack)
    {

        // A null or empty info keeps whatever text the prefab already holds.
        if (!string.IsNullOrEmpty(info))
        {
            txtInfo.text = info;
        }
        Messenger.DispatchEvent("EVENT_POPUP");
        Messenger.DispatchEvent("EVENT_OPENYES");
        // Resetting the scale to zero makes a repeated Show play the scale-up again from nothing.
        container.localScale = Vector3.zero;
        OnCallBack+=callBack;
        mask.DOFade(0.5f, 0.25f);
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f);
    }

    public void OnClickYES()
    {
        // After the first click, Close sets enabled to false, so further clicks do nothing.
        if (this.enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            m_result = true;
            Close();
        }
    }
    public void OnClickNO()
    {
        if (this.enabled == true)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
            m_result = false;
            Close();
        }
    }

    private void Close()
    {
        this.enabled = false;
        container.DOScale(0, 0.5f).SetEase(Ease.InBack);
        // The callback runs about 0.6 s after the click: a 0.3 s delay plus a 0.3 s fade.
        mask.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(() => {
            Messenger.DispatchEvent("EVENT_CLOSEYES");
            if (OnCallBack != null)
            {
                OnCallBack(m_result);
            }
            OnCallBack = null;
            Destroy(gameObject);
        });
    }

    public static ConfirmPopUpByYesController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("ConfirmPopUpByYes");
        if (prefab)
        {
            RectTransform trans = UnityEngine.Object.Instantiate<RectTransform>(prefab);
            // "/Canvas" matches only a root-level object named Canvas. If there is none, Find
            // returns null and reading transform throws.
            trans.SetParent(GameObject.Find("/Canvas").transform);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            return trans.GetComponent<ConfirmPopUpByYesController>();
        }
        return null;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
