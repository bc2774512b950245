using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Base of the full-screen popups that bring their own Canvas (TakePhoto). Buttons are wired while
/// the popup is enabled.
/// </summary>
public class PopUpUIManager : MonoBehaviour
{
    protected Transform _transform;
    protected GameObject _gameObject;
    protected Button CloseBtn;
    protected Image Mask;
    protected Transform PopUp;
    private Action m_closeCallBack;

    /// <summary>
    /// Instantiates the Resources prefab at the root, not under the tagged Canvas, whose children
    /// the photo hides. cb runs once the popup has closed.
    /// </summary>
    public static void Show(string prefabName, Action cb = null)
    {
        PopUpUIManager popUp = Instantiate(Resources.Load<PopUpUIManager>(prefabName));
        popUp.m_closeCallBack = cb;
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void addListener()
    {
    }

    protected virtual void removeListener()
    {
    }

    void OnEnable()
    {
        addListener();
    }

    void OnDisable()
    {
        removeListener();
    }

    protected void Close()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
        PopUp.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(_gameObject);
            if (m_closeCallBack != null)
            {
                m_closeCallBack();
            }
        });
    }

    protected void AddButtonClick(Button btn, UnityAction call)
    {
        btn.onClick.AddListener(call);
    }

    protected void removeButtonClick(Button btn, UnityAction call)
    {
        btn.onClick.RemoveListener(call);
    }
}
