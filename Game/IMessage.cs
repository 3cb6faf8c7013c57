/// <summary>
/// Message contract exposing an EventId string that can be read and set.
/// </summary>
public interface IMessage
{
    #region Getter Setters

    string              EventId             { get; set; }

    #endregion
}
