/*
 * Holds one shop product: its ids, purchase method and group, shop type, price fields under
 * several suffixes, discount and bonus rates, and goods amounts, including a bundled goods type, a
 * costume and an extra goods list. Every value is stored as given; nothing here computes a price
 * or an amount from another field.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class Product
	{
		public List<Goods> additionalGoodsList;

		public string targetId;

		public string productId
		{
			get;
			set;
		}

		public PurchaseMethod purchaseMethod
		{
			get;
			set;
		}

		public ProductGroup productGroup
		{
			get;
			set;
		}

		public int shopType
		{
			get;
			set;
		}

		/// <summary>
		/// Only the original prices have Ios variants, while the sale prices keep one field per
		/// suffix.
		/// </summary>
		public double originalPrice
		{
			get;
			set;
		}

		public double originalPriceYen
		{
			get;
			set;
		}

		public double originalPriceDollar
		{
			get;
			set;
		}

		public double originalPriceTwd
		{
			get;
			set;
		}

		public double originalPriceYenIos
		{
			get;
			set;
		}

		public double originalPriceDollarIos
		{
			get;
			set;
		}

		public double originalPriceTwdIos
		{
			get;
			set;
		}

		public double originalPriceMMR
		{
			get;
			set;
		}

		public double salePrice
		{
			get;
			set;
		}

		public double salePriceYen
		{
			get;
			set;
		}

		public double salePriceDollar
		{
			get;
			set;
		}

		public double salePriceTwd
		{
			get;
			set;
		}

		public double salePriceMMR
		{
			get;
			set;
		}

		/// <summary>
		/// The discount and bonus rates are stored integers; they are not worked out from the
		/// original and sale prices here.
		/// </summary>
		public int discountRate
		{
			get;
			set;
		}

		public int bonusRate
		{
			get;
			set;
		}

		public GoodsType goodsType
		{
			get;
			set;
		}

		/// <summary>
		/// The total, paid, free, bonus and original amounts are independent fields, and no sum
		/// between them is enforced.
		/// </summary>
		public int totalGoodsAmount
		{
			get;
			set;
		}

		public int goodsPaidAmount
		{
			get;
			set;
		}

		public int goodsFreeAmount
		{
			get;
			set;
		}

		public int bonusAmount
		{
			get;
			set;
		}

		public GoodsType bundleGoodsType
		{
			get;
			set;
		}

		public int bundleGoodsAmount
		{
			get;
			set;
		}

		public string iapProductId
		{
			get;
			set;
		}

		public int originalGoodsAmount
		{
			get;
			set;
		}

		public string bundleCostumeId
		{
			get;
			set;
		}

		public bool promotionApplied
		{
			get;
			set;
		}
	}
}
