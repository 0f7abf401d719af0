/*
 * Ranks racers each physics step, skipping quick play and any time scale below 1. With an
 * Instanciador on the same object it marks cars past maxvoltas laps as finished, sorts them with
 * OficialTimer.CompareTo and numbers their positions from 1. When the player finishes, it finishes
 * the race for every car and sets Instanciador.Finished. Otherwise networkFrame does the same on
 * the server's CommonData list and calls finishRace.
 */
using UnityEngine;
using System;

public class PositionControl : MonoBehaviour {

	public OficialTimer[] CarrosT;
	public CommonData[] CData;
	
	private CommonData nil;
	
	private Instanciador inst;
	private InstanciadorNetwork inet;
	private ServerControl serv;
	private bool entrou;
	
	
	public int maxvoltas = 5;
	
	void Start () 
	{
		// Overrides any Inspector value; a car finishes only when Lap exceeds 4, that is at Lap 5.
		maxvoltas = 4;

		inst =  gameObject.GetComponent<Instanciador>();
		inet = gameObject.GetComponent<InstanciadorNetwork>();
		serv = (ServerControl) FindObjectOfType( typeof( ServerControl ));
		
		
		if(inst!=null)
		{
				// The same array as inst.OficialT, so the sort below reorders Instanciador's array
				// too.
				CarrosT = inst.OficialT;
				MainScript.ultimoindexplayer = inst.playercar;
		}
		
		
		if(serv != null)
		{
				CData = serv.players;
				MainScript.ultimoindexplayer = inet.playercar;
				
				// A disabled CommonData, written into empty CData entries so later loops and the
				// sort meet no null. With finish true it counts toward finishcont.
				GameObject gme = new GameObject();
				nil = gme.AddComponent<CommonData>();
				nil.enabled = false;
				nil.TotalTime =  Mathf.Infinity;
				nil.BestLapTime = Mathf.Infinity;
				nil.Lap = -1;
            	nil.LapTime = Mathf.Infinity;
            	nil.finish = true;
		}
		
		
	}
	
	void FixedUpdate () 
	{
		if(MainScript.isQuickPlay)
			return;
			
		if(Time.timeScale<1f)return;
		
		if(inst!=null)
		{
			for(int i = 0; i< CarrosT.Length; i++)
			{
				if(CarrosT[i] != null)
				{
					if(CarrosT[i].Lap > maxvoltas)
					{
						CarrosT[i].finish = true;
					}
				}
			}
		
			Array.Sort(CarrosT);
			
			for(int i = 0; i< CarrosT.Length; i++)
			{
				// Index 0 after the sort is first place.
				CarrosT[i].position = i+1;
			}
			int finishcont = 0;
			
			for(int i = 0; i< CarrosT.Length; i++)
			{
				if(CarrosT[i].finish)
					finishcont++;
			}
			
			// Once the player finishes, every car is marked finished. A total time not above the
			// car ahead's is raised to 1 more than it, so the sorted order carries into the
			// results.
			if(inst.player.finish && !entrou)
			{
				float timecar = -1;
			
				for(int i = 0; i< CarrosT.Length; i++)
				{
					CarrosT[i].finish = true;
					
					// Example: sorted times 50 then 48 become 50 then 51.
					if(CarrosT[i].TotalTime <= timecar && timecar > 0)
					{
						CarrosT[i].TotalTime = timecar + 1;
					}
									
					timecar = CarrosT[i].TotalTime;
				}
				entrou = true;
				inst.Finished = true;
			}
		}else{
			networkFrame();
		}
	}
	private void networkFrame()
	{	
		
		// Runs only after the network countdown, and only on the server.
		if(serv!=null && inet.countdown<=0f)
		{
			if(Network.isClient)return;
			bool play = false;
			for(int i = 0; i< CData.Length; i++)
			{
				
				// Unity's bool test is false for both null and destroyed objects.
				if(!CData[i])
				{
					CData[i]= nil;
				}
				
			}
			
			for(int i = 0; i< CData.Length; i++)
			{
				if(CData[i].Lap > maxvoltas)
				{
					if(!CData[i])continue;
					
					if(CData[i] != nil)CData[i].SetFinished();
					// nil has Lap -1, so only real players can set play.
					play = true;
				}
			}
			
			if(Network.isServer)
			{
				// Only the server sorts, and it sends each position on with SetPosicaoA.
				Array.Sort(CData);
				
				for(int i = 0; i< CData.Length; i++)
				{
					CData[i].position = i+1;
					if(CData[i] != nil)CData[i].SetPosicaoA(i+1);
				}
			}
			int finishcont = 0;
			
			for(int i = 0; i< CData.Length; i++)
			{
				if(CData[i].finish)
					finishcont++;
			}
			
			// Ends the race when every entry counts as finished and at least one is past the lap
			// limit.
			if(finishcont>= CData.Length && play)
			{
			
					float timecar = -1;
				for(int i = 0; i< CData.Length; i++)
				{
					if(CData[i] != nil)
					{
						CData[i].SetFinished();
						
						// Here only a strictly lower time is raised, e.g. 50 then 48 becomes 50
						// then 51, while equal times stay.
						if(CData[i].TotalTime < timecar && timecar > 0)
						{
							CData[i].TotalTime = timecar + 1;
						}
						timecar = CData[i].TotalTime;
					}
				}
				
				serv.finishRace();
			}
		}
	
	}
}
