using UnityEngine;
using TMPro;

public class BikeUpgradeParameterUI : MonoBehaviour
{
   
    public Transform statBarsParent;                    //Transform where UI elements will be instantiated
    public GameObject barPrefab;                        //Prefab UI element
    public int maxCapacity;                             //Max UI elements
    public TextMeshProUGUI upgradeCostLabel;                   //TMPro label that displays the cost of upgrade
    public GameObject upgradeButtonGroup;               //Group of elements that are part of the upgrade button
    public GameObject maxLevelGroup;                    //Labels and stuff displayed when the parameter has been upgraded to max level

    StatBarIndicator[] indicators;                      //Reference to the array of UI element. This gets populated on Init()

    void Awake()
    {
        Init();
    }


    public void Init()
    {

        // Exactly maxCapacity bars are built once here, and Refresh reads all of them, so
        // maxCapacity must not change after Init runs.
        indicators = new StatBarIndicator[maxCapacity];

        for (int i = 0; i < maxCapacity; i++)
        {

            GameObject barInstance = GameObject.Instantiate(barPrefab) as GameObject;

            // Setting the parent keeps the instance's world transform, so scale, position and
            // rotation are reset afterwards to sit the bar inside the parent layout.
            barInstance.transform.parent = statBarsParent;

            barInstance.transform.localScale = Vector3.one;
            barInstance.transform.localPosition = Vector3.zero;
            barInstance.transform.localRotation = Quaternion.identity;

            StatBarIndicator indicator = barInstance.GetComponent<StatBarIndicator>();

            indicators[i] = indicator;

        }


    }

    /// <summary>
    /// Bars below statLevel are filled and slots below statMaxLevel are shown; with statLevel 3 and
    /// statMaxLevel 5 in 8 bars, 3 are filled, 5 slots show and 3 stay hidden.
    /// </summary>
    public void Refresh(int statLevel, int statMaxLevel, int upgradePrice)
    {

        for (int i = 0; i < maxCapacity; i++)
        {
            StatBarIndicator indicator = indicators[i];


            indicator.Toggled = i < statLevel;
            indicator.SetSpecial(false);
            indicator.emptySlot.SetActive(i < statMaxLevel);

        }

       
        // A level at or above the max hides the upgrade button, so upgradePrice is not shown in
        // that case.
        if (statLevel >= statMaxLevel)
        {

              upgradeButtonGroup.SetActive(false);
              maxLevelGroup.SetActive(true);
          

        }
        else
        {

            upgradeButtonGroup.SetActive(true);
            maxLevelGroup.SetActive(false);
	
	    // A price of 0 shows the localized FREE text instead of the digit.
	    if(upgradePrice == 0)
		upgradeCostLabel.text = Language.Get("FREE","General");
	    else
		upgradeCostLabel.text = upgradePrice.ToString();

        }
    }


}
