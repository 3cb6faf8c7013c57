using WyrmTale;
/// <summary>
/// dataObj defaults to null, so callers may invoke this with no argument. Handlers must accept
/// null.
/// </summary>
public delegate void delegateNetworkData         ( JSON dataObj = null );

/// <summary>
/// Error returned from the Fabrika API when a request fails.
/// </summary>
/// <param name="message"></param>
public delegate void delegateNetworkFabrikaFail ( string message );

public delegate void delegateNetworkFabrikaSuccess ( bool success, string token );

/// <summary>
/// Straight failure delegate.
/// </summary>
/// <param name="message"></param>
public delegate void delegateNetworkFail        ( string message );
