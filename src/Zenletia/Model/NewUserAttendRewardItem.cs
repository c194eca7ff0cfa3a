namespace Zenletia.Model
{
	/// <summary>
	/// The reward of one login day of a new user.
	/// </summary>
	public class NewUserAttendRewardItem
	{
		public Goods goods;
	}
}
