using System;
using UnityEngine;

public class VideoTapeController : MonoBehaviour
{
    public static VideoTapeController CreateAlert()
    {
        // TODO
        return null;
    }

    public void Show(Action<bool> callBack = null)
    {
        // TODO
    }
}
