// Stand-in for the PlayerPrefsX community script (arrays kept in PlayerPrefs), the overloads the game
// calls. Each array is one string value under its own key: strings joined by a separator ('\n' unless
// one is given), numbers and bools joined by ','. A jagged int array keeps, under its key, the
// '\n'-joined names of the sub-keys that hold its rows ("<key>_0", "<key>_1", ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
	public static void SetStringArray(string key, string[] stringArray) { SetStringArray(key, '\n', stringArray); }
	public static void SetStringArray(string key, char separator, string[] stringArray)
	{
		PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
	}

	public static string[] GetStringArray(string key) { return GetStringArray(key, '\n', "", 0); }
	public static string[] GetStringArray(string key, string defaultValue, int defaultSize) { return GetStringArray(key, '\n', defaultValue, defaultSize); }
	public static string[] GetStringArray(string key, char separator, string defaultValue) { return GetStringArray(key, separator, defaultValue, 0); }
	public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string value = PlayerPrefs.GetString(key);
			return value.Length == 0 ? new string[0] : value.Split(separator);
		}
		string[] array = new string[defaultSize];
		for (int i = 0; i < defaultSize; i++) array[i] = defaultValue;
		return array;
	}

	public static void SetIntArray(string key, int[] intArray)
	{
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(intArray, i => i.ToString(CultureInfo.InvariantCulture))));
	}
	public static int[] GetIntArray(string key) { return ConvertStringtoIntArray(PlayerPrefs.GetString(key)); }

	public static void SetIntArray(string key, int[][] intArray)
	{
		string[] rows = new string[intArray.Length];
		for (int i = 0; i < intArray.Length; i++)
		{
			rows[i] = key + "_" + i;
			SetIntArray(rows[i], intArray[i]);
		}
		SetStringArray(key, rows);
	}
	public static int[][] GetIntArrayJagged(string key)
	{
		string[] rows = GetStringArray(key);
		int[][] array = new int[rows.Length][];
		for (int i = 0; i < rows.Length; i++) array[i] = GetIntArray(rows[i]);
		return array;
	}

	public static void SetFloatArray(string key, float[] floatArray)
	{
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(floatArray, f => f.ToString("R", CultureInfo.InvariantCulture))));
	}
	public static float[] GetFloatArray(string key)
	{
		List<float> list = new List<float>();
		foreach (string s in PlayerPrefs.GetString(key).Split(','))
			if (s.Length > 0) list.Add(float.Parse(s, CultureInfo.InvariantCulture));
		return list.ToArray();
	}

	public static void SetBoolArray(string key, bool[] boolArray)
	{
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(boolArray, b => b ? "1" : "0")));
	}
	public static bool[] GetBoolArray(string key)
	{
		return Array.ConvertAll(ConvertStringtoIntArray(PlayerPrefs.GetString(key)), i => i != 0);
	}

	// "3,0,12" -> {3, 0, 12}: the inverse of HTRUtils.IntArrayToString
	public static int[] ConvertStringtoIntArray(string value)
	{
		List<int> list = new List<int>();
		if (value != null)
			foreach (string s in value.Split(','))
				if (s.Trim().Length > 0) list.Add(int.Parse(s.Trim(), CultureInfo.InvariantCulture));
		return list.ToArray();
	}
}
