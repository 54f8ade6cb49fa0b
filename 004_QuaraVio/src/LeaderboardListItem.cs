/*
 * Holds one leaderboard row's name, score and photo UI references for other code to fill in.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardListItem : MonoBehaviour
{
    public TextMeshProUGUI racerName;
    public TextMeshProUGUI racerScore;
    public RawImage racerPhoto;

}
