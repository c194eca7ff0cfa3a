/*
 * Shows a reward box popup. ShowBox activates the object and stores the result goods type, amount
 * and close callback. It then picks the closed and opened box sprites from the reward type, fills
 * preview icons from any random goods list, sets the result icon and plays the "appear" animation.
 * A click on the box disables its collider and plays "pop". ChangeResultItemName builds its text
 * from the values ShowBox stored. Close hides the clear object and runs the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenletia.Quest;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.Quest
{
	public class RewardBoxAnimation : MonoBehaviour
	{
		public UISprite			resultItemSprite;
		public UILabel			resultItemName;

		public GameObject		box;
		public UISprite[]		rewardItem;
		public GameObject		clear;
		
		UISprite				closeBoxSprite;
		UISprite				openBoxSprite;
		Animator				animator;
		RewardType				rewardType;
		GoodsType				goodsType;
		/// <summary>
		/// Starts at 1, so result text built before any ShowBox call reads an amount of 1.
		/// </summary>
		int						goodsAmount = 1;

		Action					onClose;

		public void ShowBox(RewardType resultRewardType,  GoodsType resultGoodsType, int resultGoodsAmount, RandomGoods randomGoods, Action onClose)
		{
			gameObject.SetActive(true);
			animator = GetComponent<Animator>();
			rewardType = resultRewardType;
			goodsType = resultGoodsType;
			goodsAmount = resultGoodsAmount;
			this.onClose = onClose;

			List<Goods> showGoodsList = null;
			if(randomGoods != null) {
				showGoodsList = randomGoods.goodsList;
			}

			// The sprites are set only when both children are found; if either is missing, the box
			// keeps its prefab sprites for every reward type.
			if(null != box.transform.Find("ClosedBox") && null != box.transform.Find("OpendBox"))
			{
				UISprite closedBox = box.transform.Find("ClosedBox").GetComponent<UISprite>();
				UISprite openedBox = box.transform.Find("OpendBox").GetComponent<UISprite>();

				if(rewardType == RewardType.MYSTERIOUS_RANDOMBOX)
				{
					closedBox.spriteName = "rd_box_b_01";
					openedBox.spriteName = "rd_box_b_02";
				}
				else if(rewardType == RewardType.HIDDEN_RANDOMBOX)
				{
					closedBox.spriteName = "rd_box_c_01";
					openedBox.spriteName = "rd_box_c_02";
				}
				else if(rewardType == RewardType.QUEST_REWARD_BOX4)
				{
					closedBox.spriteName = "rd_box_e_01";
					openedBox.spriteName = "rd_box_e_02";
				}
				else if(rewardType == RewardType.QUEST_REWARD_BOX5)
				{
					closedBox.spriteName = "rd_box_f_01";
					openedBox.spriteName = "rd_box_f_02";
				}
				else
				{
					closedBox.spriteName = "rd_box_dia_01";
					openedBox.spriteName = "rd_box_dia_02";
				}
			}

			if(showGoodsList != null && rewardItem != null)
			{
				// Goods fill the rewardItem slots in order and stop at the slot count. For
				// example, 5 goods with 3 slots shows the first 3. Slots beyond the goods count
				// keep their earlier icons.
				for(int i = 0; i < showGoodsList.Count; i++)
				{
					if(i >= rewardItem.Length)
					{
						break;
					}
					
					ItemManager.SetItemIcon(rewardItem[i],showGoodsList[i].goodsType);
				}
			}
			ItemManager.SetItemIcon(resultItemSprite, goodsType);

			// Without an Animator the box still activates and gets its icons, but no appear
			// animation plays.
			if(null != animator)
			{
				animator.Play("appear");
			}
		}

		public void ChangeResultItemName()
		{
			// The item name key is built from the numeric goods type, for example
			// "Text.Item.12.Name" for value 12. The format receives the "Got" text, the item name
			// and the amount, in that order.
			resultItemName.text = string.Format(ScriptLocalization.Get("Text.RandomBox.Result.Description"), ScriptLocalization.Get("Text.RandomBox.Got"), ScriptLocalization.Get("Text.Item." + (int)goodsType + ".Name"), goodsAmount);
		}

		void OnClickBox()
		{
			// The collider is turned off before "pop" starts, so a second click cannot restart the
			// animation.
			box.GetComponent<BoxCollider>().enabled = false;
			animator.Play("pop");
		}

		public void OnPlaySound(int soundNo)
		{
			// Only 1, 2 and 3 map to sounds; any other number plays nothing.
			switch(soundNo)
			{
			case 1:
				SoundManager.instance.PlaySound("box_open");
				break;
			case 2:
				SoundManager.instance.PlaySound("box_getitem");
				break;
			case 3:
				SoundManager.instance.PlaySound("box_ready");
				break;
			}
		}
		
		void Close()
		{
			// The clear object is hidden first, then the callback given to ShowBox runs if one was
			// passed.
			clear.SetActive(false);
			if(onClose != null) 
			{
				onClose();
			}
		}
	}
}
