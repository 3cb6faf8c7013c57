/// <summary>
/// Carries no data; it is a Message rather than an XtMessage, so it is not parsed from server
/// fields.
/// </summary>
public class IAPPurchaseDeferredMessage : Message
{
}
