/*
 * Test component whose helper loads a prefab by Resources path, clones it and parents the clone
 * under this object with an identity local transform.
 */
using UnityEngine;

public class TestInstantiate : MonoBehaviour {

  public GameObject settings;

	// Use this for initialization
	void Start () {
  }
	
	// Update is called once per frame
	void Update () {
	
	}

  public void IntantiateTest()
  {
  }

  void Instantiate(string path)
  {
    GameObject obj = Instantiate(Resources.Load<GameObject>(path)); 
    Transform objTransform = obj.GetComponent<Transform>();

    objTransform.parent = gameObject.transform;
    objTransform.localPosition = Vector3.zero;
    objTransform.localRotation = Quaternion.identity;
    objTransform.localScale = Vector3.one;
    // Setting the world position after the local reset moves the clone to the world origin,
    // whatever the parent's own position.
    objTransform.position = Vector3.zero;
  }
}
