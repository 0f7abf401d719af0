using UnityEngine;

/// <summary>
/// Records which menu button is being pressed as the current selection.
/// </summary>
public class MudaEstados : MonoBehaviour {

	public UIButton botao;
	
	public int idBotao;
	
	void Update () {
		
		//Verifica se o botão foi pressionado
		
		if(botao.controlState == UIButton.CONTROL_STATE.ACTIVE)
		{
			// Written every frame while the button is pressed, so the last pressed button wins.
			MenuInicial.idSelecao = idBotao;
		}
	}
}
