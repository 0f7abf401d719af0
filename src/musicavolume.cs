/*
 * Applies the saved music volume, if one exists, to the shared MainScript value and this object's
 * audio source. The audio component is enabled only after tempo seconds have passed.
 */
using UnityEngine;

public class musicavolume : MonoBehaviour {
float count;
public float tempo = 1;
void Start()
{

	if(PlayerPrefs.HasKey("volumemusic"))
			{
			MainScript.volumemusic = PlayerPrefs.GetFloat("volumemusic");
			}
			
			audio.volume = MainScript.volumemusic;

}
	
	// Update is called once per frame
	void Update () {
		if(count>tempo)
		{
		// After the delay the counter stops growing, so this runs every frame from then on.
		audio.enabled = true;
		}else count += Time.deltaTime;
	}
}
