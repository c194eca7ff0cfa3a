/*
 * Renders one day cell of a login attendance event. Awake caches the child widgets. Init stores
 * the day index and claimed state, then calls SetDay. SetDay hides every reward display, shows the
 * one that fits the reward at that index in SharedData's attendance reward list, and picks the
 * matching island background.
 */
using System;
using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class LoginEventDayItem : MonoBehaviour
	{
		private UILabel title = null;
		private UISprite background = null;
		private GameObject lineActive = null;
		private GameObject item = null;
		private GameObject pet = null;
		private GameObject costume = null;
		private GameObject minimini = null;
		private GameObject complete = null;
		
		//データ
		private int index = 0;
		private bool isRewardComplete = false;
		
		private void Awake()
		{
			Transform target = transform;
			
			title = target.Find("Title").GetComponent<UILabel>();
			background = target.Find("Background").GetComponent<UISprite>();
			// Line/Active is optional, so it stays null when missing and every later use checks
			// for that.
			lineActive = target.Find("Line/Active") != null ? target.Find("Line/Active").gameObject : null;
			item = target.Find("Item").gameObject;
			pet = target.Find("Pet").gameObject;
			costume = target.Find("Costume").gameObject;
			minimini = target.Find("MiniMini").gameObject;
			complete = target.Find("Complete").gameObject;
		}
		
		public void Init(int index, bool isRewardComplete)
		{
			this.index = index;
			this.isRewardComplete = isRewardComplete;
			
			SetDay();
		}
		
		private void SetDay()
		{
			//プレイ中の背景非表示
			if (lineActive != null)
			{
				lineActive.SetActive(false);
			}
			item.SetActive(false);
			pet.SetActive(false);
			costume.SetActive(false);
			minimini.SetActive(false);
			
			//受取状態
			complete.SetActive(isRewardComplete);
			
			//タイトル
			title.text = string.Format(ScriptLocalization.Get("Text.LoginEvent.Days.Title"), index + 1);
			
			// The title shows index + 1, so index 0 reads as day 1. An index past the end of the
			// reward list gets only the last island background and no reward icon.
			if(index < SharedData.instance.checkAttendanceEventRewardList.Count)
			{
				UserCheckAttendanceReward reward = SharedData.instance.checkAttendanceEventRewardList[index];
				
				//プレイ中背景表示
				if(reward.isNowLocation && lineActive != null)
				{
					lineActive.SetActive(true);
				}
				
				//报酬のタイプによって設定
				if(reward.rewardGoods != null)
				{
					// A goodsType other than NONE means ordinary goods on island_0. MINI shows a
					// texture in the MiniMini slot; any other type shows an item sprite.
					if(reward.rewardGoods.goodsType != GoodsType.NONE)
					{
						background.spriteName = "LoginEvent_island_0";
						
						// 小雪人のみ
						if(reward.rewardGoods.goodsType == GoodsType.MINI)
						{
							minimini.SetActive(true);
							
							UITexture texture = minimini.transform.Find("Icon/Image").GetComponent<UITexture>();
							texture.mainTexture = ZenleTiaUtils.GetRewardGoodsMiniMiniTexture(reward.rewardGoods.targetId);
							
							UILabel count = minimini.transform.Find("Amount").GetComponent<UILabel>();
							count.text = string.Format("x{0}", reward.rewardGoods.amount);
						}
						else
						{
							item.SetActive(true);
							
							UISprite sprite = item.transform.Find("Icon/Image").GetComponent<UISprite>();
							ItemManager.SetItemIcon(sprite, reward.rewardGoods);
							
							UILabel count = item.transform.Find("Amount").GetComponent<UILabel>();
							count.text = string.Format("x{0}", reward.rewardGoods.amount);
						}
					}
					else
					{
						// With goodsType NONE, the reward is a pet when petId is 0 or above, and
						// otherwise a costume when costumeId is not ct_0. If neither holds, no
						// reward display is shown and the background keeps its previous sprite.
						if(reward.rewardGoods.petId > -1)
						{
							background.spriteName = "LoginEvent_island_1";
							pet.SetActive(true);
							
							Model.Pet petInfo = PetInspector.instance.GetPetInfo(reward.rewardGoods.petId, true);
							
							UITexture texture = pet.transform.Find("Icon/Image").GetComponent<UITexture>();
							texture.mainTexture = PetInspector.instance.GetTextureMedium(petInfo.petString);
							// MakePixelPerfect resizes the widget to the texture's own size, so
							// pet images of different sizes are not stretched.
							texture.MakePixelPerfect();
							
							UILabel count = pet.transform.Find("Amount").GetComponent<UILabel>();
							count.text = string.Format("x{0}", reward.rewardGoods.amount);
						}
						else if(reward.rewardGoods.costumeId != "ct_0")
						{
							background.spriteName = "LoginEvent_island_1";
							costume.SetActive(true);
							
							UITexture texture = costume.transform.Find("Icon/Image").GetComponent<UITexture>();
							texture.mainTexture = CostumeInspector.instance.GetCostumeTexture(reward.rewardGoods.costumeId);
							texture.MakePixelPerfect();
							
							UILabel count = costume.transform.Find("Amount").GetComponent<UILabel>();
							count.text = string.Format("x{0}", reward.rewardGoods.amount);
						}
					}
				}
			}
			// 最終日
			else
			{
				background.spriteName = "LoginEvent_island_2";
			}
			
			// The background is resized to the chosen sprite's native size after each change of
			// spriteName.
			background.MakePixelPerfect();
		}
	}
}
