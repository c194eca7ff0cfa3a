/// <summary>
/// Pairs a timeout value with a retry count; both read zero until set.
/// </summary>
public class TimeoutInfo
{
    public int timeout;
    public int retry;
}
