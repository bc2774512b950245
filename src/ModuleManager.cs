using UnityEngine;

/// <summary>
/// Analytics: records the game module the player enters. Plain C# singleton.
/// </summary>
public class ModuleManager
{
    private static ModuleManager m_Instance;
    public static ModuleManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ModuleManager();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The meaning of flag is not visible from the callers (Comic omits it, the other pages pass
    /// false); it is not used.
    /// </summary>
    public void EnterModule(string name, bool flag = true)
    {
        Debug.Log("module entered: " + name);
    }
}
