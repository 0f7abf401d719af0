/// <summary>
/// Reads the reply to the special offers request (error and msgError only).
/// </summary>
public class RequestSpecialOfferParseJSON : ParseJSON {
}
