// Stand-in for the Bones2D skeleton library (Bones2D.Armature). Not the real library: an armature
// keeps its tint, and its object has the Animator that plays its animations.
using UnityEngine;

namespace Bones2D
{
    [RequireComponent(typeof(Animator))]
    public class Armature : MonoBehaviour
    {
        /// <summary>The tint of every part of the skeleton.</summary>
        public Color color { get; set; } = Color.white;

        public int sortingOrder { get; set; }

        public void ChangeSpriteMesh(string spriteMeshName, Texture texture, Material mat, bool flag)
        {
            // TODO
        }
    }
}
