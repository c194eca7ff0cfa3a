/*
 * Purchase dialogue for a treasure slot. It shows either the normal price or a before-and-after
 * discounted price under the OK button.
 */
using UnityEngine;

namespace Zenletia.Common
{
	public class DialoguePurchaseTreasureSlot : DialoguePurchaseSlot
	{	
		private GameObject _containerNormalPrice;
		private GameObject _containerDiscountedPrice;
		
		protected override void GetRefObject()
		{
			base.GetRefObject();
			
			_containerDiscountedPrice = transform.Find( "BtnOk/ContainerDiscountedPrice" ).gameObject;
			_containerNormalPrice = transform.Find( "BtnOk/ContainerNormalPrice" ).gameObject;
			
			// Both containers stay hidden until SetPrice picks one. SetPrice needs these
			// references, which are only assigned here.
			_containerDiscountedPrice.SetActive(false);
			_containerNormalPrice.SetActive(false);
		}
		
		public override void SetPrice( double priceOriginal, double priceSale )
		{
			// Prices are compared exactly: SetPrice(300, 300) shows one label, while SetPrice(300,
			// 240) fills both discounted labels.
			if( priceOriginal == priceSale )
			{
				_containerNormalPrice.SetActive(true);
				_containerDiscountedPrice.SetActive(false);
			
				_containerNormalPrice.transform.Find("LabelPriceBefore").GetComponent<UILabel>().text = priceOriginal.ToString();
			}
			else
			{
				_containerNormalPrice.SetActive(false);
				_containerDiscountedPrice.SetActive(true);
			
				_containerDiscountedPrice.transform.Find("LabelPriceBefore").GetComponent<UILabel>().text = priceOriginal.ToString();
				_containerDiscountedPrice.transform.Find("LabelPriceAfter").GetComponent<UILabel>().text = priceSale.ToString();
			}
		}
	}
}
