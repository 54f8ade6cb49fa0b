/*
 * Defines an achievement built from mission prefabs. InitMissions instantiates each prefab under
 * this object, numbers it, optionally localizes it, and keeps the instances in MissionList.
 * CurrentLevel counts completed missions. IsComplete needs every mission done and the last one's
 * reward claimed. MissionList stays null until InitMissions runs.
 */
using QuaraVio.Core;
using UnityEngine;
using System.Collections.Generic;

public class Achievement : BaseBehaviour
{
    public string id;
    public string name;
    public float order;
    public string iconPath;
    public bool hide;
    public bool localized;
    public string localizationSheet = "Achievements";
    public Mission[] missions;
    private int currentLevel;
    private List<Mission> missionList;
    private int progress;

    public Texture Icon
    {
        get
        {
            // Loads from Resources on every access; nothing is cached here.
            return Resources.Load<Texture>(iconPath);
        }
    }

    public int CurrentLevel
    {
        get
        {
            if (missions != null)
            {
                currentLevel = 0;
                // Counts the live instances once InitMissions has built them, and the prefab array
                // before that. Example: three missions with the first two complete give 2.
                IList<Mission> list = missionList != null ? (IList<Mission>)missionList : missions;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].IsComplete)
                    {
                        currentLevel++;
                    }
                }
            }

            return currentLevel;
        }
    }

    public bool IsComplete
    {
        get { 
			// Example with three missions: true only when all three report IsComplete, which makes
			// CurrentLevel 3, and MissionList[2].reward.RewardClaimed is set.
			return ( CurrentLevel >= MissionList.Count && MissionList[CurrentLevel-1].reward.RewardClaimed);
		}
    }

    public int Progress {
        get {
            return progress;
        }
    }

    public List<Mission> MissionList
    {
        get {
            return missionList;
        }
    }
	
	
	public void InitMissions() {

        missionList = new List<Mission>(missions.Length);
	    for (int i = 0; i < missions.Length; i++)
	    {
	        GameObject missionObject = Instantiate(missions[i].gameObject);
            Transform transform = missionObject.GetComponent<Transform>();
            transform.parent = MyTransform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            Mission missionObjectMission = missionObject.GetComponent<Mission>();
            // Instances are numbered from the achievement id, so id "DRIFT" gives "DRIFT_0",
            // "DRIFT_1" and so on. These ids also form the "_DESC" lookup keys below.
            missionObjectMission.id = id + "_" + i;
            missionObjectMission.iconPath = iconPath;

            if (localized) {
                // Cleared so that Mission.Start, which runs after Instantiate returns, does not
                // overwrite the name and description set here.
                missionObjectMission.localized = false;
                missionObjectMission.name = Language.Get(this.id + "_NAME", this.localizationSheet);
                missionObjectMission.description = Language.Get(missionObjectMission.id + "_DESC", this.localizationSheet);
                this.name = missionObjectMission.name;
            }

            missionList.Add(missionObjectMission);
	    }
	}

}
