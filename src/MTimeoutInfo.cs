/// <summary>
/// Holds a timeout that defaults to 20 and a retry count that defaults to 3.
/// </summary>
public class MTimeoutInfo
{
	public float timeout = 20f;

	public int retry = 3;
}
