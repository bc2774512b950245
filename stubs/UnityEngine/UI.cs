// Stand-in for Unity's UI, event system and events (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events). Not Unity; a click or drag comes from the host through StandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
        public void Invoke() { foreach (UnityAction a in m_calls.ToList()) StandIn.Guard(() => a()); }
    }

    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in m_calls.ToList()) StandIn.Guard(() => a(arg)); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>Stand-in only: runs the handlers of the object that an event reaches: the object
    /// itself or its nearest parent that has a handler of that kind, as Unity's event system does.</summary>
    public static class EventRunner
    {
        static GameObject Target<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(h => h is Behaviour b && b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        static bool Run<T>(GameObject go, Action<T> call)
        {
            GameObject target = Target<T>(go);
            if (target == null) return false;
            foreach (T h in target.GetComponents<T>())
                if (h is Behaviour b && b.isActiveAndEnabled) StandIn.Guard(() => call(h));
            return true;
        }

        public static bool Click(GameObject go, Vector2 screen)
        {
            return Run<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData { position = screen, pointerPress = go }));
        }

        public static void Drag(GameObject go, Vector2 screen, Vector2 delta, int phase)
        {
            var data = new PointerEventData { position = screen, delta = delta, dragging = phase > 0, pointerPress = go };
            if (phase == 0) Run<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            else if (phase == 1) Run<IDragHandler>(go, h => h.OnDrag(data));
            else Run<IEndDragHandler>(go, h => h.OnEndDrag(data));
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public virtual bool raycastTarget { get; set; } = true;
        /// <summary>A Graphic's object always has a RectTransform, as in Unity (made when first asked for).</summary>
        public RectTransform rectTransform { get { return (RectTransform)gameObject.AddComponent(typeof(RectTransform)); } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return m_override ?? sprite; } set { m_override = value; } }
        Sprite m_override;
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;

        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_onClick; } set { m_onClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !interactable) return;
            m_onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool m_isOn;

        public bool isOn
        {
            get { return m_isOn; }
            // Unlike Unity, this setter ignores group and allowSwitchOff. It never turns the other
            // toggles of a group off, and it never keeps a grouped toggle on. So a click always
            // flips isOn, and onValueChanged is raised whenever the value actually changes.
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !interactable) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// In Unity these positions are read back from where the content sits in its viewport. This
        /// stub has no content, so each is only the float last set, starting at 0.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}
