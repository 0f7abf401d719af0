/// <summary>
/// One shared track as the tracks server lists it. bestLap is in seconds.
/// </summary>
public class TrackInfo {
	public string name;
	public string createdBy;
	public string idUserTrack;
	public string downloaded;
	public string content;
	public string ratingAverage;
	public string trackVersion;
	public string country;
	public string trackWinner;
	public float bestLap;
}
