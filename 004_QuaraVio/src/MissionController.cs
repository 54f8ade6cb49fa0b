/*
 * Owns the player's active missions and the set of achievements, keeps both updated from a timer,
 * and persists mission slots and achievement progress. Active missions are stored as Resources
 * paths, instantiated under the controller and kept in two parallel lists, where the path at index
 * i belongs to the mission at index i. Achievements are cloned from inspector prefabs in Init.
 * Their missions' progress is compared with stored percentages, reported to the leaderboards
 * service as deltas, and raises a one-time completion event. Claimed reward tiers are tracked per
 * achievement in an int array indexed in the inspector order of the achievements field.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using QuaraVio.Core;
using QuaraVio.Core.SocialScoring;
using QuaraVio.ObmeZaWTCore;
using QuaraVio.ObmeZaWTCore.Controllers;
using fastJSON;
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;

public class MissionController : BaseBehaviour 
{
    public delegate void AchievementMissionCompleteDelegate(Mission completedMission);

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake runs and after the
    /// controller is destroyed.
    /// </summary>
    private static MissionController instance;
    private const string MISSION_SLOT_COUNT = "MISSION_SLOT_COUNT";
    /// <summary>
    /// Prefix for slot keys; the slot index is appended, giving keys such as MISSION_SLOT_0.
    /// </summary>
    private const string MISSION_SLOT = "MISSION_SLOT_";
    private const string ACHIEVEMENT_PERCENTAGE = "c2.AchievementsPercentage";
    /// <summary>
    /// Prefix for a per-mission PlayerPrefs flag; the mission ID is appended, and the flag is set
    /// to 1 once that mission's completion event has fired.
    /// </summary>
    private const string ACHIEVEMENT_COMPLETE = "c2.AchievementComplete.";

    public Achievement[] achievements;
    /// <summary>
    /// Achievement instances in the same order as the achievements field, unlike
    /// achievementInstances, which is sorted by order; reward indices rely on this unsorted order.
    /// </summary>
    private Achievement[] achievementsArray;
    private Mission addMissionSlot;
    /// <summary>
    /// Parallel to missionObjecPaths: both lists are added to and removed from together, so one
    /// index names the same mission in each.
    /// </summary>
    private List<Mission> currentMissions;
    public List<Achievement> achievementInstances;
    private List<string> missionObjecPaths;
    private ProfileManager profileManager;
    private GlobalPlayerStats playerStats;
    private QuaraVio.Core.SocialScoring.LeaderboardsManager leaderboardsManager;
    /// <summary>
    /// Last reported progress per mission ID, restored from PlayerPrefs JSON in Init.
    /// </summary>
    private Dictionary<string, float> progressPercentageDict = new Dictionary<string, float>();
    /// <summary>
    /// For each achievement, the number of mission tiers whose reward has been claimed; see
    /// ClaimReward.
    /// </summary>
    private int[] rewardClaimedArray = new int[0];

    public bool loadOnAwake = true;
    public bool autoSave = true;
    public static AchievementMissionCompleteDelegate OnAchievementMissionComplete;

    public static MissionController Instance
    {
        get
        {
            return instance;
        }
    }

    public Mission AddMissionSlot
    {
        get
        {
            return addMissionSlot;
        }
        set
        {
            addMissionSlot = value;
        }
    }

    public ProfileManager ProfileManager
    {
        get
        {
            // Resolved from C2gs on first access once it is registered, then cached; it stays null
            // while no ProfileManager is registered, which callers here check.
            if (profileManager == null && C2gs.CanResolve<QuaraVio.NitroChimpWTCore.Controllers.ProfileManager>())
            {
                profileManager = C2gs.Resolve<QuaraVio.NitroChimpWTCore.Controllers.ProfileManager>();
            }
            return profileManager;
        }
    }

    private GlobalPlayerStats PlayerStats
    {
        get
        {
            if (playerStats == null  && C2gs.CanResolve<GlobalPlayerStats>())
            {
                playerStats = C2gs.Resolve<GlobalPlayerStats>();
            }
            return playerStats;
        }
    }

    public QuaraVio.Core.SocialScoring.LeaderboardsManager LeaderboardsManager
    {
        get
        {
            if (leaderboardsManager == null && C2gs.CanResolve<QuaraVio.Core.SocialScoring.LeaderboardsManager>())
            {
                leaderboardsManager = C2gs.Resolve<QuaraVio.Core.SocialScoring.LeaderboardsManager>();
            }
            return leaderboardsManager;
        }
    }

    public int[] RewardClaimedArray
    {
        get
        {
            return rewardClaimedArray;
        }
        set
        {
            rewardClaimedArray = value;
        }
    }

    void Awake()
    {
        // Registration lets other components resolve this controller through C2gs, as
        // MissionReward does.
        C2gs.RegisterSingleton(this);
        instance = this;
        C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(this.SceneWasLoaded);
        this.Init();
    }

    public void Init()
    {
        // Children from an earlier Init are destroyed; Unity defers the destruction to the end of
        // the frame, so they still exist while the new children are built.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        // The lists are created only if missing; Load replaces them anyway when loadOnAwake is
        // set.
        if (currentMissions == null)
        {
            currentMissions = new List<Mission>();
        }

        if (missionObjecPaths == null)
        {
            missionObjecPaths = new List<string>();
        }

        achievementInstances = new List<Achievement>(achievements.Length);

        var achievementParent = new GameObject("Achievements");
        var parentTransform    = achievementParent.GetComponent<Transform>();
        parentTransform.parent = this.MyTransform;

        for (int i = 0; i < achievements.Length; i++)
        {
            // Each inspector prefab is cloned under the Achievements parent, and its missions are
            // initialised before it is stored.
            GameObject missionObject = GameObject.Instantiate(achievements[i].gameObject) as GameObject;
            Transform missionTransform = missionObject.GetComponent<Transform>();
            missionTransform.parent = parentTransform;
            missionTransform.localPosition = Vector3.zero;
            missionTransform.localRotation = Quaternion.identity;
            Achievement instance = missionObject.GetComponent<Achievement>();
            instance.InitMissions();
            achievementInstances.Add(instance);
        }

        achievementsArray = achievementInstances.ToArray();
        // Sorting produces a new list used for updates; achievementsArray keeps the unsorted order
        // that the reward indices use.
        achievementInstances = achievementInstances.OrderBy(o => o.order).ToList();

        if (loadOnAwake)
        {
            // load the current missions from player prefs
            Load();
        }

        RewardClaimedInit();

        // Previously reported percentages are restored. With nothing stored, the dictionary stays
        // empty and each mission's first progress counts in full.
        string keyValuePairString = PlayerPrefs.GetString(ACHIEVEMENT_PERCENTAGE, string.Empty);
        if (string.IsNullOrEmpty(keyValuePairString) == false)
        {
            progressPercentageDict = JSON.Instance.ToObject(keyValuePairString, typeof(Dictionary<string, float>)) as Dictionary<string, float>;
        }
    }

    void Start()
    {
         // Updates start in Start, after every Awake, and run from the scheduled callback, with
         // current missions handled before achievements.
         C2gs.Timer.ScheduleTimeEvent(()=>{
                this.UpdateCurrentMissions();
                this.UpdateAchievements();
            }, 1f, true); 
    }

    /// <summary>
    /// Makes rewardClaimedArray exactly achievements.Length long. With 5 achievements and a stored
    /// array of 3, it becomes [a, b, c, 0, 0]; with 7 stored, it keeps the first 5. With no profile
    /// or no saved array, it is all zeros.
    /// </summary>
    public void RewardClaimedInit()
    {
        if (ProfileManager != null && ProfileManager.CurrentPlayerProfile.Achievements != null)
        {
            int[] tempArray = new int[achievements.Length];
            if (ProfileManager.CurrentPlayerProfile.Achievements.rewardClaimed == null)
            {
                rewardClaimedArray = tempArray;
            }
            else if (achievements.Length != ProfileManager.CurrentPlayerProfile.Achievements.rewardClaimed.Length)
            {
                if (achievements.Length > ProfileManager.CurrentPlayerProfile.Achievements.rewardClaimed.Length)
                {
                    for (int i = 0; i < achievements.Length; i++)
                    {
                        if (i < ProfileManager.CurrentPlayerProfile.Achievements.rewardClaimed.Length)
                        {
                            tempArray[i] = ProfileManager.CurrentPlayerProfile.Achievements.rewardClaimed[i];
                        }
                        else
                        {
                            tempArray[i] = 0;
                        }
                    }
                    rewardClaimedArray = tempArray;
                }
                else
                {
                    for (int i = 0; i < achievements.Length; i++)
                    {
                        tempArray[i] = ProfileManager.CurrentPlayerProfile.Achievements.rewardClaimed[i];
                    }
                    rewardClaimedArray = tempArray;
                }
            }
            else
            {
                // With equal lengths the controller keeps a reference to the profile's own array,
                // so later ClaimReward writes land in the profile data; the other branches give it
                // a new array.
                rewardClaimedArray = ProfileManager.CurrentPlayerProfile.Achievements.rewardClaimed;
            }
        }
        else
        {
            rewardClaimedArray = new int[achievements.Length];
        }
    }

    void OnDestroy()
    {
        // Clears the static reference and unsubscribes, so a destroyed controller receives no
        // scene events and Instance no longer points at it.
        instance = null;
        C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(this.SceneWasLoaded);
        C2gs.UnregisterSingleton<MissionController>();

        // Cached services are dropped, so they are resolved again if accessed later.
        profileManager = null;
        playerStats = null;
        leaderboardsManager = null;
    }

    [ContextMenu("Save")]
    public void Save()
    {
        // The count and each slot are written both to PlayerPrefs and to the profile, and then the
        // profile is saved. Load reads the PlayerPrefs copy and PrefsSync reads the profile copy.
        PlayerPrefs.SetInt(MISSION_SLOT_COUNT, missionObjecPaths.Count);
        if (ProfileManager != null)
        {
            ProfileManager.SaveMission(MISSION_SLOT_COUNT, missionObjecPaths.Count.ToString());
        }

        for (int i = 0; i < missionObjecPaths.Count; ++i)
        {
            PlayerPrefs.SetString(MISSION_SLOT + i, missionObjecPaths[i]);
            if (ProfileManager != null)
            {
                ProfileManager.SaveMission(MISSION_SLOT + i, missionObjecPaths[i]);
            }
        }

        if (ProfileManager != null)
        {
            ProfileManager.SaveCurrentPlayerProfile();
        }

        Debug.Log("Mission system saved");
    }

    public void PrefsSync()
    {
        C2gs.Log("--> PrefsSync");

        if (ProfileManager != null)
        {
            if (ProfileManager.CurrentPlayerProfile.MissionProfiles != null)
            {
                // Profile entries replace the local missions rather than merging with them, and
                // the final Save overwrites PlayerPrefs with the rebuilt list.
                ClearMissions();
                for (int i = 0; i < ProfileManager.CurrentPlayerProfile.MissionProfiles.Length; i++)
                {
                    // The list is cleared once before the loop and each non-count entry re-adds
                    // one mission, so every matching profile entry remains.
                    if (ProfileManager.CurrentPlayerProfile.MissionProfiles[i].key != MISSION_SLOT_COUNT)
                    {
                        AddMission(ProfileManager.CurrentPlayerProfile.MissionProfiles[i].value);
                    }
                }
                Save();
            }
            else
            {
                C2gs.Log("--> MissionProfiles is null");
            }
        }
        else
        {
            C2gs.Log("--> ProfileManager is null");
        }
    }

    [ContextMenu("Load")]
    public void Load()
    {
        var missionCount = PlayerPrefs.GetInt(MISSION_SLOT_COUNT, 0);

        // Both lists are rebuilt from scratch, with capacity for the stored count.
        currentMissions = new List<Mission>(missionCount);
        missionObjecPaths = new List<string>(missionCount);

        for (int i = 0; i < missionCount; ++i)
        {
            // A slot missing from PlayerPrefs reads as the NONE default and is skipped, so fewer
            // missions than the stored count can load.
            string missionPath = PlayerPrefs.GetString(MISSION_SLOT + i, "NONE");
            if (missionPath != "NONE")
            {
                AddMission(missionPath);
            }
        }

        Debug.Log("Mission system loaded");
    }

    [ContextMenu("Format")]
    public static void Format()
    {
        var missionCount = PlayerPrefs.GetInt(MISSION_SLOT_COUNT, 0);

        for (int i = 0; i < missionCount; ++i)
        {
            PlayerPrefs.DeleteKey(MISSION_SLOT + i);
        }

        PlayerPrefs.DeleteKey(MISSION_SLOT_COUNT);

        Debug.Log("Mission system formated");
    }

    public void AddMission(string missionPrefabPath)
    {
        Mission missionPrefab = Resources.Load<Mission>(missionPrefabPath);

        // A path that fails to load or is already present is rejected and logged, so no mission
        // appears twice. The path is recorded before instantiation to keep both lists aligned.
        if (missionPrefab != null && !missionObjecPaths.Contains(missionPrefabPath))
        {
            missionObjecPaths.Add(missionPrefabPath);
            AddMission(missionPrefab.gameObject);
        }
        else
        {
            C2gs.LogError("The mission path = " + missionPrefabPath + " is incorrect");
        }
    }

    private void AddMission(GameObject missionPrefab)
    {
        // The clone is placed at the controller's origin and appended, so it gets the same index
        // as its path.
        GameObject missionObject = GameObject.Instantiate(missionPrefab) as GameObject;

        Mission missionInstance = missionObject.GetComponent<Mission>();
        missionInstance.MyTransform.parent = MyTransform;
        missionInstance.MyTransform.localPosition = Vector3.zero;
        missionInstance.MyTransform.localRotation = Quaternion.identity;

        currentMissions.Add(missionInstance);
    }

    public void RemoveMission(Mission mission)
    {
        // The mission's list index doubles as its slot number, so the matching slot key is deleted
        // and the path at that index is removed. Later slots shift down by one, and the next Save
        // rewrites them.
        int index = currentMissions.IndexOf(mission);

        if (index >= 0)
        {
            PlayerPrefs.DeleteKey(MISSION_SLOT + index);
            missionObjecPaths.RemoveAt(index);
            currentMissions.Remove(mission);
            StartCoroutine(DelayedMissionDestroy(mission));
        }
    }

    /// <summary>
    /// Destruction waits one frame, so the mission object still exists for the rest of the current
    /// frame after it leaves the lists.
    /// </summary>
    IEnumerator DelayedMissionDestroy(Mission missionToDestroy)
    {
        yield return null;
        Destroy(missionToDestroy.gameObject);
    }

    public void ClearMissions()
    {
        if (currentMissions != null)
        {
            // Walking backwards keeps the indices valid while RemoveMission shrinks both lists and
            // deletes each slot key.
            for (int i = currentMissions.Count - 1; i >= 0; i--)
            {
                RemoveMission(currentMissions[i]);
            }
            
            currentMissions.Clear();
            missionObjecPaths.Clear();
        }
    }

    void UpdateCurrentMissions()
    {
        for (int i = 0; i < currentMissions.Count; ++i)
        {
            // When UpdateMission returns true, a mission marked destroyOnComplete is removed, and
            // with autoSave the slots are saved.
            bool complete = currentMissions[i].UpdateMission();

            if (complete)
            {
                if (currentMissions[i].destroyOnComplete) RemoveMission(currentMissions[i]);
                if (autoSave) Save();
            }
        }
    }

    public void UpdateAchievements()
    {
        for (int i = 0; i < achievementInstances.Count; i++)
        {
            // Every mission of every achievement is updated on each tick, in sorted achievement
            // order.
            for(int j = 0 ; j < achievementInstances[i].MissionList.Count ; j++)
            {
                UpdateAchievementMission(achievementInstances[i].MissionList[j]);
            }
        }
    }

    void UpdateAchievementMission(Mission mission)
    {
        bool complete = mission.UpdateMission();
        // Progress is checked whether or not the update reported completion, so partial progress
        // is reported too.
        ProgressPercentage(mission);
    }

    void SceneWasLoaded(int level)
    {
        if (autoSave) Save();
    }

    public void ClaimReward(Mission mission)
    {
        // Finds the achievement containing the mission and stores j + 1, the number of tiers up to
        // and including it: claiming the third mission (j = 2) stores 3. The break leaves only the
        // inner loop, so every achievement holding this mission instance is set.
        for (int i = 0; i < achievementsArray.Length; i++)
        {
            for (int j = 0; j < achievementsArray[i].MissionList.Count; j++)
            {
                if (achievementsArray[i].MissionList[j] == mission)
                {
                    rewardClaimedArray[i] = j + 1;
                    break;
                }
            }
        }
        if (PlayerStats != null)
        {
            PlayerStats.Save();
        }
    }

    public void ResetReward(Mission mission)
    {
        for (int i = 0; i < achievementsArray.Length; i++)
        {
            for (int j = 0; j < achievementsArray[i].MissionList.Count; j++)
            {
                if (achievementsArray[i].MissionList[j] == mission)
                {
                    // Zero clears every claimed tier of that achievement, not only this mission's
                    // tier.
                    rewardClaimedArray[i] = 0;
                    break;
                }
            }
        }
        if (PlayerStats != null)
        {
            PlayerStats.Save();
        }
    }

    public bool RewardClaimed(Mission mission)
    {
        bool tempRewardClaimed = false;
        for (int i = 0; i < achievementsArray.Length; i++)
        {
            for (int j = 0; j < achievementsArray[i].MissionList.Count; j++)
            {
                // A mission counts as claimed when its tier index is below the stored count: with
                // 3 stored, missions at j = 0, 1 and 2 are claimed and j = 3 is not.
                if (achievementsArray[i].MissionList[j] == mission && RewardClaimedArray[i] > j)
                {
                    tempRewardClaimed = true;
                    break;
                }
            }
        }
        return tempRewardClaimed;
    }


    private void ProgressPercentage(Mission missionToUpdate)
    {
        string missionID = missionToUpdate.ID;
        float progressPercentageTemp = missionToUpdate.ProgressPercentage;
        float progressPercentagePrevious = 0f;

        // A mission with no entry starts from 0, so its whole current percentage counts as new
        // progress.
        if (progressPercentageDict.ContainsKey(missionID))
        {
            progressPercentagePrevious = progressPercentageDict[missionID];
        }

        // Only increases are handled; equal or lower values do nothing and are not stored.
        if (progressPercentagePrevious < progressPercentageTemp)
        {
            // Fires once per mission on reaching 1; the key keeps a value that still waits to be
            // reported from firing it again.
            if (progressPercentageTemp >= 1 && PlayerPrefs.GetInt(ACHIEVEMENT_COMPLETE + missionID, 0) == 0)
            {
                PlayerPrefs.SetInt(ACHIEVEMENT_COMPLETE + missionID, 1);
                if (OnAchievementMissionComplete != null)
                    OnAchievementMissionComplete(missionToUpdate);
            }

            //report to GPG or Game center 
            if (string.IsNullOrEmpty(missionID) == false && this.LeaderboardsManager != null && this.LeaderboardsManager.IsPlayerAuthenticated)
            {
                float progress = progressPercentageTemp;
                // The delta is reported on a 0 to 100 scale: moving from 0.25 to 0.75 gives 0.5,
                // which is reported as 50.
                progress = progressPercentageTemp - progressPercentagePrevious;
                C2gs.Log(string.Format("<color=lime>Percentage [{0}] - Previous [{1}] = Final [{2}]</color>", progressPercentageTemp,progressPercentagePrevious, progress));
                if (progress > 0)
                {
                    this.LeaderboardsManager.ReportAcheivementProgress(missionID, progress*100);
                }

                // The dictionary is updated and saved as JSON only after a report attempt, so the
                // next delta is measured from the last reported value.
                if (progressPercentageDict.ContainsKey(missionID))
                {
                    progressPercentageDict[missionID] = progressPercentageTemp;
                } else {
                    progressPercentageDict.Add(missionID,progressPercentageTemp);
                }
                string temp = JSON.Instance.ToJSON(progressPercentageDict);
                PlayerPrefs.SetString(ACHIEVEMENT_PERCENTAGE, temp);
            }
            else
            {
                // The value is not stored as reported, so a later tick reports this delta once the
                // player is signed in.
                C2gs.LogError("Can't report achievement");
            }
        }
    }
}
