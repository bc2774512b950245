using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    /// Sets anchoredPosition.y, keeping x.
    /// </summary>
    public static void SetAnchoredPosY(this RectTransform rt, float y)
    {
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y);
    }
}
