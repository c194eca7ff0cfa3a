using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.SpecialGacha
{
	/// <summary>
	/// A spin button of the special gacha screen. Its product type (set on the prefab) picks the
	/// spin's product from SharedData.products and, for the normal and premium pet spins, the
	/// coupons the player holds for it. Refresh shows the coupon count or the price; a press hands
	/// the button to the screen's handler.
	/// </summary>
	public class SpecialGachaSpinButton : MonoBehaviour
	{
		public enum ProductType
		{
			Normal,
			Premium,
			SuperPremium,
			Premium6,
			Costume,
			Normal6
		}

		public ProductType autoProductType;

		public int couponCount { get; private set; }
		public Product spinProduct { get; private set; }

		private Action<SpecialGachaSpinButton> onPress;

		public void Refresh(Action<SpecialGachaSpinButton> onPress)
		{
			this.onPress = onPress;

			User user = LocalInfo.instance.User;
			switch (autoProductType)
			{
				case ProductType.Normal:
					couponCount = user.normalPetSpinCoupon;
					break;
				case ProductType.Premium:
					couponCount = user.premiumPetSpinCoupon;
					break;
				default:
					couponCount = 0;
					break;
			}

			Product product;
			SharedData.instance.products.TryGetValue(GetProductId(), out product);
			spinProduct = product;

			Transform coupon = transform.Find("Coupon");
			Transform price = transform.Find("Price");
			coupon.gameObject.SetActive(couponCount > 0);
			coupon.Find("Count").GetComponent<UILabel>().text = couponCount.ToString();
			price.gameObject.SetActive(couponCount == 0);
			price.Find("Label").GetComponent<UILabel>().text = spinProduct != null ? spinProduct.salePrice.ToString() : string.Empty;
		}

		private string GetProductId()
		{
			switch (autoProductType)
			{
				case ProductType.Normal: return "TP002";
				case ProductType.Premium: return "TP001";
				case ProductType.SuperPremium: return "TP005";
				case ProductType.Premium6: return "TP012";
				case ProductType.Costume: return "TP015";
				default: return "TP017";
			}
		}

		void OnClick()
		{
			SoundManager.instance.PlaySound("input_common");
			if (onPress != null)
			{
				onPress(this);
			}
		}
	}
}
