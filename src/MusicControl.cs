using UnityEngine;

/// <summary>
/// The race music. It plays at the music volume from the moment inst starts the race.
/// </summary>
public class MusicControl : MonoBehaviour {
	
	public Instanciador inst;
	
	void Update () {
		
		if(audio == null || inst == null)
			return;
		
		if(inst.Started && !audio.isPlaying)
		{
			audio.volume = MainScript.volumemusic;
			audio.Play();
		}
	}
}
