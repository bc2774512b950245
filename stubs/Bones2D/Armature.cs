// Stand-in for the Bones2D skeleton library (Bones2D.Armature). Not the real library: an armature
// keeps its tint, its object has the Animator that plays its animations, and each of its slots
// (slots/NAME) shows an attachment of the same name (slots/NAME/NAME): an image (SpriteFrame) or a
// mesh (SpriteMesh), whose texture can be changed.
using UnityEngine;

namespace Bones2D
{
    [RequireComponent(typeof(Animator))]
    public class Armature : MonoBehaviour
    {
        /// <summary>The tint of every part of the skeleton.</summary>
        public Color color { get; set; } = Color.white;

        public int sortingOrder { get; set; }

        /// <summary>Shows the texture on the mesh attachment of that name; the material is the one
        /// the texture comes from.</summary>
        public void ChangeSpriteMesh(string spriteMeshName, Texture texture, Material mat = null, bool useMaterialBlock = true)
        {
            SpriteMesh mesh = Attachment<SpriteMesh>(spriteMeshName);
            if (mesh != null)
            {
                mesh.texture = texture;
            }
        }

        /// <summary>Shows the texture on the image attachment of that name.</summary>
        public void ChangeSpriteFrame(string spriteFrameName, Texture texture)
        {
            SpriteFrame frame = Attachment<SpriteFrame>(spriteFrameName);
            if (frame != null)
            {
                frame.texture = texture;
            }
        }

        T Attachment<T>(string name) where T : Component
        {
            Transform t = transform.Find("slots/" + name + "/" + name);
            return t == null ? null : t.GetComponent<T>();
        }
    }
}
