using UnityEngine;

/// <summary>
/// The detail view of one leaderboard record, beside NetworkRecordsView.
/// </summary>
public class RecordViewer : MonoBehaviour {

	public SpriteText nome;
	public SpriteText tempo;
	public SpriteText posicao;
	public SpriteText carro;
	public SpriteText chassi;
	public SpriteText motor;
	public SpriteText pneu;
	public SpriteText pais;
	private bool aberto = false;

	public void UpdateRecordInfo(Record record) {
		MostraTexto(nome, record.GetName());
		MostraTexto(tempo, record.GetScore());
		MostraTexto(posicao, record.GetPosition());
		MostraTexto(carro, record.GetCar());
		MostraTexto(chassi, record.GetChassi());
		MostraTexto(motor, record.GetMotor());
		MostraTexto(pneu, record.GetPneu());
		MostraTexto(pais, record.GetCountry());
		aberto = true;
	}

	/// <summary>
	/// Closes the detail view. False when none was open.
	/// </summary>
	public bool back() {
		if (!aberto)
			return false;
		aberto = false;
		return true;
	}

	private void MostraTexto(SpriteText campo, string texto) {
		if (campo != null)
			campo.Text = texto;
	}
}
