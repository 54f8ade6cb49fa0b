using System;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

/// <summary>
/// Keeps the player's progress backed up in the cloud while signed in to Facebook. When the game
/// loses focus the progress (profile and map) is sent; when it gets focus back, a backup that did
/// not go out is sent again. While a backup is under way CheckSyncTimer is set and the sync
/// animation shows, and no second backup starts. In the map scene it also holds the debug presets
/// of the player's progress.
/// </summary>
public class SyncProfileIntegration : MonoBehaviour
{
    /// <summary>
    /// Set to 1 by the data cloud each time it is asked to save; 0 means nothing went out since
    /// the game lost focus.
    /// </summary>
    private const string CHECK_SYNC_KEY = "c2.CheckSync";

    /// <summary>
    /// Shows the sync animation; it is sent "StartSync" and "EndSync".
    /// </summary>
    public PlayMakerFSM syncFSM;

    private static SyncProfileIntegration instance;

    private static bool checkSyncTimer;

    /// <summary>
    /// True while a backup of the progress is under way.
    /// </summary>
    public static bool CheckSyncTimer
    {
        get { return checkSyncTimer; }
    }

    /// <summary>
    /// The game loses focus: the progress is backed up.
    /// </summary>
    public static void CheckSyncStart()
    {
        PlayerPrefs.SetInt(CHECK_SYNC_KEY, 0);
        SaveProgressToCloud(null);
    }

    /// <summary>
    /// The game has focus again: a backup that did not go out when focus was lost is sent now.
    /// </summary>
    public static void CheckSyncEnd()
    {
        if (!checkSyncTimer && PlayerPrefs.GetInt(CHECK_SYNC_KEY, 1) == 0)
        {
            SaveProgressToCloud(null);
        }
    }

    /// <summary>
    /// Sends the current profile and map to the cloud under the player's Facebook id. Nothing is
    /// sent (and onSaved gets false) while another backup is under way, when the player is not
    /// signed in, or when there is no profile.
    /// </summary>
    public static void SaveProgressToCloud(Action<bool> onSaved)
    {
        ISocial social = Quavarel.CanResolve<ISocial>() ? Quavarel.Resolve<ISocial>() : null;
        IDataCloud dataCloud = Quavarel.CanResolve<IDataCloud>() ? Quavarel.Resolve<IDataCloud>() : null;
        ProfileManager profileManager = Quavarel.CanResolve<ProfileManager>() ? Quavarel.Resolve<ProfileManager>() : null;

        if (checkSyncTimer || social == null || !social.IsLoggedIn || dataCloud == null
            || profileManager == null || profileManager.CurrentPlayerProfile == null)
        {
            if (onSaved != null)
            {
                onSaved(false);
            }

            return;
        }

        PlayerProfile profile = profileManager.CurrentPlayerProfile;

        // The profile remembers the account it is backed up under.
        if (string.IsNullOrEmpty(profile.FacebookId))
        {
            profile.FacebookId = social.UserId;
            profileManager.SaveCurrentPlayerProfile();
        }

        checkSyncTimer = true;
        ShowSyncing(true);

        dataCloud.SaveAsync(CurrentMapInfoList(), profile, social.UserId, saved =>
        {
            checkSyncTimer = false;
            ShowSyncing(false);

            if (!saved)
            {
                Quavarel.LogWarning("The progress could not be backed up.");
            }

            if (onSaved != null)
            {
                onSaved(saved);
            }
        });
    }

    #region Debug presets

    public void ResetProgress()
    {
        ApplyPreset(presets => presets.ResetProgress());
    }

    public void Tournament1()
    {
        ApplyPreset(presets => presets.Tournament1());
    }

    public void Tournament2()
    {
        ApplyPreset(presets => presets.Tournament2());
    }

    public void Tournament3()
    {
        ApplyPreset(presets => presets.Tournament3());
    }

    public void UnlockEvents()
    {
        ApplyPreset(presets => presets.UnlockEvents());
    }

    /// <summary>
    /// Writes the preset's saved progress, reads it back as the player's (keeping the player's
    /// identity), shows it on the map and backs it up.
    /// </summary>
    private void ApplyPreset(Action<TestProfiles> apply)
    {
        TestProfiles presets = TestProfiles.Instance != null ? TestProfiles.Instance : GetComponent<TestProfiles>();
        ProfileManager profileManager = Quavarel.CanResolve<ProfileManager>() ? Quavarel.Resolve<ProfileManager>() : null;

        if (presets == null || profileManager == null || profileManager.CurrentPlayerProfile == null)
        {
            Quavarel.LogWarning("No progress presets or no profile to change.");
            return;
        }

        string facebookId = profileManager.CurrentPlayerProfile.FacebookId;
        string playerId = profileManager.CurrentPlayerProfile.Id;

        apply(presets);

        profileManager.LoadCurrentPlayerProfile();

        if (profileManager.CurrentPlayerProfile != null)
        {
            profileManager.CurrentPlayerProfile.FacebookId = facebookId;
            profileManager.CurrentPlayerProfile.Id = playerId;
            profileManager.SaveCurrentPlayerProfile();
        }

        if (NitroMapController.Instance != null)
        {
            NitroMapController.Instance.LoadMap();
        }

        SaveProgressToCloud(null);
    }

    #endregion

    private void Awake()
    {
        instance = this;
        Quavarel.RegisterSingleton<SyncProfileIntegration>(this);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            Quavarel.UnregisterSingleton<SyncProfileIntegration>();
        }
    }

    private static void ShowSyncing(bool syncing)
    {
        if (instance != null && instance.syncFSM != null)
        {
            instance.syncFSM.SendEvent(syncing ? "StartSync" : "EndSync");
        }
    }

    /// <summary>
    /// The map's progress: the open map's, else the saved one.
    /// </summary>
    private static MapInfoList CurrentMapInfoList()
    {
        if (NitroMapController.Instance != null && NitroMapController.Instance.MapInfoList != null)
        {
            return NitroMapController.Instance.MapInfoList;
        }

        IRepositoryMapInfoList repository = Quavarel.CanResolve<IRepositoryMapInfoList>()
            ? Quavarel.Resolve<IRepositoryMapInfoList>()
            : new RepositoryMapInfoList();

        return repository.GetById(string.Empty) as MapInfoList;
    }
}
