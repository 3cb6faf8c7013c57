using UnityEngine;

public class AJ_Mobile_Proto_Server : MonoBehaviour 
{
	void Start()
	{	
        // make sure there is a slot open for this client - note this doesn't set up this game as a client it allows another device to join as a client
    	Network.InitializeServer( 4, 25000, !Network.HavePublicAddress() );
        // This is a master server call that will populate a list that can then be viewed on the client to connect to 
		MasterServer.RegisterHost("AJ_Mobile", "Jamaa");
	}
	void OnServerInitialized()
	{
		Dbg.LogError( "Server inited" );
	}
}
