/// <summary>
/// A reply of the tracks server: error 0 is success, otherwise msgError tells why.
/// id and trackVersion are those of the track the request saved, updated, rated or downloaded.
/// </summary>
public class MessageJSON {
	public int error;
	public string msgError;
	public string id;
	public int trackVersion;
}
