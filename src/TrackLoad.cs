using UnityEngine;

/// <summary>
/// The track selection scene: numerodapista is the selected track.
/// </summary>
public class TrackLoad : MonoBehaviour {

	public static int numerodapista = 0;
}
