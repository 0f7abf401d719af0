using UnityEngine;
using System;

/// <summary>
/// Mirrors one car's race progress from its acelera component. It sorts so that the car furthest
/// ahead comes first.
/// </summary>
public class OficialTimer : MonoBehaviour , IComparable{
	
	
	public float TotalTime;
	public float LapTime;
	public float BestLapTime;
	
	
	public float distancia;
	public int WaysPassed = 0;
	public int WaysPassedLap = 0;
	
	
	public int Lap = 0;
	
	private float temporeferencia = 0f;
	
	public bool finish = false;
	
	public int position = 0;
	
	public acelera IADATA;
	
	void Start(){
		IADATA = (acelera)gameObject.GetComponent("acelera");
	}
	
	public GameObject Whois(){
		return this.gameObject;
	}
	
	void Update () {
		
		// The timer removes itself when its car has no acelera component.
		if(IADATA == null)
		{
			Destroy(this);
			return;
		}
		
		if(!IADATA.active){
			
			// ESPERA COMECA A CORRIDA
				return;
		}
		
		
		if(finish)
		{
			
			IADATA.finished = finish;
			return;
		}
		
		distancia = IADATA.distancia;
		WaysPassed = IADATA.Wayspassed;
		WaysPassedLap = IADATA.Wayspassedlap;
		Lap = IADATA.voltas;
		
		// Timing only runs from lap 1. The Time.deltaTime/6 step matches neither the countdown's
		// /8 rate nor real seconds.
		if(Lap>0 )
			temporeferencia = Time.deltaTime/6;
			
		if(IADATA.Lapcomplete)
		{
			IADATA.Lapcomplete = false;
			if(Lap>0)
			{
				// BestLapTime of 0 means no lap has been recorded yet. Lap 0 is never counted.
				if(LapTime<BestLapTime || BestLapTime == 0.0f)
				{
					BestLapTime = LapTime;
				}
			}
			LapTime = 0;
		}
		
		TotalTime += temporeferencia;
		LapTime+= temporeferencia;
		
	}
	/// <summary>
	/// Order: finished cars first, by lowest TotalTime. Then unfinished cars by more laps, then
	/// more waypoints passed, then smaller distancia. A null argument sorts after this car, and
	/// cars that rank the same (the car itself included) compare equal.
	/// </summary>
	public int CompareTo(System.Object obj) {
        if (obj == null) return -1;
        OficialTimer other = (OficialTimer)obj;
        
        
        if(finish)
        {
        	if(!other.finish)
        		return -1;
        	
        	if(other.TotalTime > TotalTime)
        		return -1;
        	else if(other.TotalTime < TotalTime)
        		return 1;
        }else
        {
        	if(other.finish)
        		return 1;

        	if(other.Lap > Lap)
        		return 1;
        	else if(other.Lap < Lap)
        		return -1;

           	if(other.WaysPassed >  WaysPassed)
        		return 1;
        	else if(other.WaysPassed <  WaysPassed)
        		return -1;
        	
        	
        	if(other.Lap == Lap && other.WaysPassed == WaysPassed && other.distancia < distancia)
        		return 1;
        	
        	if(other.Lap == Lap && other.WaysPassed == WaysPassed && other.distancia > distancia)
        		return -1;
        		
        	if(other.Lap == Lap && other.WaysPassed == WaysPassed && other.distancia == distancia)
        		return 0;
        	          	
      
        }
        
        // Reached when two finished cars have equal TotalTime.
        return 0;
	}
}
