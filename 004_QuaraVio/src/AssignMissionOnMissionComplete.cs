/*
 * Adds the mission at missionPath to the lazily resolved MissionController whenever
 * MissionComplete runs, either from the context menu or by message.
 */
using QuaraVio.Core;
using UnityEngine;

public class AssignMissionOnMissionComplete : MonoBehaviour {

    public string missionPath;

    private MissionController missionSystem;

    public MissionController MissionSystem {
        get {
            if (missionSystem == null && Quavarel.CanResolve<MissionController>()) {
                missionSystem = Quavarel.Resolve<MissionController>();
            }
            return missionSystem;
        }

    }

    [ContextMenu("Complete Mission")]
    void MissionComplete() {
        MissionSystem.AddMission(missionPath);
    }

    [ContextMenu("Test path")]
    private void TestPath() {
        if (Resources.Load<Mission>(missionPath) == null) {
            Debug.Log("wrong path");
        }
        else {
            Debug.Log("correct path");
        }
    }
}
