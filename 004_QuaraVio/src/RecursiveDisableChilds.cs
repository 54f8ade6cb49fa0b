/*
 * Turns all direct children of this object off or on. Deeper descendants keep their own active
 * flag and are only hidden through their parent.
 */
using UnityEngine;

public class RecursiveDisableChilds : MonoBehaviour 
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void DeactivateChildrens()
    {

        // SetActive does not reparent, so childCount stays fixed through the loop.
        for(int i=0; i<this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(false);
        }
    }


    public void ActivateChildrens()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
