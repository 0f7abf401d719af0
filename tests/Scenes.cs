using UnityEngine;

// Scenes the tests build from blank placeholder objects, as the game's scenes join the scripts.
public static class Scenes
{
	// the race scene's track builder ("semente"): the editor's pieces, the start line and the first
	// waypoint of each of the four lines
	public static TrackEd Semente()
	{
		TrackEd semente = new GameObject("semente").AddComponent<TrackEd>();
		semente.pecas = Pieces.Make();
		semente.largada = new GameObject("largada").transform;
		for (int k = 0; k < 4; k++)
			semente.wayprimeiro[k] = new GameObject("wayprimeiro" + k, typeof(nextWay));
		return semente;
	}

	// the placed pieces under the builder's Paidetodos, in track order
	public static Transform[] Placed(GameObject paidetodos, int count)
	{
		Transform[] placed = new Transform[count];
		foreach (Transform t in paidetodos.transform)
		{
			TrackData data = t.GetComponent<TrackData>();
			int at;
			if (data != null && int.TryParse(t.name.Substring(t.name.LastIndexOf(')') + 1), out at)) placed[at] = t;
		}
		return placed;
	}

	// the waypoints met from start along nextWay.Proximo until it comes back (or runs out)
	public static int Ring(GameObject start, int limit)
	{
		GameObject at = start;
		for (int n = 1; n <= limit; n++)
		{
			at = ((nextWay)at.GetComponent("nextWay")).Proximo;
			if (at == null) return -1;
			if (at == start) return n;
		}
		return -1;
	}
}
