using UnityEngine;

/// <summary>
/// Runs in the editor too. Ticking Executaae in the inspector acts as a one-shot button: on the
/// next Update it switches every loaded UIBtnChangePanel and UIButton to fire on PRESS.
/// </summary>
[ExecuteInEditMode] 
public class TRocaCoisadaEZgui : MonoBehaviour {
	public bool Executaae;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Executaae)
		{
			// The flag is cleared first, so the change is applied once per tick.
			Executaae = false;
		
			UIBtnChangePanel[] Botoesss;
    		Botoesss = FindObjectsOfType(typeof(UIBtnChangePanel)) as UIBtnChangePanel[];
			
			foreach(UIBtnChangePanel _UIBtn in Botoesss)
        	{ _UIBtn.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;}
			
			UIButton[] Botoesss1 = FindObjectsOfType(typeof(UIButton)) as UIButton[];
			
			foreach(UIButton _UIBtn in Botoesss1)
			{_UIBtn.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;}
		}
	
	}
}
