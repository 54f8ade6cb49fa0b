using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.AssetSystem
{
    /// <summary>
    /// Sits on an accessory prefab: the accessory follows a reference point of the character that
    /// wears it through its follow component, and remembers that character.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Assets/Character accessory cache")]
    public class CharacterAccessoryCache : MonoBehaviour
    {
        [SerializeField]
        private C2FollowTransform followTransform;

        /// <summary>
        /// The follow component of this accessory: the assigned one, else the one on this object,
        /// which is added when missing.
        /// </summary>
        public C2FollowTransform FollowTransform
        {
            get
            {
                if (followTransform == null)
                {
                    followTransform = GetComponent<C2FollowTransform>();
                    if (followTransform == null)
                    {
                        followTransform = gameObject.AddComponent<C2FollowTransform>();
                    }
                }
                return followTransform;
            }
        }

        /// <summary>
        /// The character wearing this accessory.
        /// </summary>
        public Character Owner { get; set; }

        /// <summary>
        /// Editor reset: picks up the follow component on the same object.
        /// </summary>
        private void Reset()
        {
            followTransform = GetComponent<C2FollowTransform>();
        }
    }
}
