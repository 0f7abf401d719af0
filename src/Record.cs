using UnityEngine;
using System;

/// <summary>
/// One row of a track's leaderboard, filled field by field from the server's entry
/// "name=..;score=..;position=..;car=..;chassi=..;motor=..;pneu=..;country=..;player=0|1".
/// car is the car's name in MainScript.nomesCarrosBD; player=1 marks this device's own record.
/// </summary>
public class Record {

	private string name = string.Empty;
	private string score = string.Empty;
	private string position = string.Empty;
	private string car = string.Empty;
	private string chassi = string.Empty;
	private string motor = string.Empty;
	private string pneu = string.Empty;
	private string country = string.Empty;
	private bool player = false;

	public void PopulateObject(string field, string value) {
		switch (field) {
			case "name": name = value; break;
			case "score": score = value; break;
			case "position": position = value; break;
			case "car": car = value; break;
			case "chassi": chassi = value; break;
			case "motor": motor = value; break;
			case "pneu": pneu = value; break;
			case "country": country = value; break;
			case "player": player = value == "1"; break;
		}
	}

	public string GetName() {
		return name;
	}

	public string GetScore() {
		return score;
	}

	public string GetPosition() {
		return position;
	}

	public string GetCar() {
		return car;
	}

	public string GetChassi() {
		return chassi;
	}

	public string GetMotor() {
		return motor;
	}

	public string GetPneu() {
		return pneu;
	}

	public string GetCountry() {
		return country;
	}

	public bool IsPlayer() {
		return player;
	}

	/// <summary>
	/// The icon prefab "Icones/&lt;car&gt;"; a car the game does not know shows the first car's icon.
	/// </summary>
	public GameObject GetCarIconeGameObject() {
		string carro = Array.IndexOf(MainScript.nomesCarrosBD, car) >= 0 ? car : MainScript.nomesCarrosBD[0];
		return (GameObject)Resources.Load("Icones/" + carro);
	}
}
