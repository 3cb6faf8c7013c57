/// <summary>
/// Handles a paint reply that is parsed but carries no fields this client reads.
/// </summary>
public class AvatarPaintMessage : XtMessage {

	public AvatarPaintMessage( string[] inData ) : base( inData, true ) {
		// Don't do anything with it, message has nothing of value
	}
}
