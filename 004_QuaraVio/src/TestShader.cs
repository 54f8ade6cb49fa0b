/*
 * Every frame it writes val into this renderer's material's _TextureMix float.
 */
using UnityEngine;
public class TestShader : MonoBehaviour {
	public float val;
	void Update(){
		GetComponent<Renderer>().material.SetFloat("_TextureMix", val);
	}
}
