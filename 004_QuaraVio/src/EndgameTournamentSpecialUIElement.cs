/*
 * Shows or hides one UI element together with its particle systems, and starts hidden. A null
 * root, a null array and null entries are all skipped, so any of them may be left unassigned.
 */
using UnityEngine;

public class EndgameTournamentSpecialUIElement : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] particles;

    [SerializeField]
    private GameObject elementRootGO;

    public void Toggle(bool val)
    {
        if (elementRootGO != null)
        {
            elementRootGO.SetActive(val);
        }

        if (particles != null && particles.Length > 0)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                if (particles[i] != null)
                {
                    if (val)
                    {
                        particles[i].Play();
                    }
                    else
                    {
                        particles[i].Stop();
                    }
                }
            }
        }
    }

    private void Start()
    {
        // The element stays off until something calls Toggle(true).
        Toggle(false);
    }
}
