/*
 * Shows a category level as a row of stars by activating the first N star objects and deactivating
 * the rest.
 */
using UnityEngine;

public class StoreItemCategoryIntegration : MonoBehaviour 
{
    public GameObject[] categoryStars;


    public void SetCategory(int category)
    {
        // The category is 1-based and becomes 0-based here. For example, 3 becomes 2, so stars 0
        // to 2 turn on. A value of 0 or below turns every star off.
        category -= 1;

        //NOT IN CATEGORY
        if (category < 0)
        {
            for (int i = 0; i < categoryStars.Length; i++)
            {
                categoryStars[i].SetActive(false);
            }

        }
        else
        {
            for (int i = 0; i < categoryStars.Length; i++)
            {
                if (i <= category)
                {
                    categoryStars[i].SetActive(true);
                }
                else
                {
                    categoryStars[i].SetActive(false);
                }
            }
        }
    }
}
