using UnityEngine;

//@add for identify Texture
namespace sunny.mask {
    // use to find Texture
    public class MaskTextureNode : MonoBehaviour
    {
        /// <summary>
        /// Both fields are set in the Inspector; nothing here assigns them.
        /// </summary>
        public Texture texture;
        public Sprite sprite;

        void Start()
        {

        }
    }
}
