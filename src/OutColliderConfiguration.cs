using UnityEngine;


public class OutColliderConfiguration : MonoBehaviour {	

	public GameObject whatToHide;
	// Use this for initialization
	void  Start (){
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	/// <summary>
	/// Hides whatToHide and all its children on a click outside.
	/// </summary>
	public void outClick() {
		whatToHide.gameObject.SetActiveRecursively(false);
	}
}
