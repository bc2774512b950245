// Stand-in for the Bones2D skeleton library (Bones2D.SpriteMesh): a mesh part of a skeleton, showing
// a texture.
using UnityEngine;

namespace Bones2D
{
    public class SpriteMesh : MonoBehaviour
    {
        public Texture texture { get; set; }
    }
}
