/*
 * Switches saved game progress to preset profiles, either from the Inspector context menu or
 * through the static Instance. Each preset writes map and profile repository strings into
 * PlayerPrefs and restores the current player's Facebook id and player id. It then replaces all
 * missions with the preset's single mission path. ProfileManager and MissionController are
 * resolved from Quavarel on first use and cached.
 */
using UnityEngine;

using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;

public class TestProfiles : MonoBehaviour
{
    static TestProfiles instance;
    public static TestProfiles Instance { get { return instance; } }

    ProfileManager profileManager;
    MissionController missionController;

    public TestProfilesInfo reset;
    public TestProfilesInfo tourn1;
    public TestProfilesInfo tourn2;
    public TestProfilesInfo tourn3;
    public TestProfilesInfo unlockEvents;

    public ProfileManager ProfileManager
    {
        get
        {
            if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
            {
                profileManager = Quavarel.Resolve<ProfileManager>();
            }
            return profileManager;
        }
    }

    public MissionController MissionControllerInstance
    {
        get
        {
            if (missionController == null && Quavarel.CanResolve<MissionController>())
            {
                missionController = Quavarel.Resolve<MissionController>();
            }
            return missionController;
        }
    }

    void Awake()
    {
        // The most recent Awake sets Instance; it is null before any Awake and after OnDestroy.
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    [ContextMenu("ResetProgress")]
    public void ResetProgress()
    {
        ChangeProgress(reset);
    }

    [ContextMenu("Tournament 1")]
    public void Tournament1()
    {
        ChangeProgress(tourn1);
    }

    [ContextMenu("Tournament 2")]
    public void Tournament2()
    {
        ChangeProgress(tourn2);
    }

    [ContextMenu("Tournament 3")]
    public void Tournament3()
    {
        ChangeProgress(tourn3);
    }

    [ContextMenu("Unlock Events")]
    public void UnlockEvents()
    {
        ChangeProgress(unlockEvents);
    }

    void ChangeProgress(TestProfilesInfo profile)
    {
        //keep the identity of the current player
        string facebookId = ProfileManager.CurrentPlayerProfile.FacebookId;
        // ProfileManager and MissionController must both be resolvable here, otherwise these
        // property accesses throw a NullReferenceException.
        string playerId = ProfileManager.CurrentPlayerProfile.Id;

        // The presets are stored as plain strings under fixed PlayerPrefs keys.
        PlayerPrefs.SetString("MapRepository", profile.MapRepository);
        PlayerPrefs.SetString("ProfileRepository", profile.ProfileRepository);

        // The ids captured before the PlayerPrefs writes are written back onto
        // CurrentPlayerProfile afterwards.
        ProfileManager.CurrentPlayerProfile.FacebookId = facebookId;
        ProfileManager.CurrentPlayerProfile.Id = playerId;

        // Missions are cleared first, so the preset's mission ends up as the only one.
        MissionControllerInstance.ClearMissions();
        MissionControllerInstance.AddMission(profile.pathMission);
    }

    [System.Serializable]
    public class TestProfilesInfo
    {
        public string MapRepository;
        public string ProfileRepository;
        /// <summary>
        /// This is the default mission when a preset leaves the field unchanged in the Inspector.
        /// </summary>
        public string pathMission = "Missions/Zone1/WelcomeMission";
    }
}
