using UnityEngine;

public class RenderTexturePainter : MonoBehaviour
{
    public Texture sourceTexture;
    public bool isShowSource;
    public Material canvasMat;
    public RenderTexture renderTexture;

    public void Init()
    {
        // TODO
    }
}
