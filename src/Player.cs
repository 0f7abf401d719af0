/// <summary>
/// Who holds a track's best lap, by name. NONE_SELECTED: nobody yet.
/// </summary>
public class Player {

	public static string NONE_SELECTED = string.Empty;
}
