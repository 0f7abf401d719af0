using System.Globalization;
using System.Text.Json;

/// <summary>
/// Reads a reply of the tracks server: a JSON object with error, msgError, id and trackVersion.
/// Parse gives null when the bytes are not such an object. Numbers and strings are read alike.
/// </summary>
public class ParseJSON {

	// Fields sent with every request
	public static string FIELD_HASH = "hash";
	public static string FIELD_IDENTIFIER = "identifier";
	public static string FIELD_ID = "id";

	public virtual MessageJSON Parse(byte[] data) {
		JsonElement root;
		if (!ReadObject(data, out root)) {
			return null;
		}
		MessageJSON message = new MessageJSON();
		ReadMessage(root, message);
		return message;
	}

	protected static bool ReadObject(byte[] data, out JsonElement root) {
		root = default(JsonElement);
		if (data == null || data.Length == 0) {
			return false;
		}
		try {
			using (JsonDocument doc = JsonDocument.Parse(data)) {
				if (doc.RootElement.ValueKind != JsonValueKind.Object) {
					return false;
				}
				root = doc.RootElement.Clone();
				return true;
			}
		} catch (JsonException) {
			return false;
		}
	}

	protected static void ReadMessage(JsonElement root, MessageJSON message) {
		message.error = GetInt(root, "error");
		message.msgError = GetString(root, "msgError");
		message.id = GetString(root, FIELD_ID);
		message.trackVersion = GetInt(root, "trackVersion");
	}

	protected static string GetString(JsonElement obj, string field) {
		JsonElement value;
		if (!obj.TryGetProperty(field, out value)) {
			return null;
		}
		switch (value.ValueKind) {
			case JsonValueKind.String:
				return value.GetString();
			case JsonValueKind.Number:
			case JsonValueKind.True:
			case JsonValueKind.False:
				return value.GetRawText();
			default:
				return null;
		}
	}

	protected static int GetInt(JsonElement obj, string field) {
		int ret;
		int.TryParse(GetString(obj, field), NumberStyles.Integer, CultureInfo.InvariantCulture, out ret);
		return ret;
	}

	protected static float GetFloat(JsonElement obj, string field) {
		float ret;
		float.TryParse(GetString(obj, field), NumberStyles.Float, CultureInfo.InvariantCulture, out ret);
		return ret;
	}
}
