/*
 * On Start, loads two fixed prefab paths from Resources and instantiates each as a child of this
 * object with a reset local transform. Each path is logged.
 */
using QuaraVio.Core;
using UnityEngine;

public class InstantiateOnStart : MonoBehaviour
{

    public GameObject[] prefabsToInstantiate;

    void Start()
    {
        Instantiate("StaticPrefabs/ConfirmDialog_v2_PREF");
        Instantiate("StaticPrefabs/Settings_v2_PREF");
    }


    private void Instantiate(string path)
    {
        Quavarel.Log("-->> instantiate " + path);
        // The path is relative to a Resources folder; both loads happen synchronously during
        // Start.
        GameObject newObj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(path));
        Transform objTransform = newObj.GetComponent<Transform>();
        objTransform.parent = this.gameObject.transform;
        objTransform.localPosition = Vector3.zero;
        objTransform.localRotation = Quaternion.identity;
        objTransform.localScale = Vector3.one;
    }


    void OnDestroy()
    {

    }

    /// <summary>
    /// Logs the build index of each newly loaded scene.
    /// </summary>
    void OnLevelWasLoaded(int obj)
    {
        Quavarel.Log("-->> scene loaded " + obj);
    }




}
