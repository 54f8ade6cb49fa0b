using UnityEngine;

/// <summary>
/// Has no behaviour of its own; it serves only as a component on leaderboard rows.
/// </summary>
public class SpecialTournamentLeaderboardItem : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
