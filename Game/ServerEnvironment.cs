/// <summary>
/// Container for server environment (prod, stage, qa, etc)
/// </summary>
public class ServerEnvironment
{
	public string webAPIURL;
	public string ingressURL;
	public string sfsURL;
	public int sfsPort;
	/// <summary>
	/// The constructor never assigns this field, so it is null on a new instance.
	/// </summary>
	public string blueboxURL;
	public int blueboxPort;
	public bool isDebug;
	public bool isUrlHardcoded;

	public ServerEnvironment(string inWebAPIURL, string inIngressURL, string inSFSURL, int inSFSPort, int inBlueboxPort, bool inIsDebug)
	{
		webAPIURL = inWebAPIURL;
		ingressURL = inIngressURL;
		sfsURL = inSFSURL;
		sfsPort = inSFSPort;
		blueboxPort = inBlueboxPort;
		isDebug = inIsDebug;

		// Any non-empty SFS URL marks the address as hardcoded.
		isUrlHardcoded = !string.IsNullOrEmpty(inSFSURL);
	}

	public bool isIngress
	{
		get
		{
			// A null or empty ingress URL means no ingress.
			return !string.IsNullOrEmpty(ingressURL);
		}
	}

	public override string ToString()
	{
		// Prints only the web API and SFS addresses.
		return "webApi=" + webAPIURL + "  sfsURL=" + sfsURL;
	}
}
