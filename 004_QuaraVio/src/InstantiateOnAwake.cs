/*
 * On Awake, clones each prefab in the array, in order, as a child of this object's transform. Each
 * clone gets a zero local position, identity rotation and unit scale.
 */
using QuaraVio.Core;
using UnityEngine;

public class InstantiateOnAwake : BaseBehaviour
{

    public GameObject[] prefabsToInstantiate;

    void Awake()
    {
        // A null array throws here; an empty one creates nothing.
        for (int i = 0; i < prefabsToInstantiate.Length; i++)
        {
            GameObject newObj = (GameObject)GameObject.Instantiate(prefabsToInstantiate[i]);
            Transform objTransform = newObj.GetComponent<Transform>();
            objTransform.parent = MyTransform;
            objTransform.localPosition = Vector3.zero;
            objTransform.localRotation = Quaternion.identity;
            objTransform.localScale = Vector3.one;
        }
    }

}
