using UnityEngine;

/// <summary>
/// Paints one face part. Its canvas is a render texture that starts as a copy of the stock
/// texture when isShowSource is on, and takes a tool's shade wherever the brush passes.
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    /// <summary>
    /// Brush radius, as a share of the canvas width.
    /// </summary>
    const float BRUSH_SIZE = 0.15f;
    public Texture sourceTexture;
    public bool isShowSource;
    public Material canvasMat;
    public RenderTexture renderTexture;
    /// <summary>
    /// Working copy of the canvas pixels, read back before each stroke so a reset is kept.
    /// </summary>
    private Texture2D m_canvas;

    public void Init()
    {
        renderTexture = new RenderTexture(sourceTexture.width, sourceTexture.height, 0);
        if (isShowSource)
        {
            Graphics.Blit(sourceTexture, renderTexture);
        }
        m_canvas = new Texture2D(renderTexture.width, renderTexture.height);
        if (canvasMat == null)
        {
            canvasMat = new Material(Shader.Find("Sprites/Default"));
        }
        // The material shows the canvas, so whoever keeps it (MainRole, the armature) keeps the
        // painting.
        canvasMat.mainTexture = renderTexture;
    }

    /// <summary>
    /// Paints brushTex into the canvas under a round brush centred where worldPos falls on this
    /// part. A point off the part, or a painter not yet initialised, paints nothing.
    /// </summary>
    public void Paint(Vector3 worldPos, Texture2D brushTex)
    {
        if (renderTexture == null || brushTex == null)
            return;
        Bounds bounds = GetComponent<Collider2D>().bounds;
        if (!bounds.Contains(worldPos))
            return;
        int w = renderTexture.width;
        int h = renderTexture.height;
        float cx = (worldPos.x - bounds.min.x) / bounds.size.x * w;
        float cy = (worldPos.y - bounds.min.y) / bounds.size.y * h;
        float r = BRUSH_SIZE * w;
        RenderTexture.active = renderTexture;
        m_canvas.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        RenderTexture.active = null;
        for (int y = Mathf.Clamp((int)(cy - r), 0, h); y < Mathf.Clamp((int)(cy + r) + 1, 0, h); y++)
        {
            for (int x = Mathf.Clamp((int)(cx - r), 0, w); x < Mathf.Clamp((int)(cx + r) + 1, 0, w); x++)
            {
                if ((x + 0.5f - cx) * (x + 0.5f - cx) + (y + 0.5f - cy) * (y + 0.5f - cy) > r * r)
                    continue;
                // The shade is laid over the canvas by its own alpha, so its clear parts leave
                // the part as it was.
                Color s = brushTex.GetPixel(x * brushTex.width / w, y * brushTex.height / h);
                Color d = m_canvas.GetPixel(x, y);
                Color c = s * s.a + d * (1 - s.a);
                c.a = s.a + d.a * (1 - s.a);
                m_canvas.SetPixel(x, y, c);
            }
        }
        m_canvas.Apply();
        Graphics.Blit(m_canvas, renderTexture);
    }
}
