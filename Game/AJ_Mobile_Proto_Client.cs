/*
 * Asks the master server for hosts registered under "AJ_Mobile" and, once the list arrives,
 * connects to its first entry if one exists.
 */
using UnityEngine;

public class AJ_Mobile_Proto_Client : MonoBehaviour 
{
	private HostData[]	hostList;

	void Start()
	{	
    	MasterServer.RequestHostList("AJ_Mobile");
		
	}

	void OnMasterServerEvent( MasterServerEvent msEvent )
	{
        if ( msEvent == MasterServerEvent.HostListReceived )
		{
         	hostList = MasterServer.PollHostList();
			if ( hostList.Length > 0 )
			{
				Dbg.LogError( "Connecting to host " + hostList[0].gameName );
				Network.Connect( hostList[0] );
			}
        }
	}
}
