// The start: Unity is the host that loads these scripts, so this program does the host's part. It
// builds the track editor's scene, runs frames, presses the editor's buttons as a player would (a
// few pieces, SaveDialog, a name, SaveConfirm, and OverwriteConfirm when a run before saved that
// name) and prints what the editor saved in PlayerPrefs.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		EngineHost.Reset();
		TrackEditor editor = EditorScene.Build();
		EngineHost.Frames(3);

		foreach (string callback in new[] { "Avancar", "SelecionaPeca_45R1_dir", "Avancar", "SelecionaPeca_45R1_esq", "Avancar", "SelecionaPeca_rampa" })
			EditorScene.Press(editor, callback);

		EditorScene.Press(editor, "SaveDialog");
		editor.pistalabel.Text = "MyTrack";
		EditorScene.Press(editor, "SaveConfirm");
		if (editor.panelManagerPopUp.CurrentPanel.name == "SAVE OVERWRITE")
			EditorScene.Press(editor, "OverwriteConfirm");

		Console.WriteLine("saved tracks: " + string.Join(", ", PlayerPrefsX.GetStringArray("pistaNomes")));
		CustomTrackInfo info = new CustomTrackInfo(PlayerPrefsX.GetStringArray("MyTrack_trackInfo"));
		Console.WriteLine("MyTrack design: " + info.TrackDesign + (info.IsClosed ? " (closed)" : " (open)"));
		EngineHost.Quit();
	}
}
