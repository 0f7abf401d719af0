// The host's part: the track pieces as blank placeholder prefabs. Piece id n is pecas[n]: a
// TrackData, a collider child at its middle, the four waypoint lines (first and last waypoint), a
// "locator1" child where the next piece starts and, on the closing piece 10, a "joint2".
using UnityEngine;

public static class Pieces
{
	public const float Length = 10f;

	// the turn (degrees) and the climb of each piece id: 45 degree curves right and left, ramps
	static float Turn(int id) { return id == 1 || id == 2 || id == 12 || id == 21 ? 45f : id == 3 || id == 4 || id == 13 || id == 20 ? -45f : 0f; }
	static float Climb(int id) { return id == 5 || id == 9 || id == 16 ? 2f : id == 11 || id == 17 ? -2f : 0f; }

	public static GameObject[] Make()
	{
		GameObject[] pecas = new GameObject[26];
		for (int id = 0; id < pecas.Length; id++) pecas[id] = Piece(id);
		return pecas;
	}

	static GameObject Child(GameObject parent, string name, Vector3 local)
	{
		GameObject c = new GameObject(name);
		c.transform.parent = parent.transform;
		c.transform.localPosition = local;
		return c;
	}

	static GameObject Piece(int id)
	{
		GameObject piece = EngineHost.NewPrefab("peca" + id);
		float turn = Turn(id) * Mathf.Deg2Rad;
		Vector3 end = turn == 0 ? new Vector3(0, Climb(id), Length)
			: new Vector3(Length * (1 - Mathf.Cos(turn)) * Mathf.Sign(turn), Climb(id), Length * Mathf.Sin(Mathf.Abs(turn)));
		Child(piece, "locator1", end).transform.localRotation = Quaternion.Euler(0, Turn(id), 0);
		Child(piece, "collider", end * 0.5f).AddComponent<Collider>().radius = Length * 0.5f;
		if (id == 10) Child(piece, "joint2", end);
		TrackData data = piece.AddComponent<TrackData>();
		data.pistaVecSelecionada = id;
		for (int k = 0; k < 4; k++)
		{
			Vector3 side = new Vector3(k * 2 - 3, 0, 0);
			GameObject first = Child(piece, "way" + k, side + Vector3.forward);
			GameObject last = Child(piece, "way" + (k + 4), end * 0.9f + side);
			first.AddComponent<nextWay>().Proximo = last;
			last.AddComponent<nextWay>();
			data.wayPoints[k] = first;
			data.wayPoints[k + 4] = last;
		}
		return piece;
	}
}
