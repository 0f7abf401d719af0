/*
 * Rotates this object by velocidade Euler degrees every physics step.
 */
using UnityEngine;

public class Rotaciona : MonoBehaviour {
	
	public UnityEngine.Vector3 velocidade;
	
	void Start () {
		
	}
	
	void FixedUpdate () {
		transform.Rotate(velocidade);
	}
}
