/*
 * Drives one day's tile in a daily-reward list. Refresh turns isAvailable and isClaimed into the
 * colour, button, rays and check-mark states, and picks the label and icon from this day's entry
 * in the shared rewards list. ClaimReward hands the day to DailyRewards and then plays the
 * particle and gem effects. NextClaimReward claims only when this tile's day is the one currently
 * available.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaraVio.NitroChimpWT.DailyReward
{
    public class DailyReward : MonoBehaviour {

        public LocalizedBindingWord_TextMeshPro txtDay;
        public LocalizedBindingWord_TextMeshPro txtGems;
        public LocalizedBindingWord_TextMeshPro txtCoins;
        public Image imgBackground;
        public Image icon;
        public Sprite[] images;
        public Button btnClaim;
        public Button btnClaimFrame;
        public GameObject rays;
        public GameObject check;
        public ParticleSystem claimRewardEffect;
        
        public int day;
        public int reward;
        public bool isClaimed;
        public bool isAvailable;

        public Color normalColor;
        public Color availableColor;
     
        public void Refresh()
        {
            if (isAvailable)
            {
                imgBackground.color = availableColor;
            }
            else
            {
                imgBackground.color = normalColor;
            }

            btnClaim.interactable = isAvailable;
            btnClaimFrame.interactable = isAvailable;
           
            btnClaim.gameObject.SetActive(isAvailable);
            btnClaim.GetComponent<PlayMakerFSM>().enabled = isAvailable;

            rays.SetActive(isAvailable);
            check.SetActive(isClaimed);

            // day is 1-based, so day 1 reads rewardsList[0] and day must lie between 1 and the
            // list length. A rewardType of 0 shows the gems label, and any other value shows
            // coins.
            if (DailyRewards.Instance.rewardsList[day - 1].rewardType == 0 )
            {
                txtGems.gameObject.SetActive(true);
                txtCoins.gameObject.SetActive(false);
            }
            else
            {
                txtGems.gameObject.SetActive(false);
                txtCoins.gameObject.SetActive(true);
            }
         
            // imageType indexes the images array, so it must be below images.Length.
            icon.sprite = images[DailyRewards.Instance.rewardsList[day - 1].imageType];
        }

        public void ClaimReward()
        {
            DailyRewards.Instance.ClaimPrize(day);

            //Pafticle efekti
            claimRewardEffect.Emit(30);
            
            // The effect's amount and type are read from the same rewardsList entry after
            // ClaimPrize has run.
            DailyRewardIntegration.Instance.PlayGemsEffect(btnClaim.transform, DailyRewards.Instance.rewardsList[day - 1].reward, DailyRewards.Instance.rewardsList[day - 1].rewardType);            
        }
        public void NextClaimReward()
        {
            if (day == DailyRewards.Instance.availableReward)
            {
                ClaimReward();
            }
        }

    }
}
