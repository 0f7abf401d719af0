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
	/// Finished pings sort ahead, lower time first; unfinished ones follow, equal among
	/// themselves.
	/// </summary>
	public int CompareTo(System.Object obj) 
	{		
       Host outro = (Host) obj;
		if (outro.ping.isDone )
		{
			if (!ping.isDone)
				return 1;
			if ( outro.ping.time > ping.time)
				return -1;
			return outro.ping.time < ping.time ? 1 : 0;
		}
		
		return ping.isDone ? -1 : 0;
	}


}
