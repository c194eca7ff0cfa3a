using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The purchase information, opened from the settings and from the profile: of the coins, diamonds, hearts and
	/// spades the user holds, the paid and the free amounts ("Body/Diamond/Paid", "Body/Diamond/Free"...). Close only
	/// closes it.
	/// </summary>
	public class PurchaseInfo_Layer : LayerManager
	{
		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			User user = LocalInfo.instance.User;
			ShowAmounts("Body/Coin", user.paidCoin, user.freeCoin);
			ShowAmounts("Body/Diamond", user.paidDiamond, user.freeDiamond);
			ShowAmounts("Body/Heart", user.paidHeart, user.freeHeart);
			ShowAmounts("Body/Spade", user.paidSpade, user.freeSpade);
			Show(null, null);
		}

		private void ShowAmounts(string path, int paid, int free)
		{
			transform.Find(path + "/Paid").GetComponent<UILabel>().text = paid.ToString("#,0");
			transform.Find(path + "/Free").GetComponent<UILabel>().text = free.ToString("#,0");
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
