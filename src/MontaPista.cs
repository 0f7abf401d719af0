using UnityEngine;

/// <summary>
/// A track preview of the community, contest and player tracks screens. Setting geraPista builds
/// pistaTracado in place of the previous preview, centred on this transform and on this object's
/// layer; cameraPista, when set, is sized to the track.
/// </summary>
public class MontaPista : MonoBehaviour
{
	public string pistaTracado;
	public bool geraPista;
	public GameObject[] pecas;
	public Camera cameraPista;
	GameObject Paidetodos;

	void Update()
	{
		if(geraPista)
		{
			geraPista = false;
			if(Paidetodos)
				DestroyImmediate(Paidetodos);
			if(!string.IsNullOrEmpty(pistaTracado))
				GeraPistaM(PlayerPrefsX.ConvertStringtoIntArray(pistaTracado));
		}
	}

	/// <summary>
	/// Chains the pieces as the race track builder does, then moves the whole preview so the
	/// middle of the pieces' x/z box lies on this transform. Example: pieces from x 0 to 40 move
	/// back by 20.
	/// </summary>
	void GeraPistaM(int[] pistavec)
	{
		Paidetodos = new GameObject("Paidetodos");
		Paidetodos.transform.position = transform.position;
		Paidetodos.transform.rotation = transform.rotation;
		Paidetodos.transform.parent = transform;
		Vector3 min = transform.position;
		Vector3 max = transform.position;
		foreach (GameObject peca in TrackEd.GeraPistaM(pistavec, pecas, Paidetodos, transform))
		{
			if(!peca)
				continue;
			min = Vector3.Min(min, peca.transform.position);
			max = Vector3.Max(max, peca.transform.position);
		}
		foreach (Transform t in Paidetodos.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = gameObject.layer;
		}
		Vector3 centro = (min + max) / 2;
		Paidetodos.transform.position += new Vector3(transform.position.x - centro.x, 0, transform.position.z - centro.z);
		if(cameraPista)
			cameraPista.orthographicSize = (max.x - min.x + max.z - min.z) / 2;
	}
}
