/*
 * Drives a popup that offers a five-stage bonus pack. Initialize starts a coroutine that requests
 * the store product list and polls for it. If none arrive, it closes with an unreachable-server
 * popup; otherwise it calls the bonus-pack API and waits for its event data before calling Show.
 * Show fills the description and either the price button or the done button. It also hands each
 * stage slot its LevelItemResult and wires the slot's OnAccept to Accept, which updates the shared
 * reward flags. OnClickBuy buys the first product and redraws the stages as purchased.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Menu;

namespace Zenletia.World
{
	public class ZenleTiaBonusPackLayer : WorldPopupLayer
	{
		/// <summary>
		/// Sets both the slot array size and the Stage1..Stage5 child names looked up.
		/// </summary>
		const int STAGES_COUNT = 5;
		UILabel _mapDesc;
		ZenleTiaBonusPackStage[] _zenletiaBonusPackStages = new ZenleTiaBonusPackStage[STAGES_COUNT];
		GameObject _buyButton;
		UILabel _buyButtonPrice;
		GameObject _doneButton;
		UILabel _buyDesc;
		UITexture _decoPet;

		LevelItemEvent _levelItemEvent;
		/// <summary>
		/// A null or empty list is treated by Show as already purchased.
		/// </summary>
		List<Product> _products;

		public ZenleTiaBonusPackLayer()
		{
		}

		public override void Initialize (object[] param)
		{
			base.Initialize(param);
			StartCoroutine(GetZenleTiaBonusPackInfo());
		}

		protected override void GetRefObject ()
		{
			Transform transform = this.transform;

			_mapDesc = transform.Find(@"Map/Desc2").GetComponent<UILabel>();
			for(int i=0; i<STAGES_COUNT; i++)
			{
				// Child names are one-based: i = 0 finds "Map/Stages/Stage1".
				_zenletiaBonusPackStages[i] = transform.Find(@"Map/Stages/Stage"+(i+1)).GetComponent<ZenleTiaBonusPackStage>();
			}
			_buyButton = transform.Find(@"BuyButton").gameObject;
			_buyButtonPrice = transform.Find(@"BuyButton/Price").GetComponent<UILabel>();
			_buyDesc = transform.Find(@"BuyDesc").GetComponent<UILabel>();
			_doneButton = transform.Find(@"DoneButton").gameObject;
			_decoPet = transform.Find(@"Background/Pet").GetComponent<UITexture>();
		}

		protected override void SetActiveStatus ()
		{
			_buyButton.SetActive(false);
			_buyDesc.gameObject.SetActive(false);
			_doneButton.SetActive(false);
		}

		IEnumerator GetZenleTiaBonusPackInfo()
		{
			SingletonGameobject<IAP>.instance.RequestProductList();
			SceneManager.instance.ShowLoading();
			// Counts loop passes, with a 0.1 s wait per pass. The pass where timer reaches 101
			// breaks before waiting, so the wait lasts about 100 × 0.1 = 10 s.
			int timer = 0;
			while(true)
			{
				timer++;
				if(SingletonGameobject<IAP>.instance.ProductCount > 0)
				{
					break;
				}
				if(timer > 100)
				{
					break;
				}
				yield return new WaitForSeconds(0.1f);
			}
			SceneManager.instance.HideLoading();

			// With still no products, this layer is hidden first and the error popup opens from
			// the hide callback.
			if(SingletonGameobject<IAP>.instance.ProductCount == 0)
			{
				SceneManager.instance.onPlayAnim = false;
				SceneManager.instance.HideLayer(() =>
				{
					string message = ScriptLocalization.Get("Text.ApiError.Unreachable");
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message);
				});
				yield break;
			}

			// Success stores the event and product list; an error closes the layer.
			ApiRequest.ZenleTiaBonusPack().Call(
				(result) => 
				{
					_levelItemEvent = result.levelItemEvent;
					_products = result.products;
				},
				(errorType) =>
				{
					Zenletia.Support.Logger.Debug(errorType.ToString());
					OnClickClose();
				}
			);

			// Show runs only after the success callback has set _levelItemEvent.
			while(_levelItemEvent == null)
			{
				yield return new WaitForSeconds(0.1f);
			}
			Show();
		}

		protected override void Show()
		{
			bool isPurchased = false;

			_mapDesc.text = string.Format(ScriptLocalization.Get("Text.ZenleTiaBonusPack.Desc2"), _levelItemEvent.allowStage);

			// A returned product means not yet bought; none means bought, which shows Done and
			// lets the stages offer Accept.
			if(_products != null && _products.Count > 0)
			{
				_buyButton.SetActive(true);
				_buyDesc.gameObject.SetActive(true);
				_buyButtonPrice.text = SingletonGameobject<IAP>.instance.GetPriceString(_products[0]);
				_buyDesc.text = string.Format(ScriptLocalization.Get("Text.ZenleTiaBonusPack.Buy.Desc"), _products[0].totalGoodsAmount);
			}
			else
			{
				_doneButton.SetActive(true);
				isPurchased = true;
			}

			if(_levelItemEvent.levelItemDetails != null && _levelItemEvent.levelItemDetails.Count > 0)
			{
				// Indexes the details by slot number, so it expects at least STAGES_COUNT entries.
				for(int i=0; i<_zenletiaBonusPackStages.Length; i++)
				{
					if(_levelItemEvent.levelItemDetails[i] != null)
					{
						_zenletiaBonusPackStages[i].SetStageInfo(_levelItemEvent.levelItemDetails[i], isPurchased);
						_zenletiaBonusPackStages[i].OnAccept = Accept;

						// Only the last detail entry's pet decorates the background; a rewardPet
						// of -1 means no pet.
						if(i == _levelItemEvent.levelItemDetails.Count-1
							&& _levelItemEvent.levelItemDetails[i].rewardPet > -1)
						{
							Pet pet = PetInspector.instance.GetPetInfo(_levelItemEvent.levelItemDetails[i].rewardPet, true);
							if(pet != null)
							{
								_decoPet.mainTexture = PetInspector.instance.GetTextureLarge(pet.petString);
							}
						}
					}
				}
			}

			base.Show();
		}

		/// <summary>
		/// Recomputes the shared reward-badge state after a stage is claimed.
		/// </summary>
		void Accept()
		{
			bool allAccepted = true;
			for(int i=0; i<_zenletiaBonusPackStages.Length; i++)
			{
				// A cleared stage (stage ≤ maxClearedStage) that is still unclaimed leaves the
				// flags untouched. For example, stage 2 cleared but not received returns here.
				if(!_zenletiaBonusPackStages[i].levelItemResult.receive
					&& _zenletiaBonusPackStages[i].levelItemResult.stage <= LocalInfo.instance.User.maxClearedStage)
				{
					return;
				}
				else if(!_zenletiaBonusPackStages[i].levelItemResult.receive)
				{
					allAccepted = false;
				}
			}

			// When every stage is received, the display entry is dropped; otherwise only its
			// new-reward mark is cleared.
			if(allAccepted == true)
			{
				SharedData.instance.levelItemDisplay = null;
			}
			else if(SharedData.instance.levelItemDisplay != null)
			{
				SharedData.instance.levelItemDisplay.newReward = false;
			}

			if(MenuManager.instance != null && MenuManager.instance.worldEventPop != null)
			{
				MenuManager.instance.worldEventPop.GetComponent<WorldMenuEventPop>().SetNewIcon();
			}
		}

		void OnClickBuy()
		{
			if(_products == null || _products.Count == 0)
			{
				return;
			}

			// Asks with a confirmation text. On success, the buy button is swapped for Done and
			// every slot is redrawn as purchased, which turns on Accept for cleared stages.
			CoinManager.instance.BuyProduct(_products[0], ScriptLocalization.Get("Text.ZenleTiaBonusPack.Buy.Question"),
				(results) =>
				{
					_buyButton.SetActive(false);
					_doneButton.SetActive(true);

					if(_levelItemEvent.levelItemDetails != null && _levelItemEvent.levelItemDetails.Count > 0)
					{
						for(int i=0; i<_zenletiaBonusPackStages.Length; i++)
						{
							if(_levelItemEvent.levelItemDetails[i] != null)
							{
								_zenletiaBonusPackStages[i].SetStageInfo(_levelItemEvent.levelItemDetails[i], true);
							}
						}
					}
				});
		}

		void OnClickClose()
		{
			Close();
		}
	}
}
