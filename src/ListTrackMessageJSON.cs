using System.Collections;

/// <summary>
/// A reply that carries tracks: one page of listTracks (TrackInfo items) out of numPages pages
/// and totalTracks tracks.
/// </summary>
public class ListTrackMessageJSON : MessageJSON {
	public string numPages;
	public string totalTracks;
	public ArrayList listTracks = new ArrayList();
}
