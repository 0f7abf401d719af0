/*
 * Sets up and starts a race on one machine. Start plays a random music track, puts the player's
 * car in a random slot of four, and, unless MainScript.isQuickPlay, fills the other slots with
 * cars of distinct random models, wiring camera, HUD and waypoints to them. Update fades in and
 * runs a beeping countdown, then sends StartEngine to every car once. When Finished is set, which
 * PositionControl does, it freezes the cars on podium spots. PositionControl sorts OficialT in
 * place, so index j of OficialT is finishing place j+1.
 */
using UnityEngine;
using System;

public class Instanciador : MonoBehaviour {
	public GameObject[] carros;
		public GameObject[] posicoes;
		public GameObject[] ingamecars;
		public GameObject[] Waypoints;
		public GameObject PlayerWay;
	
	public AudioSource Beep;
	public OficialTimer[] OficialT;
	public int playercar = 0 ;
	public int playerposition = 0; 

	public bool auto = false;
	public HUDController HUD;
	public FolowCar Cam;
	
	
	public float countdown = 5.0f;
	
	public bool Started =false;
	public bool Finished = false;
	public int passby = 0;
	public OficialTimer player;
	
	public Transform[] SpotPosition= new Transform[4];

	private CameraFadeEX fade; 
	
	public bool CanStart = true;
	private bool callingFade;

	public tk2dTextMesh numeroSlot;
	public tk2dTextMesh nomeJogador;
	
	/// <summary>
	/// Model id used in each slot, -1 while the slot is empty, so no two cars share a model.
	/// </summary>
	private int[] prev = {-1, -1, -1, -1};

	void Start () {
		
		
		if(!MainScript.IsPlayerPrefsLoaded())
		{
			MainScript.LoadAllPlayerPrefsVariables();
		}
		
		fade = (CameraFadeEX)FindObjectOfType(typeof(CameraFadeEX));
		
		if(CanStart)
		{
			HUD.clickToContinue.SetActiveRecursively(false);
		}
		
		
		// The integer Random.Range excludes its upper bound, so this loads Music1 to Music4.
		int music = UnityEngine.Random.Range(1, 5);
		var musicPrefab = (GameObject)Resources.Load("Music" + music);
		var musicObject = (GameObject)Instantiate(musicPrefab);
		var musicControl = (MusicControl)musicObject.GetComponent("MusicControl");
		
		Beep.volume = MainScript.volumefx;
		
		musicControl.inst = this;
		
		// Slot 0 to 3; it also picks the grid position and waypoint set.
		playercar = UnityEngine.Random.Range(0, 4);
		
		numeroSlot.text = "SLOT " + (playercar +1);
		numeroSlot.Commit();
		
		nomeJogador.text = MainScript.PlayerName.ToString();
		nomeJogador.Commit();
		
		
		int i;
		
		// Stored before the loop so no rival can draw the player's model.
		prev[playercar] = MainScript.Equipamentos[(int)MainScript.Partes.Carenagem];
		
		for( i = 0; i<4; i++)
		{
			
			if(i == playercar)
			{
			ingamecars[i] = (GameObject)Instantiate(carros[MainScript.Equipamentos[(int)MainScript.Partes.Carenagem]], posicoes[i].transform.position, posicoes[i].transform.rotation);
			player = ingamecars[i].GetComponent<OficialTimer>();
			}
		    else
			{
				// Skipping here also leaves OficialT[i] unset for this slot.
				if(MainScript.isQuickPlay)
					continue;
				
				int id = MainScript.Equipamentos[(int)MainScript.Partes.Carenagem];
				
				// Keeps drawing ids from 0 to 15 until one is not in prev. prev holds at most
				// four ids, so a free one always turns up.
				for(;;)
				{
					// Gives 0 to 15, so carros needs at least 16 entries.
					id = UnityEngine.Random.Range(0, 16);
					
					int j;
					
					for(j = 0; j < prev.Length; j++)
					{
						if(prev[j] == id)
						{
							break;
						}
					}
					
					// j reaches the end only when no slot already holds this id.
					if(j == prev.Length)
						break;
				}
				
				prev[i] = id;
				
				ingamecars[i] = (GameObject)Instantiate(carros[id], posicoes[i].transform.position, posicoes[i].transform.rotation);
			}
			
			OficialT[i] = (OficialTimer) ingamecars[i].GetComponent("OficialTimer");
			
			acelera acelest = (acelera) ingamecars[i].GetComponent("acelera");
			
            if(i==playercar){
				
				ingamecars[i].name = ingamecars[i].name + "player";
				acelest.player = true;
				acelest.carenagem = MainScript.Equipamentos[(int)MainScript.Partes.Carenagem];
				Cam.target = ingamecars[i];
				Cam.targetfront = ingamecars[i].transform.FindChild("train");
				Cam.targetacel = ingamecars[i].GetComponent<acelera>();
				HUD.Playercar = acelest;
				HUD.PlayerStatus = OficialT[i];
				
			}
			
			acelest.slotNumber = i;
			
			acelest.mostrarSombra = false;
			
			acelest.Waypoint = Waypoints[i];
		
		}
		 // Each named scene object must exist, or reading transform throws.
		 SpotPosition= new Transform[4];
	    SpotPosition[0] = GameObject.Find("First").transform;
	    SpotPosition[1] = GameObject.Find("Second").transform;
	    SpotPosition[2] = GameObject.Find("Tird").transform;
	    SpotPosition[3] = GameObject.Find("Forth").transform;
		
	}
		
	void Update () {
			
			if(Finished)
			{
				playerposition = HUD.PlayerStatus.position;
				
				Cam.cameran = 3;
				
				for(int i = 0; i <ingamecars.Length; i++)
				{	
					// Quick play leaves the rival slots unset.
					if(ingamecars[i] == null)
						continue;
					// Kinematic bodies stay where they are placed below.
					ingamecars[i].rigidbody.isKinematic = true;
					
					for( int j = 0; j< OficialT.Length; j++)
					{
						// j is the finishing order after PositionControl's sort, so the winner
						// goes to First. Every car takes the rotation of SpotPosition[0] so all
						// face the same way.
						if(OficialT[j] != null && ingamecars[i].GetInstanceID() == OficialT[j].Whois().GetInstanceID())
						{
							ingamecars[i].transform.position = SpotPosition[j].position;
							ingamecars[i].transform.rotation = SpotPosition[0].rotation;
							
							acelera destest = (acelera) ingamecars[i].GetComponent("acelera");
							destest.onlinemode = true;
						}
					}
				}
			}
			
			
			
			
			
			if(CanStart && !Started)
			{
				// callingFade makes the fade start only once.
				if(fade != null && !callingFade){
					fade.StartAlphaFade(Color.black, true, 10f/Time.deltaTime);
					callingFade = true;
				}
			
			
			if(countdown>0f)
			{
				// At one eighth of game time, the default 5.0 takes 40 seconds to reach zero.
				countdown-=(Time.deltaTime/8);
				
				
				// passby is the next rounded value that should beep, set to one below after each
				// match. From its default of 0, only the rounded 0 beeps.
				if(Mathf.RoundToInt(countdown) == passby)
				{
					passby = Mathf.RoundToInt(countdown)-1;
					
					
					// The last beep, at rounded 0, plays at double pitch.
					if(Mathf.RoundToInt(countdown) == 0)
					{
						Beep.pitch=2.0f;
					}
					
					// A beep still playing is not restarted.
					if(!Beep.isPlaying)
					Beep.Play();
				}
			}
			else
			{
				for(int i = 0; i<ingamecars.Length; i++)
				{
					if(ingamecars[i] != null)
					{
						ingamecars[i].SendMessage("StartEngine");
					}
				}
				// Setting Started closes this block, so StartEngine goes out only once.
				Started = true;
			}
			}
	}
}
