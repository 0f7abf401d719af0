using UnityEngine;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Reads the game's "LoadingJSON" text resource, an object of names to values, when asked to.
/// Without the resource it holds nothing.
/// </summary>
public class LoadingJSON {

	private static LoadingJSON _instance;
	private Dictionary<string, string> valores = new Dictionary<string, string>();

	private LoadingJSON() {
	}

	public static LoadingJSON GetInstance() {
		if (_instance == null) {
			_instance = new LoadingJSON();
		}
		return _instance;
	}

	public void Parse() {
		valores.Clear();
		TextAsset texto = Resources.Load("LoadingJSON") as TextAsset;
		if (texto == null)
			return;
		try {
			using (JsonDocument doc = JsonDocument.Parse(texto.text)) {
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					return;
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					valores[p.Name] = p.Value.ToString();
			}
		} catch (JsonException e) {
			Debug.Log("LoadingJSON: " + e.Message);
		}
	}
}
