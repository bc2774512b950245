using UnityEngine;

public class SpriteAddBubbleTool : MonoBehaviour
{
    public Sprite usedSprite;
    public float progress;
}
