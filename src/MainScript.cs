/*
 * Holds the game's global state as static fields shared across scenes: settings, per-difficulty
 * track results, car part flags, money and player identity. LoadAllPlayerPrefsVariables fills this
 * state from PlayerPrefs, writing defaults back for several missing keys, and only at its end
 * raises the flag that IsPlayerPrefsLoaded reports. Money is kept bit-rotated in a private field,
 * so it must be read and written through setGrana and getGrana. The results grid Colocacoes drives
 * the unlock checks, the opponent acceleration from CalculaAceleracaoIA and the completion tests,
 * while getIndex and getNext map track scene names to positions in cenasGameplay.
 */
using UnityEngine;
using System;

public class MainScript : MonoBehaviour
{
	public enum CameraMode
	{
		TOP,
		RACER,
		PERSPEC
	}
	public enum Partes { Carenagem = 0, Chassi = 1, Roda = 4, Motor = 8 }
	
	//===[Constantes]===
	public const string DOMAIN_SERVER = "http://www.qubyteinteractive.example";
	public const string CONTEST_YES = "1";
	public const string CONTEST_NO = "0";
	
	//===[Variáveis]===
	public static int cameraSec = 0;	//controla a visão da câmera
	public static bool controle = false;
	public static float volumemusic = 1.0f;
	public static float volumefx = 1.0f;
	/*
	 dificuldade do campeonato:
	 	0 = novice;
	 	1 = advenced;
	 	2 = pro;
	 */
	public static int oponentes = 3;
	/// <summary>
	/// Selects the Colocacoes row read by the unlock checks, CalculaAceleracaoIA and
	/// CheckExtraTracksFinished, so changing it changes all of their answers.
	/// </summary>
	public static int dificuldade = 1;
	public static string[] pista;
	public static int cheat = 0;
	/// <summary>
	/// Never holds the plain amount: it stores the value rotated right by camuflagemGrana, so
	/// reading it directly gives a meaningless number.
	/// </summary>
	private static uint grana = 0;
	public static int categoriaAjuste = 0; //guarda a categoria do componente que está sendo trocado no momento
	//===[Colocações]===
	//Dimensões do Colocações:
	//Dimensão 0 : Dificuldades [0 - 2]
	//Nível 0: Novice, Nível 1: Advanced, Nível 2: Pro
	//Dimensão 1 : Colocações [0 - 19]
	public static int[][] Colocacoes = new int[3][]; 
	/// <summary>
	/// Replaced wholesale by LoadAllPlayerPrefsVariables when a saved array exists, so its length
	/// then follows the save rather than this size.
	/// </summary>
	public static float[] MelhoresTempos = new float[30]; //guarda o tempo da última volta das pistas
	public static float handcap = 6;
	//===[Componentes]===
	public static bool[] Carenagem = new bool[20];
	/// <summary>
	/// These part arrays and Equipamentos can be swapped for saved arrays at load when the save is
	/// at least as long, so code should read Length rather than assume the sizes given here.
	/// </summary>
	public static bool[] Chassi = new bool[6];
	public static bool[] Roda = new bool[6];
	public static bool[] Motor = new bool[6];
	public static int[] Equipamentos = new int[50];
	//===[Strings]===
	public static string[] cenasGameplay = { "Pista00", "Pista01", "Pista02", "Pista03", "Pista04", "Pista05", "Pista06", "Pista07", "Pista08", "Pista09", "Pista10", "Pista11", "Pista12", "Pista13", "Pista14", "Pista15", "Pista16", "Pista17", "Pista18", "Pista19", "FinalDeJogo"};
	public static string PlayerName = String.Empty;
	public static string PlayerEmail = String.Empty;
	public static string loading = "Loading _plus";
	
	public static bool isQuickPlay = false;	// Determina se o player decidiu por quick play>>> vai ser necessario no outro level.
	public static bool isCustomTrack = false; //A pista é padrão ou customizada?
	public static bool ClickRestart = false;
	public static string PlayerCountryCode = null;
	public static string PlayerUserName = null;
	public static int UnlockedAdvancedLevel = 0;
	public static int UnlockedProLevel = 0;
	public static string TJC_COMPLETE_A_RACE_IN_HTR_HIGH_TECH_RACING	= "TAPJOY_ACTION_ID_PLACEHOLDER";
	public static float TIME_TO_SHOW_FEATURED_BANNER = 1200.0f;
	/// <summary>
	/// Starts equal to the interval, so CanShowFeaturedBanner first answers true only after 1200
	/// seconds of real time since startup.
	/// </summary>
	public static float nextTimeShowFeaturedBanner = TIME_TO_SHOW_FEATURED_BANNER;

	public static string PLATFORM = "PC/MAC";
	public static string VERSION = "206";
	public static string KEY_WARNING_MESSAGE_PROMOTION = "WarningMessagePromotion";
	public static string KEY_PLAYER_EMAIL = "PlayerEmail";
	
	/// <summary>
	/// Set only as the last step of LoadAllPlayerPrefsVariables, so it stays false if that method
	/// stops part way.
	/// </summary>
	private static bool PlayerPrefsLoaded = false;
	
	public static string APP_NAME = "HTR+ High Tech Racing";
	public static string DEFAULT_PLAYER_NAME = "PLAYER";
	
	public static string cenaRetornoPlayerTrack;
	
	//----------------------------------------
	//Ambiente de deploy
	public static string STORE = "SteamStore";
	
	#region Novos Parte><
	public static string[] nomesCarrosBD  = 
	{"ORIENTMODEL", "TROTTERMODEL", "LUXEMODEL", "SNAKEMODEL", "SPEEDXMODEL", "STEALTHMODEL", "DAYTONAMODEL", "CHAMPIONMODEL", "FORMULAMODEL", "CADILACMODEL", "FORDMODEL", "DODGEMODEL", "MARANELLOMODEL", "SPEEDSTEROMODEL", "BUGGERMODEL", "GREASEROMODEL", "CAPONEMODEL", "ELIOTMODEL", "INDIEMODEL", "WINGMODEL"};
	public static string[] nomesChassisBD = 	{"CHASSI01","CHASSI02","CHASSI03","CHASSI04","CHASSI05","CHASSI06"};
	public static string[] nomesMotoresBD = 	{"ENGINE01","ENGINE02","ENGINE03","ENGINE04","ENGINE05","ENGINE06"};
	public static string[] nomesRodasBD = 	{"TIRE01","TIRE02","TIRE03","TIRE04","TIRE05","TIRE06","TIRE07"};
	#endregion	
	
	public static int nivelNoviceCompletado = 0;
	public static int nivelAdvancedCompletado = 0;
	public static int nivelProCompletado = 0;
	public static int nivelExtraTracksCompletado = 0;
	//Resolução------------------------------------------------------------
	public static int currentResolutionWidth;
	public static int currentResolutionHeight;
	public static int currentQuality;
	//----------------------------------------------------------------------
	//-------------[Instâncias necessárias para a tela de resultados]-------
	public static OficialTimer[] ultimosresultados = new OficialTimer[4];
	public static int ultimoindexplayer = 0;
	public static int lasttrack = 0;
	//----------------------------------------------------------------------
	//--------------------[Controle de línguas]-----------------------------
	public static LocalizedStringsList.Lang selectedLanguage = LocalizedStringsList.Lang.English;
	/// <summary>
	/// Stays null until LoadAllPlayerPrefsVariables builds it for selectedLanguage; after that it
	/// is not rebuilt by later loads.
	/// </summary>
	public static LocalizedStringsList LocalizedString = null;
	//----------------------------------------------------------------------
	
	static MainScript()
	{
		// Gives each of the 3 difficulty rows 20 zeroed entries, so Colocacoes[d][i] is valid
		// before any load; loading may later replace the whole grid.
		for (int i = 0; i < Colocacoes.Length; i++)
			Colocacoes[i] = new int[20];
	}
	
	// Retorna os caracteres depois de uma letra
	public static int getIndex(string s)
	{
		int index;
		// Drops the first five characters, so for "Pista07" this returns 7; a null string or one
		// shorter than five characters answers -1, as a name without a track number does.
		if(s != null && s.Length >= 5 && int.TryParse(s.Remove(0, 5), out index))
			return index;
		return -1;
	}
	
	// Retorna o nome da próxima pista
	public static string getNext(string s)
	{
		int index;
		// Reads the number after the first five characters: "Pista05" gives 5 and so "Pista06",
		// while "Pista13" jumps to the last entry, "FinalDeJogo", passing over Pista14 to Pista19;
		// a name whose tail is not a number, such as "Intro_pc", returns "Menu".
		if(int.TryParse(s.Remove(0, 5), out index))
		{
			if(index==13)
				return cenasGameplay[cenasGameplay.Length-1];
			else
				return cenasGameplay[index+1];
		}
		else return "Menu";
	}

	// Use this for initialization
	void Start () {	
		
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	#region Manipulação da grana com ofuscação do valor
	public static void setGrana(uint valor)
	{
		// A shift of 0 means none has been chosen yet; one shift from 5 to 24 is drawn on first
		// use and then kept, because getGrana must rotate back by exactly the same amount.
		if(camuflagemGrana==0)
			camuflagemGrana = UnityEngine.Random.Range(5,25);
		// With a shift of 8, for example, the stored word is the value rotated right by 8 bits.
		grana = HTRUtils.BitRotateRight(valor,camuflagemGrana);
	}
	
	public static uint getGrana()
	{
		// Rotating left by the same shift restores the plain value; before any setGrana the shift
		// is still 0.
		return HTRUtils.BitRotateLeft(grana,camuflagemGrana);
	}
	
	public static void addToGrana(uint valor)
	{
		// Read, add and store again through setGrana, so the stored word is rotated afresh with
		// the same shift.
		setGrana(getGrana()+valor);
	}
	
	public static void subFromGrana(uint valor)
	{
		setGrana(getGrana()-valor);
	}
	
	/// <summary>
	/// Shared rotation amount for setGrana and getGrana; it is 0 until setGrana first runs.
	/// </summary>
	private static int camuflagemGrana = 0;
	#endregion
	
	/*Controle de grana ganha por posição e dificuldade*/
	public static int CoinsEarned (int position, int difficulty)
	{
		//Default = 4th
		int coins = 0;
		
		// Pays by finishing position within each difficulty; for example position 2 on advanced
		// gives 2000, and any position outside 1 to 3 or a difficulty outside 0 to 2 leaves the
		// result at 0.
		if(difficulty == 0)		//novice
		{
			switch(position)
			{
			case 1: 
				coins = 2500;
				break;
			case 2:
				coins = 1000;
				break;
			case 3:
				coins = 500;
				break;	
			case 4:
				coins = 0;
				break;	
			}
		}
		
		if(difficulty == 1)		//advanced
		{
			switch(position)
			{
			case 1: 
				coins = 5000;
				break;
			case 2:
				coins = 2000;
				break;
			case 3:
				coins = 1000;
				break;	
			case 4:
				coins = 0;
				break;	
			}
		}
		
		if(difficulty == 2)		//pro
		{
			switch(position)
			{
			case 1: 
				coins = 50000;
				break;
			case 2:
				coins = 10000;
				break;
			case 3:
				coins = 5000;
				break;	
			case 4:
				coins = 0;
				break;	
			}
		}
		
		return coins;
	}
	public static bool IsAdvancedLevelUnLocked()
	{
		// Uses the row of the current dificuldade, not the novice row: with dificuldade 2, entry
		// [2][5] equal to 1 is enough, as is the saved UnlockedAdvancedLevel flag equal to 1.
		return (UnlockedAdvancedLevel == 1) || (Colocacoes[dificuldade][5] == 1);
	}
	public static bool IsProLevelUnLocked()
	{
		// Same rule as the advanced check, but with entry 10 of the current row and the
		// UnlockedProLevel flag.
		return (UnlockedProLevel == 1) || (Colocacoes[dificuldade][10] == 1);
	}
	
	public static bool CanShowFeaturedBanner()
	{
		bool result = false;
		// A true answer consumes the slot by pushing the next allowed time 1200 seconds ahead, so
		// callers should ask only when they will really show the banner.
		if(Time.realtimeSinceStartup > nextTimeShowFeaturedBanner)
		{
			nextTimeShowFeaturedBanner = Time.realtimeSinceStartup + TIME_TO_SHOW_FEATURED_BANNER;
			result = true;
		}
		return result;
	}
	
	/// <summary>
	/// Builds comma-joined name:value pairs without braces or quotes, such as
	/// "coins:500,chassi_0:True,..."; the booleans print as True or False.
	/// </summary>
	public static string GetPlayerStateAsJSON()
	{
		string coins = "coins:" + getGrana();
		string chassis = string.Empty;
		string engines = string.Empty;
		string wheels = string.Empty;
		string cars = string.Empty;
		
		chassis = "chassi_0:" + Chassi[0];
		engines = "motor_0:" + Motor[0];
		wheels = "roda_0:" + Roda[0];
		cars = "carro_0:" + Carenagem[0];
		// Walks the car flags; chassi, motor and roda pairs are added only while i is below
		// Motor.Length, so with six engines they stop at index 5 while car pairs go on to the end.
		for (int i = 1; i < Carenagem.Length; i++)
		{
			if (i < Motor.Length)
			{
				chassis += ",chassi_" + i + ":" + Chassi[i];
				engines += ",motor_" + i + ":" + Motor[i];
				wheels  += ",roda_" + i + ":" + Roda[i];
			}
			cars  += ",carro_" + i + ":" + Carenagem[i];
		}
		
		return coins + "," + chassis + "," + engines + "," + wheels + "," + cars;
	}

	
	public static bool IsPlayerPrefsLoaded()
	{
		return PlayerPrefsLoaded;
	}
	
	public static void LoadAllPlayerPrefsVariables()
	{
		// Makes sure a GameObject named PlayerPrefsManager with that component exists and runs the
		// JSON loader before any preference is read.
		GameObject obj = GameObject.Find("PlayerPrefsManager");
		if (obj == null)
		{
			obj = new GameObject("PlayerPrefsManager");
			obj.AddComponent(typeof(PlayerPrefsManager));
		}
		LoadingJSON.GetInstance().Parse();
		//----------[Setup: Resolução/Qualidade]-----------------------------------
		if (PlayerPrefs.HasKey("currentQuality"))
		{
			// Quality is only read: a missing key leaves currentQuality as it was and saves
			// nothing.
			currentQuality = PlayerPrefs.GetInt("currentQuality");
		}
		if (PlayerPrefs.HasKey("currentResolutionWidth"))
		{
			currentResolutionWidth = PlayerPrefs.GetInt("currentResolutionWidth");
		} else {
			// Missing resolution keys take the monitor's current resolution and are saved at once,
			// so later loads read the stored size.
			PlayerPrefs.SetInt("currentResolutionWidth", Screen.currentResolution.width);
			currentResolutionWidth = Screen.currentResolution.width;
		}
		if (PlayerPrefs.HasKey("currentResolutionHeight"))
		{
			currentResolutionHeight = PlayerPrefs.GetInt("currentResolutionHeight");
		} else {
			PlayerPrefs.SetInt("currentResolutionHeight", Screen.currentResolution.height);
			currentResolutionHeight = Screen.currentResolution.height;
		}
		//-------------------------------------------------------------------------
	
		if (PlayerPrefs.HasKey("grana"))
		{
			//--------------[Retorna a grana salva no PlayerPrefs]-----------------
			setGrana((uint)PlayerPrefs.GetInt("grana"));
		} else {
			
			//--------------------[Inicializa a grana com 0]-----------------------
			setGrana(0);
			
			//--------------------[Salva a grana no PlayerPrefs]-------------------
			PlayerPrefs.SetInt("grana", (int)getGrana());
		}
		// Salva o volume dos fx no PlayerPrefs
		if (PlayerPrefs.HasKey("volumefx"))
		{
			volumefx = PlayerPrefs.GetFloat("volumefx");		
		} else {
			volumefx = 1.0f;
			
			// Salva o volume no PlayerPrefs
			PlayerPrefs.SetFloat("volumefx", volumefx);
		}
		//---------------------------
		//
		//Salva o volume da musica no PlayerPrefs
		if (PlayerPrefs.HasKey("volumemusic"))
		{
			volumemusic = PlayerPrefs.GetFloat("volumemusic");		
		} else {
			volumemusic = 1.0f;
			
			// Salva o volume no PlayerPrefs
			PlayerPrefs.SetFloat("volumemusic", volumemusic);
		}
		//---------------------------
		
		// Salva a quantidade de oponentes no PlayerPrefs
		if (PlayerPrefs.HasKey("oponentes"))
		{
			oponentes = PlayerPrefs.GetInt("oponentes");
		} else {
			oponentes = 3;
			PlayerPrefs.SetInt("oponentes", oponentes);
		}
		//---------------------------
		
		// Salva a dificuldades dos oponentes no PlayerPrefs
		if (PlayerPrefs.HasKey("dificuldade"))
		{
			// Salva a dificuldades dos oponentes no PlayerPrefs
			dificuldade = PlayerPrefs.GetInt("dificuldade");
		} else {
			dificuldade = 1;
			
			// Salva a dificuldades dos oponentes no PlayerPrefs
			PlayerPrefs.SetInt("dificuldade", dificuldade);
		}
		//---------------------------
		//Salva o modo de câmera
		if (PlayerPrefs.HasKey("camera"))
		{
			cameraSec = PlayerPrefs.GetInt("camera");
		} else {
			cameraSec = 0;
			PlayerPrefs.SetInt("camera", cameraSec);
		}
		//-------------[Salva as Colocações das pistas]--------------------
		if (PlayerPrefs.HasKey("Colocacoes"))
		{
			// Replaces the whole jagged grid with the saved one, so its row sizes follow the save;
			// when the key is missing, the 3 by 20 zeroed grid from the static constructor is
			// written instead.
			Colocacoes = PlayerPrefsX.GetIntArrayJagged("Colocacoes");
		} else {
			PlayerPrefsX.SetIntArray("Colocacoes", Colocacoes);
		}
		//-------------[Salva os Melhores Tempos de cada pista]--------------------
		if (PlayerPrefs.HasKey("MelhoresTempos"))
		{
			// When the key is missing, all entries are zeroed and the array is saved, so later
			// loads take the read branch.
			MelhoresTempos = PlayerPrefsX.GetFloatArray("MelhoresTempos");
		} else {
			for (int i = 0; i < MelhoresTempos.Length; i++) MelhoresTempos[i] = 0.0f;
			PlayerPrefsX.SetFloatArray("MelhoresTempos", MelhoresTempos);
		}
		//---------------------------------------------------------------------
		//---------------[Componentes da F1]-----------------------------
		//-------------[Verifica se existe no PlayerPrefs]---------------
		//---------[Salva a Carenagem]-------------------
		
		if (PlayerPrefs.HasKey("Carenagem"))
		{
			// Each part array follows one rule: a shorter save is copied into the front of the
			// current array, leaving the new entries false, and the longer array is written back;
			// an equal or longer save replaces the array outright; with no key everything becomes
			// false and nothing is saved.
			bool[] tmp = PlayerPrefsX.GetBoolArray("Carenagem");
			if (tmp.Length < Carenagem.Length)
			{
				for (int i = 0; i < tmp.Length; i++)
				{
					Carenagem[i] = tmp[i];
				}
				PlayerPrefsX.SetBoolArray("Carenagem", Carenagem);
			} else {
				Carenagem = tmp;
			}
		} else {
			for (int i = 0; i < Carenagem.Length; i++) Carenagem[i] = false;
		}
		
		//---------[Salva os Chassis]--------------------
		if (PlayerPrefs.HasKey("Chassi"))
		{
			bool[] tmp = PlayerPrefsX.GetBoolArray("Chassi");
			if (tmp.Length < Chassi.Length)
			{
				for (int i = 0; i < tmp.Length; i++)
				{
					Chassi[i] = tmp[i];
				}
				PlayerPrefsX.SetBoolArray("Chassi", Chassi);
			} else {
				Chassi = tmp;
			}
		} else {
			for (int i = 0; i < Chassi.Length; i++) Chassi[i] = false;
		}
		
		//---------[Salva os Motores]--------------------
		if (PlayerPrefs.HasKey("Motor"))
		{
			bool[] tmp = PlayerPrefsX.GetBoolArray("Motor");
			if (tmp.Length < Motor.Length)
			{
				for (int i = 0; i < tmp.Length; i++)
				{
					Motor[i] = tmp[i];
				}
				PlayerPrefsX.SetBoolArray("Motor", Motor);
			} else {
				Motor = tmp;
			}
		} else {
			for (int i = 0; i < Motor.Length; i++) Motor[i] = false;
		}
		
		//---------[Salva as Rodas]--------------------
		if (PlayerPrefs.HasKey("Roda"))
		{
			bool[] tmp = PlayerPrefsX.GetBoolArray("Roda");
			if (tmp.Length < Roda.Length)
			{
				for (int i = 0; i < tmp.Length; i++)
				{
					Roda[i] = tmp[i];
				}
				PlayerPrefsX.SetBoolArray("Roda", Roda);
			} else {
				Roda = tmp;
			}
		} else {
			for (int i = 0; i < Roda.Length; i++) Roda[i] = false;
		}
		
		//---------[Salva os equipamentos]--------------------
		if (PlayerPrefs.HasKey("Equipamentos"))
		{
			int[] tmp = PlayerPrefsX.GetIntArray("Equipamentos");
			// Same merge as the part arrays, with int entries that default to 0.
			if (tmp.Length < Equipamentos.Length)
			{
				for (int i = 0; i < tmp.Length; i++)
				{
					Equipamentos[i] = tmp[i];
				}
				PlayerPrefsX.SetIntArray("Equipamentos", Equipamentos);
			} else {
				Equipamentos = tmp;
			} 
		} else {
			for (int i = 0; i < Equipamentos.Length; i++) Equipamentos[i] = 0;
		}
		//---------------------------------------------------------------
		
		UnlockedAdvancedLevel = PlayerPrefs.GetInt("UnlockAdvancedLevel");
		// GetInt answers 0 for a missing key, and the unlock checks open a level only for a flag
		// equal to 1, so a fresh save forces neither tier open.
		UnlockedProLevel  = PlayerPrefs.GetInt("UnlockProLevel");
		//Limpa a variável da pista do player e não classificativa
		isQuickPlay = false;
		// Every load clears the quick play and custom track modes.
		isCustomTrack = false;
		//---------------------------------------------------------------
		if(PlayerCountryCode == null)
		{
			// These defaults are set only while the country code is still null, so a later load
			// keeps the values already set.
			PlayerCountryCode = string.Empty;
			PlayerUserName = DEFAULT_PLAYER_NAME;
		}
		
		if (PlayerPrefs.HasKey("playerName"))
		{
			PlayerName = PlayerPrefs.GetString("playerName");		
		} else {
			// A missing playerName also empties the country code.
			PlayerCountryCode = string.Empty;
			PlayerName = DEFAULT_PLAYER_NAME;
		}
		
		if (PlayerPrefs.HasKey("playerEmail"))
		{
			PlayerEmail = PlayerPrefs.GetString("playerEmail");		
		} else {
			PlayerEmail = String.Empty;
		}
		
		//---------[Salva os níveis liberados: PlayerPrefs]--------------------
		//---------------[Novice]----------------------
		if(PlayerPrefs.HasKey("nivelNoviceCompletado"))
		{
			nivelNoviceCompletado = PlayerPrefs.GetInt("nivelNoviceCompletado");
		} else {
			nivelNoviceCompletado = 0;
		}
		//---------------[Advanced]----------------------
		if(PlayerPrefs.HasKey("nivelAdvancedCompletado"))
		{
			nivelAdvancedCompletado = PlayerPrefs.GetInt("nivelAdvancedCompletado");
		} else {
			nivelAdvancedCompletado = 0;
		}
		//---------------[Pro]----------------------
		if(PlayerPrefs.HasKey("nivelProCompletado"))
		{
			nivelProCompletado = PlayerPrefs.GetInt("nivelProCompletado");
		} else {
			nivelProCompletado = 0;
		}
		//-------------[Extra Tracks]----------------------
		if(PlayerPrefs.HasKey("nivelExtraTracksCompletado"))
		{
			nivelExtraTracksCompletado = PlayerPrefs.GetInt("nivelExtraTracksCompletado");
		} else {
			nivelExtraTracksCompletado = 0;
		}
		
		//--------------------[Línguas]----------------------------------------
		if(LocalizedString == null)
		{
			// Language is read only while no string table exists, so repeated loads keep the
			// current language and table.
			if(PlayerPrefs.HasKey("selectedLanguage"))
			{
				//Recupera a lingua selecionada da aplicação
				selectedLanguage = (LocalizedStringsList.Lang) PlayerPrefs.GetInt("selectedLanguage");
			}
			else 
			{
				//Salva como default a lingua inglês
				selectedLanguage = LocalizedStringsList.Lang.English;
				PlayerPrefs.SetInt("selectedLanguage", (int) selectedLanguage);
			}
			LocalizedString = new LocalizedStringsList(selectedLanguage);
		}
		//---------------------------------------------------------------------
		
		PlayerPrefsLoaded = true;
	}
	
	public static int CalculaAceleracaoIA()
	{
		int ret = 0;
		int CalculaNiveisDesbloqueados = 0;
		// Fixed values come before any use of the results: the scene "Intro_pc" gets 980 and any
		// custom track gets 1000.
		if(UnityEngine.Application.loadedLevelName.Equals("Intro_pc"))
			return 980;
		
		if(isCustomTrack)
			return 1000;
		
		// Counts which of entries 5 and 10 in the current difficulty row equal 1, giving 0 to 2;
		// that count picks the per-track bonus below.
		if(Colocacoes[dificuldade][5] == 1)
			CalculaNiveisDesbloqueados ++;
		
		if(Colocacoes[dificuldade][10] == 1)
			CalculaNiveisDesbloqueados ++;
			
		int CalculoColocacoes = 0;
		int value = 0;
		
		if(dificuldade == 0)
		{
			//Pista Novice
			//Aceleração de 50% -> Máx de 80%
			ret = 500;
			
			switch(CalculaNiveisDesbloqueados)
			{
				case 0:
					value = 20;
					break;
				
				case 1:
					value = 30;
					break;

				case 2:
					value = 40;
					break;
				
				default:
					//fazer nada
					break;
				
			}
			
			// Adds value once for each leading entry of the novice row equal to 1, stopping at the
			// first that is not; with one tier counted (value 30) and the first 7 entries at 1,
			// the result is 500 + 210 = 710, and the cap holds it at 800 at most.
			for(int i = 0; i < Colocacoes[0].Length && Colocacoes[0][i] == 1; i++)
			{
				CalculoColocacoes += value;
			}
			
			ret += CalculoColocacoes;
			
			if(ret > 800)
				ret = 800;
			
		}
		else if(dificuldade == 1)
		{
			//Pista Advanced
			ret = 800;
			
			switch(CalculaNiveisDesbloqueados)
			{
				case 0:
					value = 40;
					break;
				
				case 1:
					value = 60;
					break;

				case 2:
					value = 80;
					break;
				
				default:
					//fazer nada
					break;
				
			}
			
			// Same counting over the advanced row: value 60 with 3 leading entries at 1 gives 800
			// + 180 = 980, and the cap holds it at 1000 at most.
			for(int i = 0; i < Colocacoes[1].Length && Colocacoes[1][i] == 1; i++)
			{
				CalculoColocacoes += value;
			}
			
			ret += CalculoColocacoes;
			
			if(ret > 1000)
				ret = 1000;	
		}
		else
		{
			//Pista Pro OU EXTRA (Quick Play)
			ret = 1000;
		}
		return ret;
	}
	
	public static bool CheckExtraTracksFinished()
	{
		// Entries from index 14 to the end of the current row must all equal 1; the first entry
		// that differs returns false.
		for(int i=14; i<Colocacoes[MainScript.dificuldade].Length; i++)
		{
			if(Colocacoes[MainScript.dificuldade][i]!=1)
				return false;
		}
		return true;
	}
	
	public static bool CheckAllTracksFinishedOnHard()
	{
		const int pro = 2;
		// Always uses the pro row whatever dificuldade is set, and every entry in it must equal 1.
		for(int i=0; i<Colocacoes[pro].Length; i++)
		{
			if(Colocacoes[pro][i]!=1)
				return false;
		}
		return true;
	}
	
	public static bool SaveTrack(CustomTrackInfo trackInfo)
	{
		// Without forceUpdate, an ID that is already saved leaves storage untouched and returns
		// false.
		return SaveTrack(trackInfo, false);
	}
	
	public static bool SaveTrack(CustomTrackInfo trackInfo, bool forceUpdate)
	{
		string strTrackID = trackInfo.TrackID.ToString();
		// Reads the '|'-joined list of saved track IDs; the search below leaves j equal to its
		// length when the ID is new.
		string[] downloadedTracks = PlayerPrefsX.GetStringArray("pistaNomes_downloaded", '|', string.Empty, 0);
		int j = 0;
		for(; j<downloadedTracks.Length; ++j)
		{
			if(downloadedTracks[j]==strTrackID)
			{
				break;
			}
		}
		
		//Se a Track já existe, o laço "quebrou" antes e j é
		//menor que o tamanho da array das Track salvas.
		if(j==downloadedTracks.Length || forceUpdate)
		{
			string prefsKey = "trackInfo_"+strTrackID;
			// The track data is written under its own key whenever the ID is new or forceUpdate is
			// set, but the ID list grows only for a new ID, so forcing an existing track never
			// adds a second copy of it.
			PlayerPrefsX.SetStringArray(prefsKey, trackInfo.ToStringArray());
			
			if(j==downloadedTracks.Length)											//Caso o laço termine sem ter "quebrado"
			{																		//a execução, ou seja, sem achar a existência
																					//da Track com o mesmo nome, a Track é nova.
				string[] newDownloadedTracks = new string[downloadedTracks.Length+1];
				// Copies the old list into an array one longer and puts the new ID in the last
				// slot before saving the list back.
				Array.Copy(downloadedTracks, newDownloadedTracks, downloadedTracks.Length);
				
				newDownloadedTracks[downloadedTracks.Length] = strTrackID;
				PlayerPrefsX.SetStringArray("pistaNomes_downloaded", '|', newDownloadedTracks);
			}
			
			return true;
		}
		
		return false;
	}
	
}
