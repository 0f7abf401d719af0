using UnityEngine;

/// <summary>
/// Loading screen: sets tela2 visible, and once nextLevel is set, hides the banner, reports the
/// scene name and loads it.
/// </summary>
public class LoadingManager : MonoBehaviour
{
	public static string nextLevel = null;
	public static bool toShow = false;
	
	public GameObject tela1;
	public GameObject tela2;
	
	// Use this for initialization
	void Start ()
	{
		tela1.SetActiveRecursively(false);
		tela2.SetActiveRecursively(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// nextLevel is never cleared here, so every frame until the new scene replaces this one
		// repeats the three calls below.
		if(nextLevel != null)
		{
			TapjoyManager.GetInstance().HideBannerAd();
			SendStatistics.send(nextLevel);
			Application.LoadLevel(nextLevel);
		}
	}
}
