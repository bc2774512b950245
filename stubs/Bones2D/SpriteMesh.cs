// Stand-in for the Bones2D skeleton library (Bones2D.SpriteMesh): a mesh part of a skeleton.
using UnityEngine;

namespace Bones2D
{
    public class SpriteMesh : MonoBehaviour
    {
    }
}
