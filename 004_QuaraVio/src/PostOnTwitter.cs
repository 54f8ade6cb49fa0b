using UnityEngine;

/// <summary>
/// Has no behaviour; the component only exists in the scene.
/// </summary>
public class PostOnTwitter : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

}
