using UnityEngine;

/// <summary>
/// Track editor menu; both callbacks are empty, so the component has no behaviour.
/// </summary>
public class MenuEditor : MonoBehaviour
{
	// Script de comportamento do menu do EDITOR DE PISTAS!

	void Start ()
	{
	}
	
	void Update()
	{
	}
}
