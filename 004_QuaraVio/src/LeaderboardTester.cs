/*
 * Test hooks, called from UI, for achievements. One reports progress for achievementId using the
 * number typed into an InputField. The other opens the achievements view. LeaderboardsManager is
 * resolved lazily from C2gs.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.Core;
using QuaraVio.Core.SocialScoring;

public class LeaderboardTester : MonoBehaviour {

    #region Inspector Properties
    
    [SerializeField]
    private string achievementId;

    #endregion

    #region Private Members

    private LeaderboardsManager leaderboardsManager;

    #endregion

    #region Dependency properties
    public LeaderboardsManager LeaderboardsManager
    {
        get
        {
            // Resolution is retried on each read while no manager is registered.
            if (leaderboardsManager == null && C2gs.CanResolve<LeaderboardsManager>())
            {
                leaderboardsManager = C2gs.Resolve<LeaderboardsManager>();
            }
            return leaderboardsManager;
        }
    }

    #endregion

    public void ReportAchievement()
    {
        if (LeaderboardsManager != null)
        {
            // float.Parse uses the current culture and throws FormatException for text that is not
            // a number, such as an empty field.
            LeaderboardsManager.ReportAcheivementProgress(achievementId, float.Parse(field.text));
        }
        else
        {
            C2gs.LogError("Can't report achievement");
        }
    }

    public void ShowAchievements()
    {
        // The view opens only when a manager exists and reports an authenticated player.
        if(LeaderboardsManager != null && LeaderboardsManager.IsPlayerAuthenticated)
        {
            leaderboardsManager.ShowAchievements();
        }
        else
        {
            C2gs.LogError("Can't show achievement");
        }

    }

    /// <summary>
    /// Must be assigned in the inspector; ReportAchievement reads its text.
    /// </summary>
    public InputField field;
}
