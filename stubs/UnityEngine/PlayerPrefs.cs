// Stand-in for the Unity 3.x engine: PlayerPrefs, kept in the file named by the setting GAME_PREFS
// (default prefs.txt in the working folder): read at first use, written by Save and at exit. A value
// read with another type than it was written with gives the default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;
		private static string file;

		static PlayerPrefs()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (values != null) Save(); };
		}

		// forgets what is in memory: the next use reads the file GAME_PREFS names then
		internal static void Reload() { values = null; }

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				file = Environment.GetEnvironmentVariable("GAME_PREFS");
				if (string.IsNullOrEmpty(file)) file = "prefs.txt";
				values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
					{
						string[] f = line.Split('\t');
						if (f.Length != 3) continue;
						string key = Unescape(f[1]), v = Unescape(f[2]);
						if (f[0] == "i") values[key] = int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
						else if (f[0] == "f") values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
						else values[key] = v;
					}
				}
				return values;
			}
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		private static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static void Save()
		{
			if (values == null) return;
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(file, b.ToString(), new UTF8Encoding(false));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
	}
}
