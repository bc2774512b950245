using System;
using System.Collections.Generic;

/// <summary>
/// Global events by name, with parameterless handlers. A dispatch runs the handlers that were
/// listening when it began, so a handler may add or remove listeners while it runs.
/// </summary>
public static class Messenger
{
    private static Dictionary<string, Action> m_events = new Dictionary<string, Action>();

    public static void AddListener(string eventType, Action handler)
    {
        Action current;
        m_events.TryGetValue(eventType, out current);
        m_events[eventType] = current + handler;
    }

    /// <summary>
    /// Removes one subscription of the same delegate; a new lambda instance matches nothing.
    /// </summary>
    public static void RemoveListener(string eventType, Action handler)
    {
        Action current;
        if (m_events.TryGetValue(eventType, out current))
        {
            current -= handler;
            if (current == null)
            {
                m_events.Remove(eventType);
            }
            else
            {
                m_events[eventType] = current;
            }
        }
    }

    /// <summary>
    /// An event with no listeners does nothing.
    /// </summary>
    public static void DispatchEvent(string eventType)
    {
        Action current;
        if (m_events.TryGetValue(eventType, out current))
        {
            current();
        }
    }
}
