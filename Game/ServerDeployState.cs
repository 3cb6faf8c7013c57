/// <summary>
/// Describes the possible types of deps deployment environments.  
/// 
/// For use with ConnectToServer.
/// </summary>
public enum ServerDeployState
{
    /// <summary>
    /// LIVE is 0, so a state that is never set points at LIVE rather than RC.
    /// </summary>
    LIVE,
    RC
}
