using UnityEngine;



public class Host: System.IComparable 
{
	public HostData hostData;
	public Ping ping;
	public Host (HostData hostData, Ping ping)
	{
		this.hostData = hostData;
		this.ping = ping;
	}

	/// <summary>
	/// Finished pings sort ahead, lower time first. Any comparison with an unfinished ping gives
	/// -1.
	/// </summary>
	public int CompareTo(System.Object obj) 
	{		
       Host outro = (Host) obj;
		if (outro.ping.isDone )
		{
			if ( outro.ping.time > ping.time)
				return -1;
			return 1;
		}
		
		return  -1;
	}


}
