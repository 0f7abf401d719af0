/*
 * Fills a SpriteText on the same object with the string at referenceIndex from
 * MainScript.LocalizedString, once each time shouldRefresh is set, and scales the object per
 * language.
 */
using UnityEngine;

public class LocalizedText : MonoBehaviour {

	public string localizedText;
	public int referenceIndex = -1;
	public float[] scaleAdjust = new float[6] {1.0f,1.0f,1.0f,1.0f,1.0f,1.0f};
	
	public bool shouldRefresh = true;

	
	// Update is called once per frame
	void Update () {
		if(shouldRefresh){
			RefreshString();
			shouldRefresh = false;
		}
	}
		
	void RefreshString(){
		if(referenceIndex == -1){
			Debug.LogError(localizedText +" - Reference Index not set!\nPlease Assign a reference index.");	
			return;
		}
		localizedText = MainScript.LocalizedString[referenceIndex];
		SpriteText theString = GetComponent<SpriteText>();
		
		if(theString != null){
			// Uniform scale taken from scaleAdjust at the integer value of
			// MainScript.selectedLanguage; the array holds six factors, so a value above 5 throws.
			transform.localScale = new Vector3(scaleAdjust[(int)MainScript.selectedLanguage],scaleAdjust[(int)MainScript.selectedLanguage],scaleAdjust[(int)MainScript.selectedLanguage]);
			theString.Text = localizedText;
		}
	}
}
