/*
 * Shows one consumable icon and a row of charge pips under a root object. EnableConsumable reads
 * the Charges property, so set Charges first.
 */
using UnityEngine;

public class ConsumableController : MonoBehaviour {

    public GameObject root;
    public GameObject[] consumableIcons;
    public GameObject[] charges;

    public int Charges { get; set; }

    public void EnableConsumable(int consumableType)
    {
        if (!root.activeSelf) root.SetActive(true);

        for (int i = 0; i < consumableIcons.Length; i++)
        {
            // Only the icon at index consumableType is active, and an out-of-range type hides
            // every icon.
            if (i == consumableType) consumableIcons[i].SetActive(true);
            else consumableIcons[i].SetActive(false);
        }

        UpdateCharges(Charges);
    }

    public void DisableConsumable()
    {
        if (root.activeSelf) root.SetActive(false);
    }

    void UpdateCharges(int currentCharges)
    {
        for(int i = 0; i < charges.Length; i++)
        {
            // With Charges at 2 and three pips, the first two turn on and the third turns off;
            // SetActive is called only when a pip's state changes.
            if(i < currentCharges)
            {
                if (!charges[i].activeSelf) charges[i].SetActive(true);
            }
            else
            {
                if (charges[i].activeSelf) charges[i].SetActive(false);
            }
        }
    }
}
