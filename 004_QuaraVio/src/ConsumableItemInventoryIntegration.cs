/*
 * Shows an item's quantity badge and plays a purchase effect. Particles are emitted from a given
 * position, and each particle the controller reports destroyed punches this object's scale.
 */
using UnityEngine;
using TMPro;

public class ConsumableItemInventoryIntegration : MonoBehaviour
{


    public GameObject badge;
    public TextMeshProUGUI badgeLabel;

    public CoinsUIParticleController purchaseParticleController;


    void Start()
    {
        iTween.Init(badge);
        iTween.Init(this.gameObject);

        // Subscribed in Start and removed in OnDestroy.
        purchaseParticleController.OnParticleDestroyed += ParticleDestroyed;
    }

    void OnDestroy()
    {
        purchaseParticleController.OnParticleDestroyed -= ParticleDestroyed;
    }

    public void UpdateBadge(int quantity)
    {
        // A quantity of zero or less hides the badge.
        if (quantity <= 0)
            badge.SetActive(false);
        else
        {
            badge.SetActive(true);
            badgeLabel.text = quantity.ToString();
        }


    }

    public void PlayPurchaseEffect()
    {
        
    }

    public void PlayPurchaseEffect(Vector3 position, int quantity)
    {
        purchaseParticleController.EmitParticlesAtRate(position, quantity, 1.0f);
    }

    void ParticleDestroyed()
    {

        // A punch of (1, 1, 0) over 0.5 seconds bounces x and y while leaving z alone.
        iTween.PunchScale(this.gameObject, new Vector3(1, 1, 0), 0.5f);
    }

}
