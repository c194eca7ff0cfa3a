/*
 * Draws one stage slot of the bonus-pack map and claims its reward. Awake caches the child
 * widgets. SetStageInfo hides them all, shows either a pet reward or a goods reward, and then
 * shows one state: Clear, the accept button, or the stage number. OnClickAccept claims through the
 * API, marks the slot received, calls OnAccept so the parent layer can refresh shared flags, and
 * shows a goods or pet result layer.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Common;

namespace Zenletia.World
{
	public class ZenleTiaBonusPackStage : MonoBehaviour
	{
		public delegate void CallBackOnAccept();

		GameObject _petInfo;
		UITexture _petInfoIcon;
		UISprite _petInfoGrade;
		GameObject _itemInfo;
		UISprite _itemInfoIcon;
		UILabel _itemInfoAmount;
		GameObject _stageNum;
		UILabel _stageNumText;
		GameObject _acceptButton;
		GameObject _clear;

		/// <summary>
		/// Set by SetStageInfo; the parent layer's Accept reads its receive and stage fields.
		/// </summary>
		public LevelItemResult levelItemResult;
		public CallBackOnAccept OnAccept;

		void Awake ()
		{
			Transform transform = this.transform;
			_petInfo = transform.Find("Pet").gameObject;
			_petInfoIcon = transform.Find("Pet/Icon").GetComponent<UITexture>();
			_petInfoGrade = transform.Find("Pet/Grade").GetComponent<UISprite>();
			_itemInfo = transform.Find("Item").gameObject;
			_itemInfoIcon = transform.Find("Item/Icon").GetComponent<UISprite>();
			_itemInfoAmount = transform.Find("Item/Amount").GetComponent<UILabel>();
			_stageNum = transform.Find("StageNum").gameObject;
			_stageNumText = transform.Find("StageNum/Text").GetComponent<UILabel>();
			_acceptButton = transform.Find("AcceptButton").gameObject;
			_clear = transform.Find("Clear").gameObject;
		}

		public void SetStageInfo(LevelItemResult levelItemResult, bool isPurchased)
		{
			// Everything is hidden first, so redrawing the same slot never leaves widgets from an
			// earlier state.
			_petInfo.SetActive(false);
			_itemInfo.SetActive(false);
			_stageNum.SetActive(false);
			_acceptButton.SetActive(false);
			_clear.SetActive(false);

			this.levelItemResult = levelItemResult;
			// A pet reward takes precedence over goods; any value above -1 counts as a pet id.
			if(this.levelItemResult.rewardPet > -1)
			{
				_petInfo.SetActive(true);
				Pet pet = PetInspector.instance.GetPetInfo(this.levelItemResult.rewardPet, true);
				if(pet != null)
				{
					_petInfoIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.petString);
					_petInfoGrade.spriteName = PetInspector.instance.GetGradeSpriteName(this.levelItemResult.rewardPet);
				}
			}
			else if(this.levelItemResult.rewardGoodsType != GoodsType.NONE)
			{
				_itemInfo.SetActive(true);
				ItemManager.SetItemIcon(_itemInfoIcon, this.levelItemResult.rewardGoodsType);
				if(this.levelItemResult.rewardGoodsType != GoodsType.NONE)
				{
					_itemInfoAmount.text = string.Format("x{0}", this.levelItemResult.rewardAmount);
				}
				else if(this.levelItemResult.rewardSubGoodsType != GoodsType.NONE)
				{
					_itemInfoAmount.text = string.Format("x{0}", this.levelItemResult.rewardSubAmount);
				}
				else
				{
					_itemInfoAmount.text = @"x1";
				}
			}

			// The precedence is received, then purchased and cleared, then stage number. For
			// example, stage 3 with maxClearedStage 5, purchased and not received, shows the
			// accept button.
			if(levelItemResult.receive == true)
			{
				_clear.SetActive(true);
			}
			else if(isPurchased == true)
			{
				if(this.levelItemResult.stage <= LocalInfo.instance.User.maxClearedStage)
				{
					_acceptButton.SetActive(true);
				}
				else
				{
					_stageNum.SetActive(true);
					_stageNumText.text = string.Format(ScriptLocalization.Get("Text.ZenleTiaBonusPack.StageNum"), this.levelItemResult.stage);
				}
			}
			else
			{
				_stageNum.SetActive(true);
				_stageNumText.text = string.Format(ScriptLocalization.Get("Text.ZenleTiaBonusPack.StageNum"), this.levelItemResult.stage);
			}
		}

		void OnClickAccept()
		{
			ClientEvents.SaveMoneyDataBeforeAction();

			Hashtable param = new Hashtable();
			// The server identifies the reward by its stage number.
			param.Add("stageNum", levelItemResult.stage);

			ApiRequest.ZenleTiaBonusPackAccept(param).Call(
				(result) => 
				{
					// Marked received before OnAccept runs, so the parent's Accept sees this stage
					// as claimed.
					levelItemResult.receive = true;
					_clear.SetActive(true);
					_acceptButton.SetActive(false);

					if(OnAccept != null)
					{
						OnAccept();
					}

					if(result.rewardResult.goodsList != null && result.rewardResult.goodsList.Count > 0)
					{
						Goods goods = new Goods();
						// The amount follows the same precedence as the slot display: main goods,
						// then sub goods, otherwise 1 coin.
						if(levelItemResult.rewardGoodsType != GoodsType.NONE)
						{
							goods.goodsType = levelItemResult.rewardGoodsType;
							goods.amount = levelItemResult.rewardAmount;
						}
						else if(levelItemResult.rewardSubGoodsType != GoodsType.NONE)
						{
							goods.goodsType = levelItemResult.rewardSubGoodsType;
							goods.amount = levelItemResult.rewardSubAmount;
						}
						else
						{
							goods.goodsType = GoodsType.COIN;
							goods.amount = 1;
						}
						SceneManager.instance.ShowLayer("ItemResultLayer", SceneManager.HidePrevLayerType.NONE, goods, null);

						// Only the goods path is logged; pet rewards go straight to the pet result
						// layer.
						SendGrowthyData(goods);
					}
					else if(result.rewardResult.petList != null && result.rewardResult.petList.Count > 0)
					{
						string sourceType = @"ZENLETIA_BONUS_PACK";
						System.Action<bool> callback = null;
						bool isPlayAnimation = true;
						SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.NONE, sourceType, result.rewardResult.petList, callback, isPlayAnimation, null, false);
					}
				},
				(errorType) =>
				{
					Zenletia.Support.Logger.Debug(errorType.ToString());
				});
		}

		void SendGrowthyData(Goods goods)
		{
			// The item id is derived from the goods type and sent with both the money and item log
			// calls under bonus-pack codes.
			string itemCode = ClientEvents.GetItemId(goods.goodsType);
			ClientEvents.SendGrowthyGetMoneyData(goods.goodsType, GrowthyCode.MONEY_CODE.G_BUY_BONUS_PACK, itemCode);
			ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.BUY_BONUS_PACK, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, itemCode, goods.amount, string.Empty);
		}
	}
}
