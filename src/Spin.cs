/*
 * Turns the object about the world Y axis from its starting heading to that heading plus angle.
 * The lerp factor grows by vel each second and returns to 0 once it passes temp. LerpAngle clamps
 * the factor at 1, so with temp 2 and vel 1 the object turns for 1 second, holds for 1 second,
 * then snaps back and turns again.
 */
using UnityEngine;

public class Spin : MonoBehaviour {
float ang;
float count;
float pastang;
public float vel;
public float angle = 180;
public float temp;
public GameObject singu;
	
	void Start () {
	
		pastang = transform.rotation.eulerAngles.y;				
	
	}
	
	// Update is called once per frame
	void Update () {
		count += Time.deltaTime*vel;
		
		if (count>temp) {count = 0;}
		
		ang = Mathf.LerpAngle(pastang,pastang + angle,count);
				
		transform.rotation = Quaternion.Euler(new Vector3(0,ang,0));
	}
}
