using UnityEngine;

/// <summary>
/// The race track of the multiplayer lobby: loads a design (a built-in one, a saved player track
/// or the one the host sends) into pistavec before GeraPista builds it.
/// </summary>
public class TrackEdNetwork : TrackEd
{
	/// <summary>
	/// Takes a design such as "0,1,2,10". It is refused, keeping the current pistavec, when it is
	/// empty or names a piece that pecas lacks.
	/// </summary>
	public bool CarregaPistaStringArray(string design)
	{
		if(string.IsNullOrEmpty(design))
			return false;
		int[] pista = PlayerPrefsX.ConvertStringtoIntArray(design);
		if(pista.Length == 0)
			return false;
		for(int i = 0; i < pista.Length; i++)
		{
			if(pista[i] < 0 || pista[i] >= pecas.Length || !pecas[pista[i]])
				return false;
		}
		pistavec = pista;
		return true;
	}

	public bool CarregaPistaString(string savedName)
	{
		return CarregaPistaStringArray(GetPistaString(savedName));
	}

	/// <summary>
	/// The design of the player's track saved under that name, or null when there is none.
	/// </summary>
	public string GetPistaString(string savedName)
	{
		if(!PlayerPrefs.HasKey(savedName + "_trackInfo"))
			return null;
		return new CustomTrackInfo(PlayerPrefsX.GetStringArray(savedName + "_trackInfo")).TrackDesign;
	}
}
