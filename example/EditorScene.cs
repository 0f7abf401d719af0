// The host's part: the track editor's scene (TrackEditor, with OrbitCam, MudaCorSetasEditor and
// PosicionaTampaEditor) built from blank placeholder objects, and a player's button press.
using UnityEngine;

public static class EditorScene
{
	public static TrackEditor Build()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioSource>();
		cam.transform.position = new Vector3(0, 100, 0);
		cam.transform.rotation = Quaternion.Euler(90, 0, 0);

		TrackEditor editor = new GameObject("TrackEditor").AddComponent<TrackEditor>();
		editor.mainCam = cam.transform;
		editor.orbitCamScript = cam.AddComponent<OrbitCam>();
		editor.orbitCamScript.editor = editor;
		editor.pecas = Pieces.Make();
		// room for 40 pieces: pecascolocadas keeps one slot after the last piece empty, pistavec the
		// -1 that ends the design there
		editor.pistavec = new int[41];
		editor.pecascolocadas = new GameObject[41];
		editor.botoesPecasOver = new UIButton[20];
		for (int i = 0; i < editor.botoesPecasOver.Length; i++)
			editor.botoesPecasOver[i] = new GameObject("botaoPeca" + i).AddComponent<UIButton>();
		editor.locks = new GameObject[] { new GameObject("lock") };
		editor.chao = new GameObject("chao").transform;
		editor.chao.position = new Vector3(0, -1, 0);
		editor.largada = new GameObject("largada").transform;
		editor.largada.position = new Vector3(0, 0, -5);
		editor.pecasPanelManager = new GameObject("pecasPanelManager").AddComponent<UIPanelManager>();
		for (int i = 0; i < 3; i++)
		{
			GameObject panel = new GameObject("Panel" + i);
			panel.transform.parent = editor.pecasPanelManager.transform;
			panel.AddComponent<UIPanel>().index = i;
			if (i == 0) editor.pecasPanelManager.initialPanel = panel.GetComponent<UIPanel>();
		}
		EngineHost.FillPlaceholders(editor);
		editor.panelManagerPopUp.BringIn("EMPTY");

		MudaCorSetasEditor setas = editor.SetaDirectPista.AddComponent<MudaCorSetasEditor>();
		setas.botao = editor.botaoCloseTrack;
		setas.trackEditor = editor;
		editor.mainTampa.AddComponent<PosicionaTampaEditor>();
		return editor;
	}

	// a player's press on the button whose callback is that method; the frames after it run
	public static void Press(MonoBehaviour script, string callback)
	{
		UIButton button = new GameObject(callback).AddComponent<UIButton>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = callback;
		button.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		EngineHost.Frames(3);
		Object.Destroy(button.gameObject);
	}
}
