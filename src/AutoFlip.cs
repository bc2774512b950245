using UnityEngine;

public class AutoFlip : MonoBehaviour
{
    public bool m_isFigerCompelete;

    public void GoPage(int page)
    {
        // TODO
    }
}
