/// <summary>
/// Callback type that takes one IMessage and returns nothing.
/// </summary>
public delegate void MessageHandler(IMessage inMessage);
