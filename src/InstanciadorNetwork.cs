/*
 * Runs the race for one networked player. Start only caches the four podium spot transforms.
 * StartCar spawns the local car over the network and wires camera, HUD and waypoint to it. Once
 * ServerControl.StartRace is set and the car exists, Update runs the same beeping countdown as the
 * single machine version and then starts the local engine. After Finished, it finds every
 * CommonData and OficialTimer in the scene and moves each player's car to the podium spot that
 * matches its position.
 */
using UnityEngine;

public class InstanciadorNetwork : MonoBehaviour {
	public GameObject[] carros;
		public GameObject[] posicoes;
		public GameObject[] ingamecars;
		public GameObject[] Waypoints;
		public GameObject mycar;
		
		public ServerControl Servercontroler;
		
		public acelera script;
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
		public Transform[] SpotPosition= new Transform[4];
		
		private CommonData[] players;
		private OficialTimer[] timers;
		
	void Start () {
		Finished = false;
		
		SpotPosition= new Transform[4];
			SpotPosition[0] = GameObject.Find("First").transform;
			SpotPosition[1] = GameObject.Find("Second").transform;
			SpotPosition[2] = GameObject.Find("Tird").transform;
			SpotPosition[3] = GameObject.Find("Forth").transform;
		}
	
	
	
	/// <summary>
	/// largada indexes posicoes, OficialT and Waypoints, so it must be in range for all three.
	/// </summary>
	public void StartCar(int largada)
	{
		// The car model follows the player's Carenagem equipment; the last argument is network
		// group 0.
		mycar = (GameObject)Network.Instantiate(carros[MainScript.Equipamentos[(int)MainScript.Partes.Carenagem]], posicoes[largada].transform.position, posicoes[largada].transform.rotation,0);
		OficialT[largada] = (OficialTimer) mycar.GetComponent("OficialTimer");
		script = (acelera) mycar.GetComponent("acelera");
		
		
					
			Cam.target = mycar;
		Cam.targetfront = mycar.transform.FindChild("train");
		Cam.targetacel = mycar.GetComponent<acelera>();
		
		HUD.Playercar = script;
		HUD.PlayerStatus = OficialT[largada];
	
			
		
		script.Waypoint = Waypoints[largada];
	}
	
	void OnConnectedToServer()
	{
	}
	
	void Update () {
		
		if(Finished)
		{	
			Cam.cameran = 4;
				
				// Both lookups happen once, on the first finished frame, so objects created later
				// are not seen.
				if(players == null)
				{
					players = (CommonData[]) FindSceneObjectsOfType(typeof(CommonData));
				}
				if(timers == null)
				{
					timers = (OficialTimer[]) FindSceneObjectsOfType(typeof(OficialTimer));
				}
				
				for(int i = 0; i <players.Length; i++)
				{	
					// Position 1 to 4 maps to SpotPosition 0 to 3; position 0 means not ranked yet
					// and is skipped.
					if(players[i].off != null && players[i].position>0)
					{
						players[i].off.transform.position = SpotPosition[players[i].position-1].position;
						players[i].off.transform.rotation = SpotPosition[0].transform.rotation;
						
						players[i].off.rigidbody.isKinematic = true;
						
						acelera destest = (acelera) players[i].off.gameObject.GetComponent("acelera");
						destest.onlinemode = true;
					}
				}
				// Gravity is turned off for every timer's body, not only those placed on the
				// podium.
				for(int i = 0; i <timers.Length; i++)
				{
					timers[i].rigidbody.useGravity = false;
				}
			}
		
			if(Servercontroler.StartRace && mycar != null)
			{
				if(countdown>0f)
				{
					// Same rate as the single machine countdown: 5.0 lasts 40 seconds.
					countdown-=(Time.deltaTime/8);
					
					
					if(Mathf.RoundToInt(countdown) == passby)
					{
						passby = Mathf.RoundToInt(countdown)-1;
						
						
						if(Mathf.RoundToInt(countdown) == 0)
						{
							Beep.pitch=2.0f;
						}
						
						if(!Beep.isPlaying)
						Beep.Play();
					}
				}
				else
				{
					// With no Started flag, this message is sent every frame after the countdown
					// runs out.
					mycar.SendMessage("StartEngine");
				}
			}
	}
}
