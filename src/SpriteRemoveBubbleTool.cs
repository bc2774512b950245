using System;
using UnityEngine;

/// <summary>
/// Rinses foam off. While its SpriteDrag is dragged, every BUBBLE_STEP of movement washes away the
/// bubble of bubbleTool nearest the tool, within REACH, and onProgress reports the share washed.
/// </summary>
public class SpriteRemoveBubbleTool : MonoBehaviour
{
    private const float BUBBLE_STEP = 0.1f;
    private const float REACH = 1f;

    public SpriteAddBubbleTool bubbleTool;

    public event Action<float> onProgress;

    private Vector3 m_lastPos;
    private float m_moved;
    private int m_removed;

    void Start()
    {
        SpriteDrag drag = GetComponent<SpriteDrag>();
        drag.OnDragStartAction += OnDragStart;
        drag.OnDragAction += OnDrag;
    }

    private void OnDragStart(SpriteDrag drag)
    {
        m_lastPos = transform.position;
    }

    private void OnDrag(SpriteDrag drag)
    {
        Vector3 pos = transform.position;
        m_moved += (pos - m_lastPos).magnitude;
        m_lastPos = pos;
        if (bubbleTool == null || m_moved < BUBBLE_STEP)
            return;

        m_moved = 0f;
        Transform nearest = null;
        foreach (Transform b in bubbleTool.bubbles)
        {
            if ((b.position - pos).magnitude <= REACH && (nearest == null || (b.position - pos).magnitude < (nearest.position - pos).magnitude))
                nearest = b;
        }
        if (nearest == null)
            return;

        bubbleTool.bubbles.Remove(nearest);
        Destroy(nearest.gameObject);
        m_removed++;
        if (onProgress != null)
            onProgress(m_removed / (float)(m_removed + bubbleTool.bubbles.Count));
    }
}
