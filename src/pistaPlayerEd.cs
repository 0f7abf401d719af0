/*
 * Hands a statically stored track layout to a TrackEd on start and flags it to build; custom-track
 * ID and version go to NetworkRecords, or, without custom info, the send-records button is hidden.
 */
using UnityEngine;

public class PistaPlayerEd : MonoBehaviour {

	/// <summary>
	/// Static, so callers must set it before Start runs.
	/// </summary>
	public static int[] pistaPlayerVec;	
	public static CustomTrackInfo customTrackInfo;
	public TrackEd semente;
	public GameObject botaoSendRecords;
	public GameObject botaoViewRecords;
	// Use this for initialization
	void Start () {
		semente.pistavec = pistaPlayerVec;
		semente.GeraPista = true;
		if (customTrackInfo != null) {
			NetworkRecords.idCustomTrack = customTrackInfo.TrackID.ToString();
			NetworkRecords.versionCustomTrack = customTrackInfo.TrackVersion.ToString();
		} else {
			botaoSendRecords.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
