/*
 * Picks the sprite of a garage list button every frame. The item it shows is GarageButton.posicao
 * - 2 + botaoID. Items above 15 show the equipped sprite when GarageButton.carroExtra[botaoID - 1]
 * is set; other items show it when they equal GarageButton.idItemEquipado. In all other cases the
 * sprite follows the button's control state, and a state other than NORMAL, OVER or ACTIVE leaves
 * it unchanged.
 */
using UnityEngine;

public class OverOutroBotao : MonoBehaviour {
	
	public UIButton botao;
	public tk2dSlicedSprite slicedSpriteBotao;

	public string nomeBTnormal;	
	public string nomeBTover;
	public string nomeBTactive;
	public string nomeBTdesabilitado;
	public string estadoEquipado;
	
	public int botaoID;
	
	void Update () {
		
		if((GarageButton.posicao - 2 + botaoID) > 15)
		{
			// Indexed by botaoID - 1, not by the item number, so botaoID must be at least 1.
			if(GarageButton.carroExtra[botaoID - 1])
			{
				slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(estadoEquipado);
			}
			else
			{
			
				// The state is matched by its enum name as a string.
				if(botao.controlState.ToString() == "NORMAL")
				{	
					slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTnormal);
				}
				if(botao.controlState.ToString() == "OVER")
				{
					slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTover);
				}
				if(botao.controlState.ToString() == "ACTIVE")
				{
					slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTactive);
				}
			}	
		}
		
		else
		{		
		//Verifica em qual o estado do botao
		//Muda a imagem conforme o estado
			
			if((GarageButton.posicao - 2 + botaoID) == GarageButton.idItemEquipado)
			{
				slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(estadoEquipado);
			}
			else
			{
		
				if(botao.controlState.ToString() == "NORMAL")
				{	
					slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTnormal);
				}
				if(botao.controlState.ToString() == "OVER")
				{
					slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTover);
				}
				if(botao.controlState.ToString() == "ACTIVE")
				{
					slicedSpriteBotao.spriteId = slicedSpriteBotao.GetSpriteIdByName(nomeBTactive);
				}
			}
		}
	}
}
