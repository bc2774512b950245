/*
 * Keeps a SpriteDrag's target on the straight segment between two marker transforms. After each
 * drag action, the target is clamped along whichever axis the segment spans more, and the other
 * coordinate is interpolated along the segment. The endpoint positions are cached one frame after
 * Start, so later moves of the markers are ignored.
 */
using UnityEngine;
using System.Collections;

public class SpriteDragLine : MonoBehaviour
{
	private SpriteDrag m_Drag;
	public Transform dragStartPos;
	public Transform dragEndPos;
	private Vector3 m_StartPos;
	private Vector3 m_EndPos;
	private IEnumerator Start()
	{
		m_Drag = GetComponent<SpriteDrag>();
		m_Drag.OnDragAction += OnDragAction;
		yield return new WaitForEndOfFrame();
		m_StartPos = dragStartPos.position;
		m_EndPos = dragEndPos.position;
	}

	private void OnDragAction(SpriteDrag obj)
	{
		if (dragStartPos && dragEndPos)
		{
			Vector3 v = m_Drag.dragTarget.position;
			// The segment is treated as vertical when its y span exceeds its x span. Example:
			// start (0,0) and end (2,4) make y dominant, so a target at y=1 gets x = 2*1/4+0 =
			// 0.5, and a target at y=6 clamps to 4.
			if (Mathf.Abs(m_StartPos.y - m_EndPos.y) > Mathf.Abs(m_StartPos.x - m_EndPos.x))
			{
				Vector3 small = m_StartPos.y < m_EndPos.y ? m_StartPos : m_EndPos;
				Vector3 big = m_StartPos.y > m_EndPos.y ? m_StartPos : m_EndPos;
				float y = Mathf.Clamp(m_Drag.dragTarget.position.y, small.y, big.y);
				if (big.y - small.y != 0)
				{
					v.x = (big.x - small.x) * (y - small.y) / (big.y - small.y) + small.x;
				}
				v.y = y;
                m_Drag.dragTarget.position = v;
			}
			else
			{
				Vector3 small = m_StartPos.x < m_EndPos.x ? m_StartPos : m_EndPos;
				Vector3 big = m_StartPos.x > m_EndPos.x ? m_StartPos : m_EndPos;
				float x = Mathf.Clamp(m_Drag.dragTarget.position.x, small.x, big.x);
				if (big.x - small.x != 0)
				{
					v.y = (big.y - small.y) * (x - small.x) / (big.x - small.x) + small.y;
				}
				v.x = x;
                m_Drag.dragTarget.position = v;
			}
		}
	}
}
