namespace Zenletia.Model
{
	/// <summary>
	/// The ban the server reports for this user.
	/// </summary>
	public class BannedUser
	{
	}
}
