using UnityEngine;

/// <summary>
/// Hover sprite swap for menu items. It skips the currently selected item, so whatever sprite that
/// item was last given stays in place.
/// </summary>
public class OverSimples : MonoBehaviour {
	
	public int idItem;
	public UIButton botao;
	public tk2dSlicedSprite slicedSpriteBotao;
	
	public string nomeBTnormal;	
	public string nomeBTover;
	
	
	void Update () {
	
		//Verifica em qual o estado do botao
		//Muda a imagem conforme o estado
		if(MenuInicial.idSelecao != idItem)
		{
			if(botao.controlState == UIButton.CONTROL_STATE.NORMAL)
			{	
				slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTnormal);
			}
			if(botao.controlState == UIButton.CONTROL_STATE.OVER)
			{
				slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTover);
			}
		}
	}
}
