/*
 * Spawns a wheel prefab as a child of this object. For the player's car, pneuR 0 to 4 picks roda1
 * to roda5; any other car, or none, gets roda1.
 */
using UnityEngine;

public class RodaChoose : MonoBehaviour {

	public acelera acelerae;
	
	void Start () {
		
		GameObject cacilds = null;
		
		if(acelerae && acelerae.player)
		{
			switch(acelerae.pneuR)
			{
			case 0:
				cacilds = (GameObject) Resources.Load("roda1");
				break;
			case 1:
				cacilds = (GameObject) Resources.Load("roda2");
				break;
			case 2:
				cacilds = (GameObject) Resources.Load("roda3");
				break;
			case 3:
				cacilds = (GameObject) Resources.Load("roda4");
				break;
			case 4:
				cacilds = (GameObject) Resources.Load("roda5");
				break;
			}
		}
		else
		{
			cacilds = (GameObject) Resources.Load("roda1");
		}

		GameObject Rodas = (GameObject) Instantiate(cacilds, transform.position, transform.rotation);
		// Parenting makes the wheels move with the car.
		Rodas.transform.parent = transform;
	}
}
