using UnityEngine;

public class MakeupTool : MonoBehaviour
{
    public Texture2D sourceTex;
    public Texture2D sourceTex2;

    public void PlayJumpAnim()
    {
        // TODO
    }
}
