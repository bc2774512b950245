using System.Linq;
using UnityEngine;

/// <summary>
/// Sprite-layer touch input. On press and on release it finds the 2D collider under the pointer (the top one by
/// sorting order), and sends "OnDown" on press, "OnUp" on release and "OnClick" when released over
/// the pressed object, with the TouchEvent, by message to the view that holds the pressed object.
/// </summary>
public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        /// <summary>The object where the press began (null over empty space).</summary>
        public GameObject pressObject;
        /// <summary>The object under the pointer now.</summary>
        public GameObject pointerOnObject;
    }

    private TouchEvent m_touch;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            GameObject pointerOn = ObjectUnderPointer();
            m_touch = new TouchEvent();
            m_touch.pressObject = pointerOn;
            m_touch.pointerOnObject = pointerOn;
            Send("OnDown");
        }
        else if (m_touch != null && Input.GetMouseButtonUp(0))
        {
            GameObject pointerOn = ObjectUnderPointer();
            m_touch.pointerOnObject = pointerOn;
            Send("OnUp");
            if (m_touch.pressObject != null && m_touch.pressObject == pointerOn)
            {
                Send("OnClick");
            }
            m_touch = null;
        }
    }

    private GameObject ObjectUnderPointer()
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D top = Physics2D.OverlapPointAll(world)
            .OrderByDescending(c => SortingOrder(c.gameObject))
            .FirstOrDefault();
        return top ? top.gameObject : null;
    }

    /// <summary>
    /// Objects without a renderer count as drawn below every sprite.
    /// </summary>
    private static int SortingOrder(GameObject go)
    {
        Renderer[] renderers = go.GetComponents<Renderer>();
        return renderers.Length > 0 ? renderers[0].sortingOrder : int.MinValue;
    }

    private void Send(string message)
    {
        if (!m_touch.pressObject)
            return;
        CommonViewManager view = m_touch.pressObject.transform.GetComponentInParent<CommonViewManager>();
        if (view)
        {
            view.SendMessage(message, m_touch, SendMessageOptions.DontRequireReceiver);
        }
    }
}
