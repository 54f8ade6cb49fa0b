using QuaraVio.Core.Effects;
using QuaraVio.NitroChimpWTCore.Model;
using TMPro;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// One pooled kill notice of the race HUD: the name of the rival the player took down
    /// (MyTarget) or of the rival who took the player down (MyKiller), an icon for the cause of the
    /// crash and the effect that brings the notice in.
    /// </summary>
    public class KillInfoViewModel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI myTarget;
        [SerializeField]
        private TextMeshProUGUI myKiller;
        [SerializeField]
        private Camera myCamera;
        /// <summary>
        /// One icon per crash cause, indexed by the CrashResponsible value; empty slots show nothing.
        /// </summary>
        [SerializeField]
        private GameObject[] crashIcons = new GameObject[0];

        public VisualEffectBase visualEffect;

        /// <summary>
        /// True while the notice is on screen.
        /// </summary>
        public bool IsShowing { get; set; }

        public TextMeshProUGUI MyTarget
        {
            get { return myTarget; }
        }

        public TextMeshProUGUI MyKiller
        {
            get { return myKiller; }
        }

        /// <summary>
        /// The camera that draws the HUD; the main camera when none is set.
        /// </summary>
        public Camera MyCamera
        {
            get
            {
                if (myCamera == null)
                {
                    myCamera = Camera.main;
                }

                return myCamera;
            }
        }

        /// <summary>
        /// Shows only the icon of the given cause and hides the others.
        /// </summary>
        public void ShowIcon(CrashResponsible crashResponsible)
        {
            if (crashIcons != null)
            {
                int iconIndex = (int)crashResponsible;
                for (int i = 0; i < crashIcons.Length; i++)
                {
                    if (crashIcons[i] != null)
                    {
                        crashIcons[i].SetActive(i == iconIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides both name labels.
        /// </summary>
        public void ShowText(bool show)
        {
            if (myTarget != null)
            {
                myTarget.gameObject.SetActive(show);
            }

            if (myKiller != null)
            {
                myKiller.gameObject.SetActive(show);
            }
        }
    }
}
