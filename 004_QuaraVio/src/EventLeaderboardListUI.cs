/*
 * Holds leaderboard rows in a serialized array, which Awake empties when clearOnAwake is set.
 * ScoreCount and the index getters read that array, returning an empty string or null for a null
 * row. SetItemFSM attaches a PlayMakerFSM to an existing row.
 */
using UnityEngine;

public class EventLeaderboardListUI : MonoBehaviour
{
    [System.Serializable]
    public class EventLeaderboardListItem
    {
        public string playerName;
        /// <summary>
        /// Kept as text; nothing here parses or orders it.
        /// </summary>
        public string score;
        public Texture profilePicture;

        private PlayMakerFSM itemFSM = null;

        public PlayMakerFSM ItemFSM
        {
            get
            {
                return itemFSM;
            }
            set
            {
                itemFSM = value;
            }
        }

    }

    public EventLeaderboardListItem[] leaderboardList;

    public bool clearOnAwake = true;

    void Awake()
    {
        if (clearOnAwake)
            leaderboardList = new EventLeaderboardListItem[0];
    }

    public int ScoreCount
    {
        get { return leaderboardList.Length; }
    }

    /// <summary>
    /// The index must lie in 0..ScoreCount-1; otherwise the array access throws
    /// IndexOutOfRangeException before the null check runs.
    /// </summary>
    public string GetPlayerNameAt(int index)
    {
        if (leaderboardList[index] != null)
            return leaderboardList[index].playerName;
        return string.Empty;
    }
    public string GetPlayerScoreAt(int index)
    {
        if (leaderboardList[index] != null)
            return leaderboardList[index].score;
        return string.Empty;
    }
    public Texture GetPlayerPictureAt(int index)
    {
        if (leaderboardList[index] != null)
            return leaderboardList[index].profilePicture;
        return null;
    }

    public void SetItemFSM(int index, UnityEngine.Object fsm)
    {
        if (leaderboardList[index] != null)
        {
            // A null fsm is stored as null; a non-null object of another type makes the cast throw
            // InvalidCastException.
            leaderboardList[index].ItemFSM = (PlayMakerFSM)fsm;
        }
    }


}
