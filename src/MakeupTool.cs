using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A makeup tool on the UI. While it is dragged, its tip paints the shade it holds into the face
/// part's painter; the lipstick also paints its second shade into the lower lip.
/// </summary>
[RequireComponent(typeof(UGUIDrag))]
public class MakeupTool : MonoBehaviour, IDragHandler
{
    public Texture2D sourceTex;
    public Texture2D sourceTex2;
    /// <summary>
    /// The face part this tool paints, set in the inspector.
    /// </summary>
    public RenderTexturePainter painter;
    /// <summary>
    /// The lower lip, painted with sourceTex2. Only the lipstick has one.
    /// </summary>
    public RenderTexturePainter painter2;

    public void OnDrag(PointerEventData eventData)
    {
        painter.Paint(transform.position, sourceTex);
        if (painter2 != null)
        {
            painter2.Paint(transform.position, sourceTex2);
        }
    }

    /// <summary>
    /// A small bounce when the tool already on screen is picked again.
    /// </summary>
    public void PlayJumpAnim()
    {
        transform.localScale = Vector3.one;
        transform.DOScale(1.2f, 0.15f).SetLoops(2, LoopType.Yoyo);
    }
}
