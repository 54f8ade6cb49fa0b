/*
 * Shows a boost meter fill and drives one visual effect from its changes. A rise replays the
 * effect's intro. Reaching full shows the tap label and plays the main effect, and dropping below
 * full hides the label and stops the effect.
 */
using UnityEngine;
using QuaraVio.Core.Effects;
using UnityEngine.UI;
using TMPro;

public class BoostBarController : MonoBehaviour
{
    [SerializeField]
    private Image boostBarFill;

    [SerializeField]
    private VisualEffectBase effect;


    public TextMeshProUGUI tapLabel;




    private float prevBoostPercentage = 0;

    public void UpdateBoostBar(float fillPercent)
    {
        boostBarFill.fillAmount = fillPercent;

        // Compares against the previous call's value, so a rise such as 0.4 to 0.6 plays the gain
        // intro, while an equal or lower value does not.
        if (boostBarFill.fillAmount > prevBoostPercentage)
        {
            PlayBoostGainEffect();
        }
        // Every call made while the bar is full shows the label again and plays the full effect
        // again.
        if (boostBarFill.fillAmount >= 1)
        {
              tapLabel.gameObject.SetActive(true);
              PlayFullBoostEffect();

        }
        if (boostBarFill.fillAmount < 1)
        {
              tapLabel.gameObject.SetActive(false);
              StopFullBoostEffect();
        }

        // Stores the raw argument rather than the fill amount the Image kept.
        prevBoostPercentage = fillPercent;

    }

   
    public void PlayBoostGainEffect()
    {
        effect.PlayIntro();
    }

    public void PlayFullBoostEffect()
    {
        effect.PlayEffect();
    }

    public void StopFullBoostEffect()
    {
        effect.StopEffect();

    }

    void Awake()
    {
        if (tapLabel != null)
        {
            tapLabel.gameObject.SetActive(false);
        }
    }

}
