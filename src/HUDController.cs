using UnityEngine;

/// <summary>
/// Race HUD. Shows clickToContinue once the player's timer has finished.
/// </summary>
public class HUDController : MonoBehaviour {
	
	public GameObject clickToContinue;
	public acelera Playercar;
	public OficialTimer PlayerStatus;
	
	void Update () {
		
		if(PlayerStatus == null || clickToContinue == null)
			return;
		
		if(PlayerStatus.finish && !clickToContinue.active)
			clickToContinue.SetActiveRecursively(true);
	}
}
