namespace Zenletia.Model
{
	/// <summary>
	/// A costume the user owns and its level.
	/// </summary>
	public class UserCostume
	{
		public string costumeId;
		public int level;
	}
}
