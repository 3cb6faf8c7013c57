/// <summary>
/// Describes the possible server tiers to connect to.  
/// 
/// For use with ConnectToServer.
/// </summary>
public enum ServerTier
{
    /// <summary>
    /// The values are implicit: DEV is 0, STAGE 1 and PROD 2. Every later entry counts on from 3.
    /// </summary>
    DEV,
    STAGE,
    PROD,
	ERIC,
	COLTER,
	JEFF,
	SHEP,
	MIKE,
    JARED,
    MATT,
	AUSTIN,
    WAYNE,
    PRESTON,
}
