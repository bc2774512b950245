using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Lets the player drag a world sprite. A press on its collider picks it up, it follows the
/// pointer, and a release flies it back home with a tween, unless other code has taken the tool
/// over (DOKill cancels the flight). Disabling it ends a drag at once, with no notice and no flight.
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    private const float FLY_BACK_TIME = 0.5f;

    /// <summary>
    /// Raised on every move of a drag, after dragTarget has followed the pointer.
    /// </summary>
    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnDragStartAction;
    public event Action<SpriteDrag> OnDragEndAction;

    private bool m_dragging;
    private Vector3 m_offset;
    private Vector3 m_homePos;
    private Vector3 m_homeAngles;

    /// <summary>
    /// The transform that follows the pointer: the sprite itself.
    /// </summary>
    public Transform dragTarget
    {
        get { return transform; }
    }

    void Start()
    {
        m_homePos = dragTarget.localPosition;
        m_homeAngles = dragTarget.localEulerAngles;
    }

    void OnDisable()
    {
        m_dragging = false;
    }

    void Update()
    {
        Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (!m_dragging)
        {
            Collider2D col = GetComponent<Collider2D>();
            if (Input.GetMouseButtonDown(0) && GameManager.Instance.canDrag && col && col.enabled && col.OverlapPoint(pointer))
            {
                dragTarget.DOKill();
                m_dragging = true;
                m_offset = dragTarget.position - pointer;
                if (OnDragStartAction != null)
                    OnDragStartAction(this);
            }
            return;
        }
        if (Input.GetMouseButton(0))
        {
            dragTarget.position = new Vector3(pointer.x + m_offset.x, pointer.y + m_offset.y, dragTarget.position.z);
            if (OnDragAction != null)
                OnDragAction(this);
            return;
        }
        // The flight starts before the end notice, so a handler that takes the tool over can
        // cancel it with DOKill.
        m_dragging = false;
        dragTarget.DOLocalMove(m_homePos, FLY_BACK_TIME);
        dragTarget.DOLocalRotate(m_homeAngles, FLY_BACK_TIME);
        if (OnDragEndAction != null)
            OnDragEndAction(this);
    }
}
