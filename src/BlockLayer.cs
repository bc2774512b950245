/*
 * Shows a blocking prefab loaded from Resources and removes it later through a static reference,
 * either at once or after a delay.
 */
using UnityEngine;

public class BlockLayer : MonoBehaviour
{

    private static BlockLayer m_instance;

    private void Start()
    {
        // This is set in Start and not during Instantiate, so a Remove in the same frame as Show
        // finds no instance and does nothing.
        m_instance = this;
    }

    public static void Show(string name = "BlockLayer")
    {
        BlockLayer prefab = Resources.Load<BlockLayer>(name);
        UnityEngine.Object.Instantiate(prefab);
    }

    public static void Remove(float delay = 0)
    {

        if (m_instance)
        {
            if (delay > 0)
            {
                // Invoke finds Dispose by its name string, so renaming that method silently breaks
                // delayed removal.
                m_instance.Invoke("Dispose", delay);
            }
            else
            {
                m_instance.Dispose();
            }
        }
    }

    public void Dispose()
    {
        Destroy(m_instance.gameObject);
        m_instance = null;
    }

}
