using UnityEngine;

/// <summary>
/// The main menu. painel: the panel to show (0 main, 1 championship, 2 profile, 3 options,
/// 4 how to play, 5 credits, 6 exit popup); idSelecao: the selected menu item; painelInicial: the
/// name of the panel to open when the menu comes back.
/// </summary>
public class MenuInicial : MonoBehaviour {

	public static int painel = 0;
	public static int idSelecao = 0;
	public static string painelInicial = null;
}
