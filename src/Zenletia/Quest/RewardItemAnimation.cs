/*
 * Shows a single item reward. ShowItem activates the object, stores the close callback, corrects a
 * missing goods type for two coupon rewards, then fills the Icon, Desc and Amount children. Close
 * hides the clear object and runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Quest
{
	public class RewardItemAnimation : MonoBehaviour
	{
		public GameObject	clear;

		Action				onClose;
		
		public void ShowItem(RewardType rewardType, GoodsType goodsType, int goodsAmount, Action onClose)
		{
			gameObject.SetActive(true);
			this.onClose = onClose;

			// Not goodType 표시하도록 방어코드 삽입
			if(goodsType == GoodsType.NONE) 
			{
				if(rewardType == RewardType.PREMIUM_PET_SPIN_COUPON) 
				{
					goodsType = GoodsType.PREMIUM_PET_SPIN_COUPON;
					TLog.Log("goodsType is none... change to: ", rewardType.ToString());
				} 
				else if(rewardType == RewardType.RANDOMBOX_COSTUME_COUPON) 
				{
					goodsType = GoodsType.COSTUME_COUPON;
					TLog.Log("goodsType is none... change to: ", rewardType.ToString());
				}
				else 
				{	// nothing to do.
					TLog.LogWarning("goodsType is none... reward type: ", rewardType.ToString());
				}
			}
			ItemManager.SetItemIcon(transform.Find("Icon").GetComponent<UISprite>(), goodsType);
			// Runs after the icon is set, so the sprite takes the native size of the new image.
			transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();
			ItemManager.SetItemNameWithNewLine(transform.Find("Desc").GetComponent<UILabel>(), goodsType);
			// The amount is prefixed with "x", so 5 displays as "x5".
			transform.Find("Amount").GetComponent<UILabel>().text = "x" + goodsAmount.ToString();
		}
		
		void Close()
		{
			clear.SetActive(false);
			if(onClose != null) 
			{
				onClose();
			}
		}
	}
}
