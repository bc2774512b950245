using System;
using UnityEngine;

public class SpriteRemoveBubbleTool : MonoBehaviour
{
    public SpriteAddBubbleTool bubbleTool;

    public event Action<float> onProgress;
}
