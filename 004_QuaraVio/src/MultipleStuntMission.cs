/*
 * A mission that completes only when the global count of every listed trick has reached its
 * required number, read from GlobalPlayerStats.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

/// <summary>
/// Serializable pair of a trick and the count it needs, edited in the inspector and read-only in
/// code.
/// </summary>
[System.Serializable]
public class StuntMissionDetail
{
    [SerializeField]
    private TrickType trick;
    [SerializeField]
    private int count;

    public TrickType Trick
    {
        get
        {
            return trick;
        }
    }

    public int Count
    {
        get
        {
            return count;
        }
    }
}

public class MultipleStuntMission : Mission
{
    [SerializeField]
    private StuntMissionDetail[] stuntsToAccount;
    private GlobalPlayerStats playerStats;

    protected GlobalPlayerStats PlayerStats
    {
        get
        {
            if (playerStats == null  && C2gs.CanResolve<GlobalPlayerStats> ())
            {
                playerStats = C2gs.Resolve<GlobalPlayerStats> ();
            }
            return playerStats;
        }
    }

    protected override bool Evaluate()
    {
        bool complete = false;

        // A null or empty list leaves complete false, so such a mission never completes.
        if (stuntsToAccount != null && stuntsToAccount.Length > 0)
        {
            for (int i = 0; i < stuntsToAccount.Length; ++i)
            {
                StuntMissionDetail stunt = stuntsToAccount[i];

                // Null entries are skipped, and complete reflects the last non-null entry checked.
                // The loop stops at the first trick below its count.
                if (stunt != null)
                {
                    complete = PlayerStats.GetGlobalTrickCount(stunt.Trick) >= stunt.Count;

                    if (!complete)
                    {
                        break;
                    }
                }
            }
        }

        return complete;
    }
}
