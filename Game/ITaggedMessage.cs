/// <summary>
/// Message object on the wire.  
/// </summary>
public interface ITaggedMessage
{
    /// <summary>
    /// Unique tag identifying what this message is
    /// </summary>
    string GetTag();
}
