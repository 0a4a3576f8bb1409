/// <summary>
/// Outcome of a request: answered, failed with an error, or timed out.
/// </summary>
public enum WS_RequestStatus
{
    Success,
    Failed,
    Timeout
}
