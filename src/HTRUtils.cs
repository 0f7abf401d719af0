using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Small helpers shared by the game: value obfuscation, hashes, the leaderboard field encoding,
/// lap time text and the leaderboard key of a level.
/// </summary>
public static class HTRUtils {

	// The leaderboard server decodes the fields with the same key.
	private static string CHAVE_ENCRYPT = "ChaveDoPlacar";
	private static Random random = new Random();
	private static Regex emailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

	public static uint BitRotateRight(uint valor, int bits) {
		bits &= 31;
		return (valor >> bits) | (valor << (32 - bits));
	}

	public static uint BitRotateLeft(uint valor, int bits) {
		bits &= 31;
		return (valor << bits) | (valor >> (32 - bits));
	}

	public static string Md5Sum(string texto) {
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(texto ?? string.Empty));
		StringBuilder ret = new StringBuilder();
		for (int i = 0; i < hash.Length; i++) {
			ret.Append(hash[i].ToString("x2"));
		}
		return ret.ToString();
	}

	public static string GetRandomCoseno() {
		double angulo;
		lock (random) {
			angulo = random.NextDouble() * Math.PI * 2;
		}
		return Math.Cos(angulo).ToString("R", CultureInfo.InvariantCulture) + DateTime.UtcNow.Ticks;
	}

	/// <summary>
	/// UTF-8 bytes XOR the key, then Base64.
	/// </summary>
	public static string Encrypt(string texto) {
		byte[] dados = Encoding.UTF8.GetBytes(texto ?? string.Empty);
		byte[] chave = Encoding.UTF8.GetBytes(CHAVE_ENCRYPT);
		for (int i = 0; i < dados.Length; i++) {
			dados[i] = (byte)(dados[i] ^ chave[i % chave.Length]);
		}
		return Convert.ToBase64String(dados);
	}

	/// <summary>
	/// Seconds as "m:ss.cc", rounded to the hundredth.
	/// </summary>
	public static string FmtTime(float tempo) {
		int centesimos = (int)Math.Round((double)tempo * 100);
		if (centesimos < 0) {
			centesimos = 0;
		}
		int minutos = centesimos / 6000;
		int segundos = (centesimos / 100) % 60;
		return minutos + ":" + segundos.ToString("00") + "." + (centesimos % 100).ToString("00");
	}

	/// <summary>
	/// Reads "m:ss.cc" (or plain seconds) back; 0 when the text is not a time.
	/// </summary>
	public static float GetFromFmtTime(string tempo) {
		if (string.IsNullOrEmpty(tempo)) {
			return 0;
		}
		int minutos = 0;
		string segundosTexto = tempo.Trim();
		int pos = segundosTexto.IndexOf(':');
		if (pos >= 0) {
			if (!int.TryParse(segundosTexto.Substring(0, pos), NumberStyles.Integer, CultureInfo.InvariantCulture, out minutos)) {
				return 0;
			}
			segundosTexto = segundosTexto.Substring(pos + 1);
		}
		double segundos;
		if (!double.TryParse(segundosTexto, NumberStyles.Float, CultureInfo.InvariantCulture, out segundos)) {
			return 0;
		}
		long centesimos = (long)minutos * 6000 + (long)Math.Round(segundos * 100);
		return centesimos / 100f;
	}

	/// <summary>
	/// Leaderboard key of a level: "TR" + category + "_" + level. The category (index 2) is
	/// '1' novice (Pista00-05), '2' advanced (Pista06-10), '3' pro (Pista11-13), '0' any other.
	/// </summary>
	public static string GetTrackName(string level) {
		if (level == null) {
			level = string.Empty;
		}
		int categoria = 0;
		if (level.StartsWith("Pista")) {
			int index = MainScript.getIndex(level);
			if (index >= 0 && index <= 5) {
				categoria = 1;
			} else if (index >= 6 && index <= 10) {
				categoria = 2;
			} else if (index >= 11 && index <= 13) {
				categoria = 3;
			}
		}
		return "TR" + categoria + "_" + level;
	}

	public static bool IsValidEmail(string email) {
		return email != null && emailRegex.IsMatch(email.Trim());
	}

	/// <summary>
	/// Joins with ',': the text PlayerPrefsX.ConvertStringtoIntArray reads back.
	/// </summary>
	public static string IntArrayToString(int[] valores) {
		if (valores == null) {
			return string.Empty;
		}
		StringBuilder ret = new StringBuilder();
		for (int i = 0; i < valores.Length; i++) {
			if (i > 0) {
				ret.Append(',');
			}
			ret.Append(valores[i].ToString(CultureInfo.InvariantCulture));
		}
		return ret.ToString();
	}
}
