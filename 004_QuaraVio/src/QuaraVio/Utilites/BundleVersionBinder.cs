using UnityEngine;
using System.Collections;

namespace QuaraVio.Utilites {
    [AddComponentMenu("EVVEREL/Utils/Bundle version binder")]
    public class BundleVersionBinder : MonoBehaviour {
        [SerializeField]
        private SpriteText spriteText;

        void Start () {
            if (spriteText != null) {
                TrackedBundleVersion versions = new TrackedBundleVersion ();
                spriteText.text = versions.current.version;
                
            }
        }

        void Reset () {
            spriteText = GetComponent<SpriteText>();
        }
    }
}

public class TrackedBundleVersion {
    public static readonly string bundleIdentifier = "com.ixrizo.nitrochimps";
    public static readonly string buildNumber = "16";
    public System.Collections.ArrayList history = new System.Collections.ArrayList ();

    public static readonly TrackedBundleVersionInfo Version_1_0 = new TrackedBundleVersionInfo("1.0", 0);
    public static readonly TrackedBundleVersionInfo Version_1_1 = new TrackedBundleVersionInfo("1.1", 1);

    public TrackedBundleVersionInfo current = new TrackedBundleVersionInfo("1.1", 1);

    public TrackedBundleVersion() {
        this.history.Add(Version_1_0);
        this.history.Add(current);
    }
}
