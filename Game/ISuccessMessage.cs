/// <summary>
/// Only a getter is required, so each implementer decides how Success gets its value.
/// </summary>
public interface ISuccessMessage
{
    // Summary:
    //     True if request has been completed successfully.
    bool Success { get; }
}
