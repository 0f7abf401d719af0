using UnityEngine;
using System.Collections;

// This script is used to automatically destroy a particle system after all its particles are dead.
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour 
{
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
		// Started again on each enable because deactivation stops coroutines, so a reused effect
		// is watched again.
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive () 
	{
		while(true) {
			// Polling twice a second, so removal lags the last particle by up to half a second.
			yield return new WaitForSeconds(0.5f);
			if(!GetComponent<ParticleSystem>().IsAlive(true))
			{
				if(OnlyDeactivate)
					gameObject.SetActiveRecursively(false);
				else
					GameObject.Destroy(gameObject);
				break;
			}
		}
	}
}
