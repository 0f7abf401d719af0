using UnityEngine;

/// <summary>
/// A waypoint of one of the four lines; Proximo is the next waypoint of the same line.
/// </summary>
public class nextWay : MonoBehaviour
{
	public GameObject Proximo;
}
