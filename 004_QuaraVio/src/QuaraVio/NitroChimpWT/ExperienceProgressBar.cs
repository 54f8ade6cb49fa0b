/*
 * Each frame, copies the assigned progress bar's value onto this object's material alpha cutoff.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class ExperienceProgressBar : MonoBehaviour
    {
        public UIProgressBar progressBar;
        private Renderer rend;
        private float shaderValue = 1f;
        
        private void Awake()
        {
            rend = GetComponent<Renderer>();
        }

        private void Update()
        {
            if (shaderValue != progressBar.Value)
            {
                // Inverted so a fuller bar cuts away less: value 0.25 gives cutoff 0.75.
                shaderValue = 1f - progressBar.Value;
                rend.material.SetFloat("_Cutoff", shaderValue);
            }
        }
    }
}
