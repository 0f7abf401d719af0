using UnityEngine;

/// <summary>
/// Data of a track piece prefab. wayPoints [0-3] hold the first waypoint of each of the four lines
/// and [4-7] the last one; a line with a single waypoint leaves its first entry empty.
/// </summary>
public class TrackData : MonoBehaviour
{
	public GameObject[] wayPoints = new GameObject[8];
	public int DataIndex;
	public int pistaVecSelecionada;
}
