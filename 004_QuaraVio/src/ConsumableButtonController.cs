/*
 * Holds a button container and side button; Reset defaults the container to this RectTransform.
 */
using UnityEngine;

public class ConsumableButtonController : MonoBehaviour {

    public RectTransform buttonParent;
    public GameObject sideButton;

    void Reset()
    {
        buttonParent = GetComponent<RectTransform>();
    }
}
