/*
 * Adds the mission found at missionPath to the MissionController when DialogEnd is called. The
 * controller is resolved lazily from Quavarel and cached once found.
 */
using UnityEngine;

public class AssignMissionOnDialogEnd : MonoBehaviour {

    public string missionPath;

    private MissionController missionSystem;

    public MissionController MissionSystem
    {
        get {
            if(missionSystem == null && QuaraVio.Core.Quavarel.CanResolve<MissionController>())
            {
                missionSystem = QuaraVio.Core.Quavarel.Resolve<MissionController>();
            }
            return missionSystem;
        }

    }

    public void DialogEnd() {
        MissionSystem.AddMission(missionPath);
    }

    [ContextMenu("Test path")]
    private void TestPath() {
        // Loads the path as a Mission component to check it, and logs the result to the console.
        if (Resources.Load<Mission>(missionPath) == null) {
            Debug.Log("wrong path");
        } else {
            Debug.Log("correct path");
        }
    }
}
