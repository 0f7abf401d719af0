/// <summary>
/// Reads the reply to sharing, rating or downloading a track: the track's id and trackVersion.
/// </summary>
public class RequestShareTrackParseJSON : ParseJSON {
}
