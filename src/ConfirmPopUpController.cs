/*
 * A yes/no popup with a text message, loaded from the "ConfirmPopUp" resource and parented to the
 * root "/Canvas". It follows the same flow as ConfirmPopUpByYesController: Show fades the mask to
 * half and scales the container up, and a click records the answer. The fade-out completion then
 * invokes the callback once and destroys the object. It dispatches only EVENT_POPUP and sends no
 * open or close pairing events.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and set back to null in OnDestroy, so it refers to the most recently
    /// created popup.
    /// </summary>
    public static ConfirmPopUpController instance;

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

        // Null or empty text leaves the prefab's own message unchanged.
        if (!string.IsNullOrEmpty(info))
        {
            txtInfo.text = info;
        }
        Messenger.DispatchEvent("EVENT_POPUP");
        container.localScale = Vector3.zero;
        // Subscribed with +=, so repeated Show calls stack callbacks, and Close invokes them all
        // with the same answer.
        OnCallBack+=callBack;
        mask.DOFade(0.5f, 0.25f);
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f);
    }

    public void OnClickYES()
    {
        // enabled becomes false in Close, which blocks double clicks while the popup animates out.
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
        // The completion fires about 0.6 s after the click, after the 0.3 s delay and 0.3 s fade,
        // which outlasts the 0.5 s scale-down.
        mask.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(() => {
            if (OnCallBack != null)
            {
                OnCallBack(m_result);
            }
            OnCallBack = null;
            Destroy(gameObject);
        });
    }

    public static ConfirmPopUpController CreateAlert()
    {
        // Returns null if the resource is missing; the new popup's Awake runs before it is
        // parented under the canvas.
        RectTransform prefab = Resources.Load<RectTransform>("ConfirmPopUp");
        if (prefab)
        {
            RectTransform trans = UnityEngine.Object.Instantiate<RectTransform>(prefab);
            trans.SetParent(GameObject.Find("/Canvas").transform);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            return trans.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
