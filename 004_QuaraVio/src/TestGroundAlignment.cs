using UnityEngine;

public class TestGroundAlignment : MonoBehaviour 
{
    #region FIelds

    private float anglesToAlign;

    #endregion

    #region Methods

    // Use this for initialization
    void Start () {}

    // Update is called once per frame
    void Update () {

        // Each frame tilts the object, by the shortest rotation, toward the ground normal straight
        // below it.
        RaycastHit hit;
        if(Physics.Raycast(transform.position, -Vector3.up, out hit)) {
            anglesToAlign = Vector3.Angle(hit.normal, transform.up);
            Quaternion newRotation = Quaternion.FromToRotation(transform.up, hit.normal) * transform.rotation;

            // A factor of deltaTime times 10 closes about a sixth of the gap per frame at 60 fps.
            transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, Time.deltaTime * 10);
        }

    }

    void OnGUI() {
        GUILayout.Label("angle = " + anglesToAlign);
    }

    #endregion
}
