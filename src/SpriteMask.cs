using UnityEngine;

/// <summary>
/// The map's spotlight mask: the map shows through only inside maskSize (x, y, width, height).
/// </summary>
public class SpriteMask : MonoBehaviour
{
    public Rect maskSize { get; set; }
}
