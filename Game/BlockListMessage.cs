/// <summary>
/// Reads a count at index 2 and then exactly that many blocked usernames, in order.
/// </summary>
public class BlockListMessage : XtMessage {
  public BlockListMessage(string[] inData) : base(inData, true) {
    int startingIndex = 2;
    BlockedUsernames = new string[int.Parse(inData[startingIndex++])];
    for (int i = 0; i < BlockedUsernames.Length; ++i) {
      BlockedUsernames[i] = inData[startingIndex++];
    }
  }

  public string[] BlockedUsernames { get; private set; }
}
