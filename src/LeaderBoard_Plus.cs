using UnityEngine;

/// <summary>
/// The leaderboard scene: numerodapista is the track shown, viewRecords whether it was opened from
/// the menu rather than after a race.
/// </summary>
public class LeaderBoard_Plus : MonoBehaviour {

	public static int numerodapista = 0;
	public static bool viewRecords = false;
}
