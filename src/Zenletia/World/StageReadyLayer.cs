using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The stage-ready screen opened from the stage info: it shows the stage, the hearts and the
	/// equippable items (EquipItemButton), and Start spends a heart through ApiRequest.StartGame
	/// with the equipped items, keeps what the server answers for the game and goes to Ingame.
	/// Closing returns to the stage info.
	/// </summary>
	public class StageReadyLayer : LayerManager
	{
		/// <summary>
		/// The order matches the buttons Item1 to Item4. The blinking pass must stay last, because
		/// GetBlinkingButton takes the last button.
		/// </summary>
		private static readonly GoodsType[] EQUIP_ITEMS =
		{
			GoodsType.EASY_ITEM,
			GoodsType.PLUS3SEC_ITEM,
			GoodsType.AUTO_HINT_ITEM,
			GoodsType.BLINKING_SPEED_1H_FREE_PASS
		};

		private UILabel stageLabel;
		private UILabel heartLabel;
		private EquipItemButton[] equipItemButtons;
		private StageReadyUseHeart useHeart;

		private bool isStartClicked;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			isStartClicked = false;
			// Only the last four digits are shown, so stage 10025 shows "25".
			stageLabel.text = (SharedData.instance.stage % 10000).ToString();
			RefreshHeart();

			// A missing products map is treated as empty.
			Dictionary<string, List<Product>> productsMap = SharedData.instance.outplayProducts ?? new Dictionary<string, List<Product>>();
			for (int i = 0; i < equipItemButtons.Length; i++)
			{
				equipItemButtons[i].Initialize(EQUIP_ITEMS[i], productsMap, this);
				// An item auto-equipped by a running pass starts switched on.
				if (equipItemButtons[i].isAutoEquip && !equipItemButtons[i].IsOn)
					equipItemButtons[i].GetComponent<UIOnOff>().On();
			}

			SceneManager.instance.AttachMiniMiniLayer();
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			Transform ts = transform;
			stageLabel = ts.Find("Top/Stage/Text").GetComponent<UILabel>();
			heartLabel = ts.Find("Top/Heart/Count").GetComponent<UILabel>();
			equipItemButtons = new EquipItemButton[EQUIP_ITEMS.Length];
			for (int i = 0; i < EQUIP_ITEMS.Length; i++)
				equipItemButtons[i] = ts.Find("Top/Item/Item" + (i + 1)).GetComponent<EquipItemButton>();
			useHeart = ts.Find("UseHeart").GetComponent<StageReadyUseHeart>();
		}

		private void RefreshHeart()
		{
			heartLabel.text = LocalInfo.instance.User.totalHeart.ToString();
		}

		private bool HasHeart()
		{
			User user = LocalInfo.instance.User;
			// During a heart free pass the game can start with zero hearts.
			return user.heartFreePassPeriod || user.totalHeart > 0;
		}

		private bool IsEquipped(GoodsType goodsType)
		{
			foreach (EquipItemButton button in equipItemButtons)
			{
				// A button counts only when it is both enabled and switched on.
				if (button.IsEnabled && button.IsOn && button.GoodsType == goodsType)
					return true;
			}
			return false;
		}

		private EquipItemButton GetBlinkingButton()
		{
			return equipItemButtons[EQUIP_ITEMS.Length - 1];
		}

		/// <summary>
		/// Start button. Without a heart (and no free pass) the heart shop opens instead; a repeated
		/// tap is ignored while the request runs.
		/// </summary>
		void StartGame()
		{
			if (isStartClicked)
				return;

			if (!HasHeart())
			{
				// The shop opens on top of this screen, with RefreshHeart as its callback so the
				// count updates after a purchase. The start flag is not set, so Start can be
				// tapped again.
				SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, new object[] { ProductGroup.HEART, null, new Action(RefreshHeart) });
				return;
			}

			isStartClicked = true;
			ClientEvents.SaveMoneyDataBeforeAction();

			bool easy = IsEquipped(GoodsType.EASY_ITEM);
			bool plus3Sec = IsEquipped(GoodsType.PLUS3SEC_ITEM);
			bool autoHint = IsEquipped(GoodsType.AUTO_HINT_ITEM);
			EquipItemButton blinking = GetBlinkingButton();
			// The blinking item is found by position rather than by GoodsType, unlike the others.
			bool blinkingSpeed = blinking.IsEnabled && blinking.IsOn;

			Hashtable param = new Hashtable();
			param.Add("clientRandom", "crd123");
			param.Add("stageNum", SharedData.instance.stage);
			// bool.ToString gives "True" or "False", so it is lowercased to "true" or "false".
			param.Add("easyItem", easy.ToString().ToLower());
			param.Add("plus3SecItem", plus3Sec.ToString().ToLower());
			param.Add("autoHintItem", autoHint.ToString().ToLower());
			param.Add("blinkingSpeedItem", blinkingSpeed.ToString().ToLower());

			ApiRequest.StartGame(param).Call(
				(Result result) =>
				{
					GameStartResult start = result.gameStartResult;
					if (start != null)
					{
						SharedData.instance.gameKey = start.gameKey;
						SharedData.instance.isEnableTimeBlock = start.timeBlockEnable;
						SharedData.instance.ingameTreasureBoxType = start.treasureBoxType;
						SharedData.instance.difficultyRemovableBlocks = start.difficultyRemovableBlocks;
						SharedData.instance.masterNpcRemovablePairs = start.masterNpcRemovablePairs;
						// Server flags can only switch an item on, so an item the server used
						// counts as equipped even if it was off here. Auto hint has no such flag.
						easy |= start.usedEasyItem;
						plus3Sec |= start.usedPlus3SecItem;
						blinkingSpeed |= start.usedBlinkingSpeedItem;
					}
					// These are set even when gameStartResult is null, and then they come from the
					// local choices alone.
					SharedData.instance.gameStart_EasyItemEquipped = easy;
					SharedData.instance.gameStart_Plus3SecItemEquipped = plus3Sec;
					SharedData.instance.gameStart_AutoHintItemEquipped = autoHint;
					SharedData.instance.gameStart_BlinkingSpeedEquipped = blinkingSpeed;
					SharedData.instance.missionRankingMissions = result.missionRankingMissions;
					SharedData.instance.userBlockCollection = result.userBlockCollection;
					// What the board offers to buy during play and when the time runs out.
					SharedData.instance.inplayProducts = result.inplayProducts;
					SharedData.instance.timeExtendProducts = result.timeExtendProducts;

					RefreshHeart();
					StartCoroutine(GoToIngame());
				},
				(ApiErrorType apiErrorType) =>
				{
					// After an error Start and Close work again, and the heart count is not
					// refreshed.
					isStartClicked = false;
				});
		}

		private IEnumerator GoToIngame()
		{
			// Touch is disabled before the heart effect so nothing can be tapped during the effect
			// and the scene change.
			SceneManager.instance.DisableTouchScreen();
			yield return StartCoroutine(useHeart.PlayEffect());
			SceneManager.instance.RemoveMiniMiniLayer();
			SceneManager.instance.GoToScene("Ingame");
		}

		void OnClickClose()
		{
			// Close is ignored once Start was accepted, so the screen can't be left while the
			// request runs or the effect plays.
			if (isStartClicked)
				return;
			SceneManager.instance.RemoveMiniMiniLayer();
			SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.ONE, null, null);
		}
	}
}
