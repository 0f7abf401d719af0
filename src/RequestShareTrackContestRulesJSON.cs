/// <summary>
/// Reads the reply to accepting the contest rules (error and msgError only).
/// </summary>
public class RequestShareTrackContestRulesJSON : ParseJSON {
}
