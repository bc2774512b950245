using UnityEngine;

public class Book : MonoBehaviour
{
    public void SetPic()
    {
        // TODO
    }
}
