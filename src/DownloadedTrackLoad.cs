using UnityEngine;

/// <summary>
/// The downloaded tracks scene: PistaAtualID is the TrackID of the selected track.
/// </summary>
public class DownloadedTrackLoad : MonoBehaviour {

	public static int PistaAtualID = 0;
}
