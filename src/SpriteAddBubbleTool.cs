using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lathers a cleanser or shampoo. While its SpriteDrag is rubbed over a surface (a collider that is
/// not a draggable tool), every BUBBLE_STEP of rubbing leaves a foam bubble there. progress is the
/// share of BUBBLE_COUNT bubbles made; each change is sent up to the view as OnAddBubblesChange.
/// </summary>
public class SpriteAddBubbleTool : MonoBehaviour
{
    private const int BUBBLE_COUNT = 20;
    private const float BUBBLE_STEP = 0.2f;

    /// <summary>
    /// The tool's sprite while it is dragged; the rest sprite comes back when it is dropped.
    /// </summary>
    public Sprite usedSprite;
    public float progress;

    private readonly List<Transform> m_bubbles = new List<Transform>();
    private SpriteRenderer m_sr;
    private Sprite m_restSprite;
    private Vector3 m_lastPos;
    private Collider2D m_lastSurface;
    private float m_rubbed;

    /// <summary>
    /// The bubbles still on the surface; SpriteRemoveBubbleTool washes them off.
    /// </summary>
    public List<Transform> bubbles
    {
        get { return m_bubbles; }
    }

    void Start()
    {
        m_sr = GetComponent<SpriteRenderer>();
        SpriteDrag drag = GetComponent<SpriteDrag>();
        drag.OnDragStartAction += OnDragStart;
        drag.OnDragAction += OnDrag;
        drag.OnDragEndAction += OnDragEnd;
    }

    private void OnDragStart(SpriteDrag drag)
    {
        m_restSprite = m_sr.sprite;
        m_sr.sprite = usedSprite;
        m_lastPos = transform.position;
    }

    private void OnDragEnd(SpriteDrag drag)
    {
        m_sr.sprite = m_restSprite;
    }

    private void OnDrag(SpriteDrag drag)
    {
        Vector3 pos = transform.position;
        Collider2D surface = null;
        foreach (Collider2D c in Physics2D.OverlapPointAll(pos))
        {
            if (c.GetComponentInParent<SpriteDrag>() == null)
                surface = c;
        }
        // Only rubbing on one surface counts, not passing over things on the way.
        if (surface != null && surface == m_lastSurface)
            m_rubbed += (pos - m_lastPos).magnitude;
        m_lastPos = pos;
        m_lastSurface = surface;
        if (surface == null || m_rubbed < BUBBLE_STEP || progress >= 1f)
            return;

        m_rubbed = 0f;
        GameObject bubble = new GameObject("bubble");
        bubble.transform.parent = surface.transform;
        bubble.transform.position = pos;
        bubble.AddComponent<SpriteRenderer>().sortingOrder = m_sr.sortingOrder - 1;
        m_bubbles.Add(bubble.transform);
        progress = Mathf.Min(1f, m_bubbles.Count / (float)BUBBLE_COUNT);
        SendMessageUpwards("OnAddBubblesChange", gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
