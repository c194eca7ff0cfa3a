using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The coupons the player holds, opened from the settings and from the profile: each kind of coupon the user
	/// counts (time extensions, pet spins, world opening, costume and medal spins) that it holds, as goods in the
	/// slots of "Body/Coupons" (its icon and count); "Body/Empty" shows when it holds none. Close only closes it.
	/// </summary>
	public class CouponInfoLayer : LayerManager
	{
		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			User user = LocalInfo.instance.User;
			List<Goods> coupons = new List<Goods>();
			AddCoupon(coupons, GoodsType.TIME_EXTENDER_10_COUPON, user.timeExtend10Coupon);
			AddCoupon(coupons, GoodsType.TIME_EXTENDER_20_COUPON, user.timeExtend20Coupon);
			AddCoupon(coupons, GoodsType.NORMAL_PET_SPIN_COUPON, user.normalPetSpinCoupon);
			AddCoupon(coupons, GoodsType.PREMIUM_PET_SPIN_COUPON, user.premiumPetSpinCoupon);
			AddCoupon(coupons, GoodsType.WORLD_OPEN_COUPON, user.worldOpenCoupon);
			AddCoupon(coupons, GoodsType.COSTUME_COUPON, user.costumeCoupon);
			AddCoupon(coupons, GoodsType.RANDOMBOX_MEDAL_COUPON, user.medalCoupon);
			transform.Find("Body/Coupons").GetComponent<ItemInfoListUI>().Refresh(coupons, null);
			transform.Find("Body/Empty").gameObject.SetActive(coupons.Count == 0);
			Show(null, null);
		}

		private static void AddCoupon(List<Goods> coupons, GoodsType goodsType, int amount)
		{
			if (0 < amount)
			{
				coupons.Add(new Goods { goodsType = goodsType, amount = amount });
			}
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
