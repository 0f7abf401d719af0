using UnityEngine;

/// <summary>
/// The garage's item list: posicao is the scroll position, idItemEquipado the equipped item,
/// carroExtra which extra cars are equipped.
/// </summary>
public class GarageButton : MonoBehaviour {

	public static int posicao = 0;
	public static bool[] carroExtra = new bool[MainScript.Carenagem.Length];
	public static int idItemEquipado = 0;
}
