/// <summary>
/// Result levels: OK is zero, both warnings are positive, and Error and STOP are negative.
/// </summary>
public enum VerifyStates
{
    OK = 0,
    Warning = 1,
    WarningToAgree = 2,
    Error = -1,
    STOP = -2
}
