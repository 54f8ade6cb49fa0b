using UnityEngine;
using QuaraVio.Core;

namespace QuaraVio.Utilites {
    [AddComponentMenu("EVVEREL/Utils/ASsembly version binder")]
    public class AssemblyVersionBinder : MonoBehaviour {
        [SerializeField]
        private SpriteText spriteText;

        [SerializeField]
        private string assemblyName;

        void Start () {
            if (spriteText != null) {
                spriteText.text = QuaraVio.Core.Reflection.GetAssemblyVersion(assemblyName);
            }
        }

        void Reset () {
            spriteText = GetComponent<SpriteText>();
        }
    }
}
