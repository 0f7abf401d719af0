using UnityEngine;
using System.Collections;

// Disables emission on all child particle systems when enabled,
// then enables it back and plays them one frame later.
public class CFX_ShurikenThreadFix : MonoBehaviour
{
	ParticleSystem[] systems;
	
	void OnEnable()
	{
		// Gathered on each enable, so children added since the last enable are included.
		systems = GetComponentsInChildren<ParticleSystem>();
		
		foreach(ParticleSystem ps in systems) {
			ps.enableEmission = false;
		}
		
		StartCoroutine("WaitFrame");
	}
	
	//Simply enable back emission on all particle systems
	IEnumerator WaitFrame()
	{
		// Emission stays off for exactly one frame before it is turned back on.
		yield return null;

		foreach (ParticleSystem ps in systems)
		{
			ps.enableEmission = true;
			// true also plays the system's own child systems.
			ps.Play(true);
		}
	}
}
