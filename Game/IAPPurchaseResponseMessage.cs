/// <summary>
/// Built in code from a success flag and a failure reason rather than parsed from server fields.
/// </summary>
public class IAPPurchaseResponseMessage : Message, ISuccessMessage
{
    public IAPPurchaseResponseMessage(bool success, IAPFailureReason failureReason)
    {
        this.Success = success;
        this.FailureReason = failureReason;
    }

    public bool Success { get; private set; }

    /// <summary>
    /// Stores whatever reason the caller passed, whether or not the purchase succeeded.
    /// </summary>
    public IAPFailureReason FailureReason { get; private set; }
}
