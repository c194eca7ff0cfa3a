/*
 * Drives one pre-stage item toggle on the stage-ready screen. Initialize resolves child widgets,
 * builds a fixed item descriptor, and gives the UIOnOff HasItem as its on/off check and
 * statusChanged as its change callback. HasItem lets a change through when the player owns the
 * item or a free event or pass covers it. Otherwise it shows a one-time tutorial or opens the
 * purchase layer, whose action turns the toggle on. Coroutines keep free-pass countdowns, the
 * flashing FREE badge and the equip/buy buttons in step with remaining seconds held in LocalInfo
 * and SharedData.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.World;
using Zenletia.Game;

public class EquipItemButton : MonoBehaviour
{
	private GoodsType equipItemType;
	private UIOnOff onOff;
	private int equipItemCount;
	/// <summary>
	/// Descriptor from GetEquipItemInfo; null for unsupported types, which keeps the button
	/// disabled and makes GoodsType report BEG.
	/// </summary>
	private StageReadyItem readyItem;
	/// <summary>
	/// Product lists keyed by the descriptor's itemTypeKey: HasItem passes the matching list to the
	/// purchase layer, and SetEquipItemEvent scans it for a promotion badge.
	/// </summary>
	private Dictionary<string, List<Product>> productMap;
	private StageReadyLayer parentLayer;
	private UILabel itemOpenStage;
	private GameObject itemCountObject;
	private UILabel itemCountLabel;
	private UISprite itemCountFrame;
	private GameObject offButtonText;
	private UILabel offButtonFreeRemain;
	private GameObject equipItemEvent;
	private UISprite equipItemFreeEvent;
	public Action onSelectChanged;

	/// <summary>
	/// Both Initialize and SetDisabled call this, so SetDisabled also works on a button that was
	/// never initialized. "disabled/OpenStage" and "off/buy_button" may be missing, in which case
	/// their fields stay null. Every other path must exist because its result is dereferenced
	/// directly.
	/// </summary>
	void GetObjectRef()
	{
		Transform openStageTransform = this.transform.Find("disabled/OpenStage");
		if (openStageTransform) {
			this.itemOpenStage = openStageTransform.GetComponent<UILabel>();
		}
		this.itemCountObject = this.transform.Find("amount").gameObject;
		this.itemCountLabel = this.itemCountObject.transform.Find("Count").GetComponent<UILabel>();
		this.itemCountFrame = this.itemCountObject.transform.Find("Frame").GetComponent<UISprite>();

		this.onOff = this.GetComponent<UIOnOff>();
		this.offButtonText = this.transform.Find("off/label").gameObject;
		this.offButtonFreeRemain = this.transform.Find ("off/FreeRemain").GetComponent<UILabel>();
		this.equipItemEvent = this.transform.Find("Event").gameObject;
		this.equipItemFreeEvent = this.transform.Find ("FreeEvent").GetComponent<UISprite>();

		this.equipButton = transform.Find ("off/button").gameObject;
		Transform t_buyButton = this.transform.Find("off/buy_button");
		if (null != t_buyButton) {
			this.buyButton = t_buyButton.gameObject;
		}
	}

	/// <summary>
	/// True only for blinking-speed types while a free pass has seconds left or the free event
	/// runs; false otherwise.
	/// </summary>
	public bool isAutoEquip {
		get;
		private set;
	}

	/// <summary>
	/// Must run before the button is used. The button is enabled only outside beginner mode, for a
	/// type with a descriptor, and once activeStage reaches openStage. Every descriptor here has
	/// openStage 9, so activeStage 8 leaves the button disabled and showing the open-stage text.
	/// </summary>
	public void Initialize(GoodsType itemType, Dictionary<string, List<Product>> productMap, StageReadyLayer parentLayer)
	{
		GetObjectRef ();

		this.equipItemType = itemType;
		this.productMap = productMap;
		this.parentLayer = parentLayer;
		this.readyItem = GetEquipItemInfo(this.equipItemType);

		bool enabled = !MapData.instance.GetIsBeginner() && readyItem != null && readyItem.openStage <= LocalInfo.instance.User.activeStage;
		onOff.SetEnabled(enabled);
		onOff.checkTurnOnOff = HasItem;
		onOff.statusChanged = statusChanged;
		isAutoEquip = false;

		if (enabled) {
			itemCountObject.SetActive(true);
			this.SetEquipItemEvent ();
			switch (equipItemType) {
			case GoodsType.BLINKING_SPEED_1H_FREE_PASS:
			case GoodsType.BLINKING_SPEED_2H_FREE_PASS:
			case GoodsType.BLINKING_SPEED_3H_FREE_PASS:
				// For blinking-speed items, the free event hides the timer label under "on" and
				// shows the "equipped" marker instead.
				this.isAutoEquip = LocalInfo.instance.User.blinkingSpeedFreePassRemainSec > 0 || SharedData.instance.isBlinkingSpeedFreeEvent;
				this.SelectButton ();
				Transform label = this.transform.Find ("on/label");
				if (null != label) {
					label.gameObject.SetActive(!SharedData.instance.isBlinkingSpeedFreeEvent);
				}
				Transform equiped = this.transform.Find("on/equipped");
				if (null != equiped) {
					equiped.gameObject.SetActive(SharedData.instance.isBlinkingSpeedFreeEvent);
				}
				break;
			}
		} else {
			SetDisabled();
		}
		UpdateItemCount();
	}

	/// <summary>
	/// Shows the equip button and its label while a blinking-speed free pass has seconds left or
	/// the free event runs, and shows the buy button otherwise. The label is touched only when the
	/// equip button exists.
	/// </summary>
	void SelectButton(){
		bool hasFreeItem = LocalInfo.instance.User.blinkingSpeedFreePassRemainSec > 0 || SharedData.instance.isBlinkingSpeedFreeEvent;
		if (null != this.equipButton) {
			this.equipButton.SetActive (hasFreeItem);
			if (null != this.offButtonText) {
				this.offButtonText.SetActive(hasFreeItem);
			}
		}
			
		if (null != this.buyButton) {
			this.buyButton.SetActive(!hasFreeItem);
		}
	}

	/// <summary>
	/// A throwing lookup counts as zero owned; the count is clamped to 0–999 after delta is
	/// applied. Owning 1 while equipped (delta -1) shows 0, and owning 0 under a free pass also
	/// shows 0. The frame sprite follows digit count: 150 uses "prep_owns_02", 42 "prep_owns_03"
	/// and 7 "prep_owns_01".
	/// </summary>
	private void UpdateItemCount(int delta = 0)
	{
        try {
            this.equipItemCount = LocalInfo.instance.User.GetOwnItemCount((int)this.equipItemType);
        } catch {
            this.equipItemCount = 0;
        }
		this.equipItemCount += delta;
		this.equipItemCount = Mathf.Min(999, this.equipItemCount);
		this.equipItemCount = Mathf.Max(0, this.equipItemCount);
		this.itemCountLabel.text = this.equipItemCount.ToString();
		if (this.equipItemCount >= 100) {
			this.itemCountFrame.spriteName = "prep_owns_02";
		} else if (this.equipItemCount >= 10) {
			this.itemCountFrame.spriteName = "prep_owns_03";
		} else {
			this.itemCountFrame.spriteName = "prep_owns_01";
		}
		this.itemCountFrame.MakePixelPerfect();
	}

	/// <summary>
	/// Outside Grand Prix, the lock label reads the no-use text for beginners and the formatted
	/// openStage otherwise. The toggle is then disabled, and the count, promotion badge and FREE
	/// badge are hidden.
	/// </summary>
	public void SetDisabled()
	{
		GetObjectRef ();

		if (this.itemOpenStage != null && (!ZenleTiaUtils.IsGrandPrix ())) {
			if (MapData.instance.GetIsBeginner ()) {
				this.itemOpenStage.text = ScriptLocalization.Get ("Text.Stage.Ready.NoUse");
			} else {
				this.itemOpenStage.text = string.Format (ScriptLocalization.Get ("Text.Stage.Ready.OpenStage"), this.readyItem.openStage);
			}
		}
		this.onOff.SetEnabled(false);
		this.itemCountObject.SetActive(false);
		this.equipItemEvent.SetActive (false);
		this.equipItemFreeEvent.gameObject.SetActive (false);
	}

	public bool IsOn {
		get {
			return this.onOff.IsOn;
		}
	}

	public bool IsEnabled {
		get {
			return this.onOff.IsEnabled;
		}
	}

	/// <summary>
	/// For blinking-speed types the descriptor keeps the requested type, so all three report
	/// distinct values; BEG is the fallback when there is no descriptor.
	/// </summary>
	public GoodsType GoodsType {
		get {
			return this.readyItem != null ? (GoodsType)this.readyItem.goodsType : GoodsType.BEG;
		}
	}
		
	/// <summary>
	/// Equipping previews use of one item by showing one fewer, and unequipping restores the real
	/// count. For blinking-speed items, turning on starts the countdown display and stops the
	/// expiry watcher; turning off does the reverse. Coroutines are started by name because Unity's
	/// StopCoroutine(string) stops only coroutines that were started by name.
	/// </summary>
	private void statusChanged(bool isOn)
	{
		if (isOn) {
			UpdateItemCount(-1);
		} else {
			UpdateItemCount();
		}
		if (this.onSelectChanged != null) {
			this.onSelectChanged ();
		}
			
		switch (equipItemType) {
		case GoodsType.BLINKING_SPEED_1H_FREE_PASS:
		case GoodsType.BLINKING_SPEED_2H_FREE_PASS:
		case GoodsType.BLINKING_SPEED_3H_FREE_PASS:
			if (isOn) {
				StartCoroutine ("BlinkingSpeedTimer");
				StopCoroutine ("ButtonStatusChecker");
			} else {
				StopCoroutine ("BlinkingSpeedTimer");
				StartCoroutine ("ButtonStatusChecker");
			}
			break;
		}
	}

	/// <summary>
	/// Runs while the blinking toggle is off. It polls every frame until the free-pass seconds
	/// reach zero, then lets SelectButton swap the equip button for the buy button.
	/// </summary>
	IEnumerator ButtonStatusChecker(){
		while (true) {
			TimeSpan time = TimeSpan.FromSeconds (LocalInfo.instance.User.blinkingSpeedFreePassRemainSec);
			if (time.TotalSeconds <= 0) {
				break;
			}
			yield return null;
		}
		SelectButton ();
	}

	/// <summary>
	/// Refreshes the pass label every frame. An hour or more shows hours and minutes (5400 s gives
	/// "01H 30M"); less shows minutes and seconds (125 s gives "02:05").
	/// </summary>
	IEnumerator BlinkingSpeedTimer()
	{
		UILabel label = transform.Find ("on/label").GetComponent<UILabel>();
		GameObject gameObjTimeLabel = label.gameObject;
		GameObject gameObj = transform.Find ("on/equipped").gameObject;
		while (true) {
			TimeSpan time = TimeSpan.FromSeconds (LocalInfo.instance.User.blinkingSpeedFreePassRemainSec);
			string dateFormat = string.Empty;
			if(1 <= time.TotalHours){
				dateFormat = string.Format ("{0:00}H {1:00}M", time.Hours, time.Minutes);
			}else{
				dateFormat = string.Format ("{0:00}:{1:00}", time.Minutes, time.Seconds);
			}
			label.text = dateFormat;
			bool timeOver = time.TotalSeconds <= 0;

			// Under the free event, expiry swaps the timer label for the "equipped" marker and
			// FREE badge, and the item stays on. Without the event, expiry force-turns the toggle
			// off. In both cases the loop then ends.
			if (SharedData.instance.isBlinkingSpeedFreeEvent) {
				gameObjTimeLabel.SetActive(!timeOver);
				gameObj.SetActive (timeOver);
				switch (equipItemType) {
				case GoodsType.BLINKING_SPEED_1H_FREE_PASS:
				case GoodsType.BLINKING_SPEED_2H_FREE_PASS:
				case GoodsType.BLINKING_SPEED_3H_FREE_PASS:
					this.equipItemFreeEvent.gameObject.SetActive (timeOver);
					break;
				}
			}

			if (timeOver) {
				if (!SharedData.instance.isBlinkingSpeedFreeEvent) {
					this.onOff.ForciblyTurnOff ();
				}
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Shows nothing if the item is locked, has no product list, is owned, or a free offer applies.
	/// Otherwise it opens the tutorial or shop, with isNoItems passed on to the purchase layer.
	/// </summary>
	public void ShowBuyItem() {
		this.HasItem (true, true);
	}

	private bool HasItem(bool on)
	{
		return this.HasItem (on, false);
	}

	/// <summary>
	/// Turning on is refused while the item is locked, and a missing product list refuses either
	/// way. With stock, any change is allowed except turning a blinking-speed item off while its
	/// free pass has seconds left. Without stock, an active free event or pass allows the change;
	/// otherwise the request is refused and the tutorial or purchase layer is shown instead.
	/// </summary>
	private bool HasItem(bool on, bool isNoItems)
	{
		bool isNotOpen = on && (this.readyItem == null || this.readyItem.openStage > LocalInfo.instance.User.activeStage);
		if (isNotOpen) {
			return false;
		}
		
		// check item price
		List<Product> priceMap = this.productMap.ContainsKey(this.readyItem.itemTypeKey) ? this.productMap[this.readyItem.itemTypeKey] : null;
		if (priceMap == null) {
			return false;
		}
		
		// check has item
		int itemCount = LocalInfo.instance.User.GetOwnItemCount((int)this.equipItemType);
		if (itemCount <= 0) {
			// Same free conditions as SetEquipItemEvent, except that blinking-speed items here
			// also count a free pass with seconds left, not only the event.
			if ((equipItemType == GoodsType.PLUS3SEC_ITEM && SharedData.instance.plus3SecEvent != null &&
				SharedData.instance.plus3SecEvent.active && SharedData.instance.plus3SecEvent.remainSeconds > 0) ||
				(equipItemType == GoodsType.AUTO_HINT_ITEM && SharedData.instance.autoHintEvent != null &&
					SharedData.instance.autoHintEvent.active && SharedData.instance.autoHintEvent.remainSeconds > 0) ||
				(equipItemType == GoodsType.PLUS3SEC_ITEM && SharedData.instance.plus3SecItem30MinFreePass > 0) ||
				(equipItemType == GoodsType.AUTO_HINT_ITEM && SharedData.instance.autoHintItem30MinFreePass > 0) ||
				((GoodsType.BLINKING_SPEED_1H_FREE_PASS.Equals(equipItemType) ||
					GoodsType.BLINKING_SPEED_2H_FREE_PASS.Equals(equipItemType) ||
					GoodsType.BLINKING_SPEED_3H_FREE_PASS.Equals(equipItemType))
					&& (LocalInfo.instance.User.blinkingSpeedFreePassRemainSec > 0 ||
						SharedData.instance.isBlinkingSpeedFreeEvent))) {
				return true; 
			} else {
				// Before any blinking-speed purchase, the tutorial shows instead of the shop, so
				// the player must tap again to reach it. Touch and music stay suspended until the
				// completion callback marks the tutorial seen.
				if (!ZenleTiaUtils.IsShowedTutorial (TutorialType.BLINKING_SPEED_BOOST)) {
					if (GoodsType.BLINKING_SPEED_1H_FREE_PASS.Equals (equipItemType) ||
					    GoodsType.BLINKING_SPEED_2H_FREE_PASS.Equals (equipItemType) ||
					    GoodsType.BLINKING_SPEED_3H_FREE_PASS.Equals (equipItemType)) {
						SceneManager.instance.DisableTouchScreen ();

						GameObject go = AssetBundleManager.instance.LoadFrom<GameObject> ("ingame", "TutorialLayer", true);
						TutorialLayer layer = NGUITools.AddChild (UnityEngine.GameObject.Find ("UI Root/Layers").gameObject,
							                     go).GetComponent<TutorialLayer> ();
						SoundManager.instance.PauseBGM ();
						layer.GetComponent<UIPanel> ().sortingLayerName = "Layer" + 3;
						layer.ShowTutorial (TutorialType.BLINKING_SPEED_BOOST, () => {
							ZenleTiaUtils.SetShowedTutorial (TutorialType.BLINKING_SPEED_BOOST);
							SoundManager.instance.ResumeBGM ();
							SceneManager.instance.EnableTouchScreen ();
						});
						return false;
					}
				}
				// The action in the argument array turns the toggle on and, for blinking-speed
				// items, calls SetBlinkingItemTimer; isNoItems is the last argument.
				SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, new object[] { this.readyItem, priceMap, this.parentLayer, null,
					new Action (() => {
						this.onOff.On();
						switch (equipItemType) {
						case GoodsType.BLINKING_SPEED_1H_FREE_PASS:
						case GoodsType.BLINKING_SPEED_2H_FREE_PASS:
						case GoodsType.BLINKING_SPEED_3H_FREE_PASS:
							SharedData.instance.SetBlinkingItemTimer ();
							break;
						}
					}), isNoItems }, null);
			}
			return false;
		} 

		if (!on) {
			switch (equipItemType) {
			case GoodsType.BLINKING_SPEED_1H_FREE_PASS:
			case GoodsType.BLINKING_SPEED_2H_FREE_PASS:
			case GoodsType.BLINKING_SPEED_3H_FREE_PASS:
				return LocalInfo.instance.User.blinkingSpeedFreePassRemainSec <= 0;
			}
		}
		return true;
	}

	/// <summary>
	/// Under a free event or 30-minute pass, the count and promotion badge are hidden and the
	/// flashing FREE badge is shown. Blinking-speed items show it only once their own pass has no
	/// seconds left. Otherwise the product list is scanned for a promotion, and it must contain
	/// itemTypeKey.
	/// </summary>
	private void SetEquipItemEvent()
	{
		if ((equipItemType == GoodsType.PLUS3SEC_ITEM && SharedData.instance.plus3SecEvent != null && SharedData.instance.plus3SecEvent.active 
			&& SharedData.instance.plus3SecEvent.remainSeconds > 0) || 
			(equipItemType == GoodsType.AUTO_HINT_ITEM && SharedData.instance.autoHintEvent != null 
				&& SharedData.instance.autoHintEvent.active && SharedData.instance.autoHintEvent.remainSeconds > 0) ||
			(equipItemType == GoodsType.PLUS3SEC_ITEM && SharedData.instance.plus3SecItem30MinFreePass > 0) ||
			(equipItemType == GoodsType.AUTO_HINT_ITEM && SharedData.instance.autoHintItem30MinFreePass > 0) ||
			((GoodsType.BLINKING_SPEED_1H_FREE_PASS.Equals(equipItemType) ||
				GoodsType.BLINKING_SPEED_2H_FREE_PASS.Equals(equipItemType) ||
				GoodsType.BLINKING_SPEED_3H_FREE_PASS.Equals(equipItemType)) && SharedData.instance.isBlinkingSpeedFreeEvent)) {
			this.itemCountObject.SetActive(false);
			this.equipItemEvent.SetActive (false);

			var isFreeItem = false;
			switch (equipItemType) {
			case GoodsType.BLINKING_SPEED_1H_FREE_PASS:
			case GoodsType.BLINKING_SPEED_2H_FREE_PASS:
			case GoodsType.BLINKING_SPEED_3H_FREE_PASS:
				isFreeItem = LocalInfo.instance.User.blinkingSpeedFreePassRemainSec <= 0;
				break;
			default:
				isFreeItem = true;
				break;
			}
			this.equipItemFreeEvent.gameObject.SetActive (isFreeItem);
			StartCoroutine ("FlashEquipItemFreeEvent");

			// A 30-minute pass also equips an enabled toggle and replaces the off label with the
			// countdown kept by Update30MinFreePass.
			if ((equipItemType == GoodsType.PLUS3SEC_ITEM && SharedData.instance.plus3SecItem30MinFreePass > 0) ||
				(equipItemType == GoodsType.AUTO_HINT_ITEM && SharedData.instance.autoHintItem30MinFreePass > 0)) {
				if (this.onOff.IsEnabled) {
					onOff.On ();
				}
				this.offButtonText.SetActive (false);
				this.offButtonFreeRemain.gameObject.SetActive (true);
				StartCoroutine ("Update30MinFreePass");
			}
			return;
		}

		this.offButtonText.SetActive (true);
		this.itemCountObject.SetActive(true);
		this.offButtonFreeRemain.gameObject.SetActive(false);
		this.equipItemFreeEvent.gameObject.SetActive (false);

		// Precedence is BONUS over DISCOUNT over BUNDLE_ITEM: after a bonus product no later
		// product changes the type, and a discount replaces only bundle or none. discountRate
		// keeps the largest rate met; products with 10% and 30% bonus show "30%\nBONUS".
		int discountRate = 0;
		PRODUCT_PROMOTION_TYPE promotionType = PRODUCT_PROMOTION_TYPE.NONE;
		foreach (Product product in this.productMap[this.readyItem.itemTypeKey]) {
			if (product.bonusAmount != 0) {
				if (product.bonusRate > discountRate) {
					discountRate = product.bonusRate;
				}
				promotionType = PRODUCT_PROMOTION_TYPE.BONUS;
			} else if (product.discountRate != 0 && 
				(promotionType == PRODUCT_PROMOTION_TYPE.DISCOUNT || promotionType == PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM || promotionType
					== PRODUCT_PROMOTION_TYPE.NONE)) {
				if (product.discountRate > discountRate) {
					discountRate = product.discountRate;
				}
				promotionType = PRODUCT_PROMOTION_TYPE.DISCOUNT;
			} else if (product.bundleGoodsType != GoodsType.BEG) {
				if (promotionType == PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM || promotionType == PRODUCT_PROMOTION_TYPE.NONE) {
					promotionType = PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM;
				}
			}
		}
		switch (promotionType) {
		case PRODUCT_PROMOTION_TYPE.BONUS:
			this.equipItemEvent.SetActive (true);
			this.equipItemEvent.transform.Find ("Image").GetComponent<UISprite> ().spriteName = "prep_ev_ib_back";
			this.equipItemEvent.transform.Find ("Text").GetComponent<UILabel> ().text = string.Format ("{0}%\nBONUS", discountRate);
			break;
		case PRODUCT_PROMOTION_TYPE.DISCOUNT:
			this.equipItemEvent.SetActive (true);
			this.equipItemEvent.transform.Find ("Image").GetComponent<UISprite> ().spriteName = "prep_ev_of_back";
			this.equipItemEvent.transform.Find ("Text").GetComponent<UILabel> ().text = string.Format ("{0}%\nOFF", discountRate);
			break;
		case PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM:
			this.equipItemEvent.SetActive (true);
			this.equipItemEvent.transform.Find ("Image").GetComponent<UISprite> ().spriteName = "prep_ev_pb_back";
			this.equipItemEvent.transform.Find ("Text").GetComponent<UILabel> ().text = "ITEM\nBONUS";
			break;
		case PRODUCT_PROMOTION_TYPE.NONE:
			this.equipItemEvent.SetActive (false);
			break;
		}
	}

	/// <summary>
	/// Every half second, writes the pass's seconds as minutes:seconds, so 95 gives "01:35" and 0
	/// still shows "00:00". Below zero, it restores the count and off label, hides the countdown
	/// and FREE badge, and stops.
	/// </summary>
	IEnumerator Update30MinFreePass(){
		while (true) {
			if (equipItemType == GoodsType.PLUS3SEC_ITEM && SharedData.instance.plus3SecItem30MinFreePass > -1) {
				TimeSpan time = new TimeSpan(0, 0, SharedData.instance.plus3SecItem30MinFreePass);
				this.offButtonFreeRemain.text = string.Format ("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
			} else if (equipItemType == GoodsType.AUTO_HINT_ITEM && SharedData.instance.autoHintItem30MinFreePass > -1) {
				TimeSpan time = new TimeSpan(0, 0, SharedData.instance.autoHintItem30MinFreePass);
				this.offButtonFreeRemain.text = string.Format ("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
			} else {
				this.itemCountObject.SetActive (true);
				this.offButtonText.SetActive (true);
				this.offButtonFreeRemain.gameObject.SetActive (false);
				this.equipItemFreeEvent.gameObject.SetActive (false);
				break;
			}
			yield return new WaitForSeconds (0.5f);
		}
	}

	/// <summary>
	/// Alternates the FREE badge between two sprites every half second, with no exit condition.
	/// </summary>
	IEnumerator FlashEquipItemFreeEvent(){
		bool isOn = true;
		while (true) {
			if (isOn) {
				this.equipItemFreeEvent.spriteName = "world_free_img_02";
			} else {
				this.equipItemFreeEvent.spriteName = "world_free_img_03";
			}
			isOn = !isOn;
			yield return new WaitForSeconds (0.5f);
		}
	}

	/// <summary>
	/// Only these types get a descriptor, and itemTypeKey selects their product list. The three
	/// blinking-speed types share one descriptor that differs only in goodsType. Any other type
	/// returns null, which leaves the button disabled.
	/// </summary>
	private StageReadyItem GetEquipItemInfo(GoodsType itemType)
	{
		switch (itemType) {
		case GoodsType.EASY_ITEM:
			return new StageReadyItem() { goodsType = 32,
				smallIcon = "easymode_s", largeIcon = "easymode_l",
				title = "em_title",
				frame = "prep_hammer_ib",
				atlasName = "Item2Atlas",
				englishPositionX = -14,
				japanPositionX = -5, japanSpacingX = -2, itemTypeKey = "EASY", limit = -1, openStage = 9,
				titleAtlasLocalizationKey = "Atlas.World.Text02",
				descIconAtlasName = "WorldUI05Atlas",
				descIconSpriteName = "ui_itemshop_easymode_image_backimage"};
		case GoodsType.PLUS3SEC_ITEM:
			return new StageReadyItem() { goodsType = 36,
				smallIcon = "3sec_s", largeIcon = "3sec_l",
				title = "3sec_title",
				frame = "prep_hammer_ib",
				atlasName = "Item2Atlas",
				englishPositionX = -14,
				japanPositionX = -5, japanSpacingX = -2, itemTypeKey = "PLUS_3_SEC", limit = -1, openStage = 9,
				titleAtlasLocalizationKey = "Atlas.World.Text02",
				descIconAtlasName = "WorldUI05Atlas",
				descIconSpriteName = "ui_itemshop_3secplus_image_backimage"};
		case GoodsType.AUTO_HINT_ITEM:
			return new StageReadyItem() { goodsType = 41,
				smallIcon = "autohint_s", largeIcon = "autohint_l",
				title = "autohint_title",
				frame = "prep_hammer_ib",
				atlasName = "Item2Atlas",
				englishPositionX = -14,
				japanPositionX = -5, japanSpacingX = -2, itemTypeKey = "AUTO_HINT", limit = -1, openStage = 9,
				titleAtlasLocalizationKey = "Atlas.World.Text02",
				descIconAtlasName = "WorldUI05Atlas",
				descIconSpriteName = "autohint_ready_img"};
		case GoodsType.BLINKING_SPEED_1H_FREE_PASS:
		case GoodsType.BLINKING_SPEED_2H_FREE_PASS:
		case GoodsType.BLINKING_SPEED_3H_FREE_PASS:
			return new StageReadyItem() { goodsType = (int)itemType,
				smallIcon = "blinkingspeed_s", largeIcon = "blinkingspeed_l",
				title = "blinkingspeed_title",
				frame = "prep_hammer_ib",
				atlasName = "Item2Atlas",
				englishPositionX = -14,
				japanPositionX = -5, japanSpacingX = -2, itemTypeKey = "BLINKING", limit = -1, openStage = 9,
				titleAtlasLocalizationKey = "Atlas.World.Text02",
				descIconAtlasName = "WorldUI02Atlas",
				descIconSpriteName = "ui_itemshop_blinkingspeed_image_backimage"};
		default:
			return null;
		}
	}
		
	/// <summary>
	/// Filled by GetObjectRef and toggled by SelectButton; buyButton stays null when the child is
	/// absent.
	/// </summary>
	private GameObject equipButton;
	private GameObject buyButton;
}
