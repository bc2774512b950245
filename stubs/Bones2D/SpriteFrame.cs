// Stand-in for the Bones2D skeleton library (Bones2D.SpriteFrame): an image part of a skeleton,
// showing a texture.
using UnityEngine;

namespace Bones2D
{
    public class SpriteFrame : MonoBehaviour
    {
        public Texture texture { get; set; }
    }
}
