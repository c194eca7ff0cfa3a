using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// The reward of one login day; iconName is the sprite the client picks for it.
	/// </summary>
	public class AttendRewardItem
	{
		public GoodsType goodsType;
		public int amount;
		public string iconName;
	}
}
