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
    /// flag is not used (Comic omits it, the other pages pass false).
    /// </summary>
    public void EnterModule(string name, bool flag = true)
    {
        Debug.Log("module entered: " + name);
    }
}
