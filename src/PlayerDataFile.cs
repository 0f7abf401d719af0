/// <summary>
/// Scrambles the saved player data with a fixed key. DecryptData undoes EncryptData.
/// </summary>
public class PlayerDataFile {

	private static readonly byte[] chave = System.Text.Encoding.ASCII.GetBytes("DadosDoJogador");

	public byte[] EncryptData(byte[] data) {
		return Embaralha(data);
	}

	public byte[] DecryptData(byte[] data) {
		return Embaralha(data);
	}

	private byte[] Embaralha(byte[] data) {
		byte[] saida = new byte[data.Length];
		for (int i = 0; i < data.Length; i++)
			saida[i] = (byte)(data[i] ^ chave[i % chave.Length] ^ (i & 0xFF));
		return saida;
	}
}
