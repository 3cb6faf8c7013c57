/// <summary>
/// Pack request results; SUCCESS is 1, ERROR_UNKNOWN 0, and the specific errors run from -1 to -8.
/// </summary>
public enum PackResponse
{
    SUCCESS = 1,
    ERROR_UNKNOWN = 0,
    ERROR_NOT_FOUND = -1,
    ERROR_NAME_TAKEN = -2,
    ERROR_INTERNAL = -3,
    ERROR_FILTER_FAILED = -4,
    ERROR_FULL = -5,
    ERROR_LOCKED = -6,
    ERROR_INVALID = -7,
    ERROR_CREST_TAKEN = -8
}
