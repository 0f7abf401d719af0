using UnityEngine;

// Autodestructs the gameObject when the gameObject has no more children
public class CFX_AutodestructWhenNoChildren : MonoBehaviour 
{
	void Update()
	{
		// Checked every frame, so an object that starts with no children goes on its first Update.
		if(transform.childCount == 0)
			GameObject.Destroy(gameObject);
	}
}
