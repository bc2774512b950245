using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopUpUIManager : MonoBehaviour
{
    protected Transform _transform;
    protected GameObject _gameObject;
    protected Button CloseBtn;
    protected Image Mask;
    protected Transform PopUp;

    public static void Show(string prefabName, Action cb = null)
    {
        // TODO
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

    protected void Close()
    {
        // TODO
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
