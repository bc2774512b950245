using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a UI object with the pointer and flies it back to where the drag began on release.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Vector2 m_startPos;
    /// <summary>
    /// Where the object sits from the pointer, so it does not jump to the finger.
    /// </summary>
    private Vector3 m_offset;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_startPos = (transform as RectTransform).anchoredPosition;
        m_offset = transform.position - Camera.main.ScreenToWorldPoint(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Camera.main.ScreenToWorldPoint(eventData.position) + m_offset;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        (transform as RectTransform).DOAnchorPos(m_startPos, 0.3f);
    }
}
