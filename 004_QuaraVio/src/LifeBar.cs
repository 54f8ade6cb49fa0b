/*
 * Copies val into the _Cutoff shader float of this object's renderer material every frame.
 */
using UnityEngine;

public class LifeBar : MonoBehaviour {
private Renderer rend;
public float val = 0;

void Awake(){
rend = GetComponent<Renderer>();
}
void Update () {
rend.material.SetFloat("_Cutoff",val);
}
}
