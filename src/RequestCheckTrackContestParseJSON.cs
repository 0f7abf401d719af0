/// <summary>
/// Reads the reply to the contest track check: id is the player's track in the contest, "0" when none.
/// </summary>
public class RequestCheckTrackContestParseJSON : ParseJSON {
}
