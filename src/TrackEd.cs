using UnityEngine;

/// <summary>
/// Builds the race track from pistavec when GeraPista is set. The first piece starts at this
/// transform and each next one at the "locator1" of the piece before it; the closing piece 10
/// pins its "joint2" on largada. The four waypoint lines start at wayprimeiro and run through
/// the pieces in order.
/// </summary>
public class TrackEd : MonoBehaviour
{
	public bool GeraPista;
	public int[] pistavec;
	public GameObject[] pecas;
	public GameObject Paidetodos;
	public Transform largada;
	public GameObject[] wayprimeiro = new GameObject[4];
	public GameObject[] wayultimo = new GameObject[4];
	GameObject[] pecascolocadas;

	void Update()
	{
		if(GeraPista)
		{
			GeraPista = false;
			if(pistavec == null)
				return;
			MataPistaF();
			pecascolocadas = GeraPistaM(pistavec, pecas, Paidetodos, largada);
			OrganizaWP();
		}
	}

	void MataPistaF()
	{
		if(Paidetodos)
			DestroyImmediate(Paidetodos);
		Paidetodos = new GameObject("Paidetodos");
		Paidetodos.transform.position = transform.position;
		Paidetodos.transform.rotation = transform.rotation;
	}

	/// <summary>
	/// Chains pecas[id] for each id of pistavec under paidetodos, the first at its position and
	/// rotation, each next one at the "locator1" of the piece before; the closing piece 10 pins its
	/// "joint2" on chegada. Ids that pecas lacks are skipped. The montage preview builds the same way.
	/// </summary>
	public static GameObject[] GeraPistaM(int[] pistavec, GameObject[] pecas, GameObject paidetodos, Transform chegada)
	{
		Vector3 positione = paidetodos.transform.position;
		Quaternion rotatione = paidetodos.transform.rotation;
		GameObject[] pecascolocadas = new GameObject[pistavec.Length];
		for(int i = 0; i < pistavec.Length; i++)
		{
			if(pistavec[i] < 0 || pistavec[i] >= pecas.Length || !pecas[pistavec[i]])
				continue;
			pecascolocadas[i] = (GameObject) Instantiate(pecas[pistavec[i]], positione, rotatione);
			pecascolocadas[i].name = pecascolocadas[i].name + i;
			pecascolocadas[i].transform.parent = paidetodos.transform;
			if(pistavec[i] == 10)
			{
				Transform child = pecascolocadas[i].transform.FindChild("joint2");
				child.parent = paidetodos.transform;
				child.position = chegada.position;
				child.rotation = chegada.rotation;
			}
			Transform locator = pecascolocadas[i].transform.Find("locator1");
			if(locator)
			{
				positione = locator.position;
				rotatione = locator.rotation;
			}
		}
		return pecascolocadas;
	}

	/// <summary>
	/// Each line goes into a piece at its first waypoint, or at its last when it has no first, and
	/// leaves it from its last. A closing piece without a first waypoint sends the line back to
	/// wayprimeiro; the last piece's last waypoint leads to wayultimo, or to wayprimeiro when
	/// wayultimo is not set.
	/// </summary>
	void OrganizaWP()
	{
		for(int k = 0; k < 4; k++)
		{
			GameObject wayatual = wayprimeiro[k];
			for(int i = 0; i < pecascolocadas.Length; i++)
			{
				if(!pecascolocadas[i])
					continue;
				TrackData dadosPeca = pecascolocadas[i].GetComponent<TrackData>();
				nextWay ligacao = (nextWay)wayatual.GetComponent("nextWay");
				if(dadosPeca.wayPoints[k])
					ligacao.Proximo = dadosPeca.wayPoints[k];
				else if(pistavec[i] == 10)
					ligacao.Proximo = wayprimeiro[k];
				else
					ligacao.Proximo = dadosPeca.wayPoints[k + 4];
				wayatual = dadosPeca.wayPoints[k + 4];
			}
			((nextWay)wayatual.GetComponent("nextWay")).Proximo = wayultimo[k] ? wayultimo[k] : wayprimeiro[k];
		}
	}
}
