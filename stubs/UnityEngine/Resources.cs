// Stand-in for the Unity 3.x engine: Resources.Load. A text file src/Resources/<path>.txt (copied to
// the output) loads as a TextAsset, and a missing file of such a folder gives null; else the prefab
// the host registered under that path; else a blank placeholder prefab named after the path.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			// a folder of text data without that file: the asset is missing, as Unity answers
			if (Path.GetDirectoryName(path).Length > 0 && Directory.Exists(Path.GetDirectoryName(file))) return null;
			Object prefab = EngineHost.Prefab(path);
			if (prefab != null) return prefab;
			GameObject placeholder = EngineHost.NewPrefab(path);
			EngineHost.RegisterPrefab(path, placeholder);
			return placeholder;
		}
	}
}
