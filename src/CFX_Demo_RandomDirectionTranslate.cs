/*
 * Moves the object each frame along a direction fixed at start: a random normalized vector, scaled
 * per component by axis, then offset by baseDir, plus Physics.gravity drift when gravity is set.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour {

	public float speed = 30;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;
	public bool gravity = false;
	private Vector3 dir;

	// Use this for initialization
	void Start () {
		dir=new Vector3(	Random.Range(0f,360f),Random.Range(0f,360f),Random.Range(0f,360f)	).normalized;
		
		dir.Scale(axis);
		dir+=baseDir;
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(dir*speed*Time.deltaTime);
		if(gravity){
			transform.Translate(Physics.gravity*Time.deltaTime);			
		}		
	}
}
