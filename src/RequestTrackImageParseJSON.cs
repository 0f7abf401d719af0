/// <summary>
/// Reads the reply to a track image request: the PNG itself is a success (error 0); a JSON
/// reply is read as usual; anything else gives null.
/// </summary>
public class RequestTrackImageParseJSON : ParseJSON {

	private static byte[] PNG_SIGNATURE = { 137, 80, 78, 71, 13, 10, 26, 10 };

	public override MessageJSON Parse(byte[] data) {
		if (data != null && data.Length >= PNG_SIGNATURE.Length) {
			bool png = true;
			for (int i = 0; i < PNG_SIGNATURE.Length; i++) {
				if (data[i] != PNG_SIGNATURE[i]) {
					png = false;
					break;
				}
			}
			if (png) {
				MessageJSON message = new MessageJSON();
				message.error = 0;
				return message;
			}
		}
		return base.Parse(data);
	}
}
