using System.Collections.Generic;

/// <summary>
/// Wraps a set of purchasable IAP defs passed in by the caller.
/// </summary>
public class IAPsAvailableToBuyRefreshedMessage : Message
{
    public IAPsAvailableToBuyRefreshedMessage(HashSet<IAPDef> iapsAvailableToBuy)
    {
        // Only the reference is stored, so later changes to the caller's set show through this
        // property.
        this.IAPsAvailableToBuy = iapsAvailableToBuy;
    }

    public HashSet<IAPDef> IAPsAvailableToBuy { get; private set; }
}
