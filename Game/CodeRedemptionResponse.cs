/// <summary>
/// Names string status codes for code redemption results; each value is a numeric string.
/// </summary>
public static class CodeRedemptionResponse
{
    public const string Success = "200";
    public const string ServerError = "500";
    public const string AlreadyEntered = "422";
    public const string AccountNotActivated = "405";
    public const string OnlyOnAJ = "409";
}
