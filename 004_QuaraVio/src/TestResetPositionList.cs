/*
 * Keyboard debug control for a UI Scrollbar: N and M jump to the two ends, and B and V nudge the
 * value by 0.01.
 */
using UnityEngine;
using UnityEngine.UI;
public class TestResetPositionList : MonoBehaviour {

    public Scrollbar scrollBar;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if(Input.GetKeyDown(KeyCode.N))
        {
            scrollBar.value = 0;
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            scrollBar.value = 1;
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            // Each keypress moves the bar by one hundredth of its 0 to 1 range. The Scrollbar
            // clamps the result, so repeated presses stop at the ends.
            scrollBar.value += 0.01f;
        }
        if (Input.GetKeyDown(KeyCode.V))
        {
            scrollBar.value -= 0.01f;
        }
	}
}
