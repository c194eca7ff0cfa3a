/*
 * Runs a medal slot machine screen: it loads the slot's goods and the player's medal points from
 * the server, shows five reward cards drifting left in an endless loop, and runs a spin when
 * asked. Initialize stores the caller's optional medal label and callback, and GetMedalSlotInfo
 * fetches the data. Show then builds the cards and starts the idle drift through InitScrolling. A
 * spin runs GetReward, which calls the spin API and waits for both the response and a minimum
 * delay. RewardScroll then stops the strip on the won goods, and ShowWhiteDim leads into
 * ShowResult, which shows an item, pet or costume panel or opens a separate treasure layer. In BOX
 * mode each goods entry can be marked received, and a fresh set is fetched once every entry has
 * been received.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Menu;
using Zenletia.Inventory.PetShop;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// 메달슬롯 레이어.
	/// </summary>
	public class MedalSlotLayer : LayerManager
	{
		// - Class Inner
		private enum PurchaseResultType
		{
			/// <summary>
			/// Selects which result view ShowResult builds and which log category SendGrowthyData
			/// uses; RewardScroll sets it from whichever field of the purchase result matches a
			/// slot goods entry.
			/// </summary>
			ITEM,
			PET,
			COSTUME,
			TREASURE,
		}

		// - Const
		// * 보상항목 리스트 최대
		const int MEDAL_SLOT_REWARD_ITEM_COUNT = 5;

		// - Ref object
		// @ Panels
		UIPanel _rootPanel, _framePanel;

		// @ Sliding UI
		GameObject _zenletiaDeco;

		// @ MedalSlot Scrolling UI
		Transform _medalSlotScrolling;
		/// <summary>
		/// The one tween that moves the scroll container. Both the endless idle drift and the final
		/// stopping move reuse it by rewriting from, to, duration, curve and the finish callback,
		/// so any new use must clear onFinished first.
		/// </summary>
		TweenPosition _medalSlotScrollingTP;

		// @ MedalSlot Scroll Effects
		GameObject _medalSlotScrollEffect;
		UISprite _medalSlotScrollEffectImage;
		GameObject _medalSlotScrollEffectParticle;

		// @ MedalSlot Reward Item
		GameObject _medalSlotRewardItem;
		/// <summary>
		/// Holds the five card clones made in Show. Current() marks the card that has scrolled off
		/// to the left and is moved to the far right next; RewardScroll reuses the same clones by
		/// index.
		/// </summary>
		CircularList<GameObject> _medalSlotRewardItems = new CircularList<GameObject>();

		// @ MedalSlot Remain Medal Point
		UILabel _medalSlotRemainPoint;
		// @ MedalSlot Remain Time
		UILabel _medalSlotRemainTime;

		// @ Button Colliders
		BoxCollider[] _buttonColliders = new BoxCollider[3];

		// @ Spin Button
		GameObject _medalSpinButtonPrice;
		UILabel _medalSpinButtonPricePoint;
		GameObject _medalSpinButtonCoupon;
		UILabel _medalSpinButtonCouponAmount;

		// @ Result
		UIPanel _rewardResultPanel;
		// @ Item
		GameObject _rewardResultItemContainer;
		UISprite _rewardResultItemIcon;
		UILabel _rewardResultItemDescription;
		// @ Pet
		GameObject _rewardResultPetContainer;
		UITexture _rewardResultPetIcon;
		UILabel _rewardResultPetName;
		UISprite _rewardResultPetGrade;
		UILabel _rewardResultPetLevel;
		Animator _rewardResultPetAnimator;
		GameObject _rewardResultPetEffectRare;
		GameObject _rewardResultPetEffectNewPet;
		GameObject _rewardResultPetEffectNewPetText;
		GameObject _rewardResultPetEffectNewPetStar;
		GameObject _rewardResultPetEffectNewPetStar2;
		GameObject _rewardResultPetEffectNewPetHeart;
		GameObject _rewardResultPetEffectPowerUp;
		UITexture _rewardResultPetEffectPowerUpGainPetIcon;
		UILabel _rewardResultPetEffectPowerUpGainPetLevel;
		GameObject _rewardResultPetEffectPowerUpHeart;
		GameObject _rewardResultPetEffectPowerUpThinLight;
		PetSkillDescriptionPanel _rewardResultPetSkill;
		// @ Costume
		GameObject _rewardResultCostumeContainer;
		Animator _rewardResultCostumeInfo;
		UILabel _rewardResultCostumeInfoName;
		UIPanel _rewardResultCostumeInfoLevel;
		UILabel _rewardResultCostumeInfoLevelText;
		GameObject _rewardResultCostumeInfoSpine;
		Spine.Unity.SkeletonAnimation _rewardResultCostumeInfoSpineSkelAnim;
		GameObject _rewardResultCostumeLight;
		GameObject _rewardResultCostumeNewText;
		GameObject _rewardResultCostumePowerUpText;
		GameObject _rewardResultCostumeSkill;
		UILabel[] _rewardResultCostumeSkillDesc;

		// @ Frame
		TweenPosition _frameArrowTP;
		TweenRotation _frameArrowRT;
		/// <summary>
		/// Filled in GetRefObject from children named "0" to "28" under the Light node, so the
		/// prefab must have exactly that many lamps.
		/// </summary>
		GameObject[] _frameLights = new GameObject[29];
		GameObject _whiteDim;

		// @ Reset
		GameObject _reset;
		UILabel _resetCount;
		// @ Selected Reward Item
		UISprite _medalSlotRewardItemSelect;

		// - Static datas
		AnimationCurve _animationCurve;

		// - Datas
		// * medal slot reward goods
		CircularList<MedalPointRewardGoods> _medalPointGoods = new CircularList<MedalPointRewardGoods>();
		/// <summary>
		/// Spin product from the server; only its salePrice is read here, to show the spin cost and
		/// to check whether the player has enough medals.
		/// </summary>
		Product _product;
		int _medalPoint;
		int _medalPointResetCount;
		/// <summary>
		/// -1 means the costume skill label size has not been captured yet; _setOriginFontSize
		/// records it once, on the first costume result.
		/// </summary>
		int _originFontSize = -1;

		/// <summary>
		/// Target x of the scroll container during the idle drift. It drops by one card width at
		/// each step and RewardScroll sets it back to 0.
		/// </summary>
		float _medalSlotScrollPosX;
		/// <summary>
		/// Card spacing, taken from the card background width minus 2 in Show.
		/// </summary>
		float _medalSlotRewardItemWidth;

		// * medal slot reward purchase results
		PurchaseResult _purchaseResult;
		PurchaseResultType _purchaseResultType;
		/// <summary>
		/// Goods list from a BOX-mode spin response. It is held here and copied into
		/// _medalPointGoods only in InitScrolling, so RewardScroll matches the result against the
		/// list as it was before the spin.
		/// </summary>
		List<MedalPointRewardGoods> _resultMedalPointGoodsTemp;

		// - Medal Box Animation Variables
		GameObject receivedReward;
		// @ Medal Number
		UILabel medalAmount;
		// On Slot End Handling
		Action ingameCallback;
		/// <summary>
		/// Seconds between lamp toggles in TwinkleFrameLights: 0.5 while idle and 0.1 while
		/// spinning.
		/// </summary>
		float _twinkleDelay = 0.5f;
		/// <summary>
		/// Set at spin start, before the server consumes anything, so SendGrowthyData logs a coupon
		/// use only when a coupon was available for this spin.
		/// </summary>
		bool isUseCoupon = false;

		public MedalSlotLayer() {}

		/// <summary>
		/// param[0] is an optional UILabel that is kept in sync with the medal count after each
		/// spin, and param[1] is an optional Action run after each successful spin response. When
		/// param is non-null, both slots are indexed.
		/// </summary>
		public override void Initialize(object[] param)
		{
			if (param != null)
			{
				if (param[0] != null)
				{
					// @ Medal Number
					medalAmount = param[0] as UILabel;
				}

				if (param[1] != null)
				{
					// @ Slot End Handling
					ingameCallback = param[1] as Action;
				}
			}

			// The base setup runs before the server request, and the layer only becomes visible
			// when the response arrives and calls Show. A failed request closes the layer without
			// showing it.
			base.Initialize(param);

			GetMedalSlotInfo();
		}

		protected override void GetRefObject()
		{
			// Every path below must exist in the prefab: Find returns null for a missing child,
			// and the following .gameObject or GetComponent access then throws.
			Transform thisTransform = this.transform;

			// - Panels
			// @  Root Panel
			_rootPanel = this.gameObject.GetComponent<UIPanel>();
			// @  Medal Slot Panel
			_framePanel = thisTransform.Find("SlotMachine/Frame").GetComponent<UIPanel>();

			// - MedalSlot Layer
			// @ ZenleTia Deco
			_zenletiaDeco = thisTransform.Find("SlotMachine/Frame/medalslot_zenletia").gameObject;

			// - Medal Slot
			// @ Scrolling
			_medalSlotScrolling = thisTransform.Find("SlotMachine/Slot/Scroll");
			_medalSlotScrollingTP = thisTransform.Find("SlotMachine/Slot/Scroll").GetComponent<TweenPosition>();
			// @ ScrollEffect
			_medalSlotScrollEffect = thisTransform.Find("SlotMachine/Slot/ScrollEffect").gameObject;
			_medalSlotScrollEffectImage = thisTransform.Find("SlotMachine/Slot/ScrollEffect/Image").GetComponent<UISprite>();
			_medalSlotScrollEffectParticle = thisTransform.Find("SlotMachine/Slot/ScrollEffect/Particle").gameObject;
			// @ RewardItem
			_medalSlotRewardItem = thisTransform.Find("SlotMachine/Slot/RewardItem").gameObject;
			// @ Remain Point
			_medalSlotRemainPoint = thisTransform.Find("SlotMachine/Frame/MedalPanel/Amount").GetComponent<UILabel>();
			// @ Remain Time
			_medalSlotRemainTime = thisTransform.Find("SlotMachine/Frame/RemainTime").GetComponent<UILabel>();

			// - Button Colliders
			_buttonColliders[0] = thisTransform.Find("Top/Close").GetComponent<BoxCollider>();
			// The three colliders are Close, HowTo and Spin. SetActiveButtonColliers toggles them
			// together to block input while a spin plays.
			_buttonColliders[1] = thisTransform.Find("SlotMachine/Frame/HowTo").GetComponent<BoxCollider>();
			_buttonColliders[2] = thisTransform.Find("SlotMachine/BottomButton/Spin").GetComponent<BoxCollider>();


			// @ Spin Button Medal
			_medalSpinButtonPrice = thisTransform.Find("SlotMachine/BottomButton/Spin/Price").gameObject;
			_medalSpinButtonPricePoint = thisTransform.Find("SlotMachine/BottomButton/Spin/Price/Text").GetComponent<UILabel>();
			_medalSpinButtonCoupon = thisTransform.Find("SlotMachine/BottomButton/Spin/Coupon").gameObject;
			_medalSpinButtonCouponAmount = thisTransform.Find("SlotMachine/BottomButton/Spin/Coupon/Text").GetComponent<UILabel>();

			// - Result
			_rewardResultPanel = thisTransform.Find("Result").GetComponent<UIPanel>();
			// @ Item
			_rewardResultItemContainer = thisTransform.Find("Result/Item").gameObject;
			_rewardResultItemIcon = _rewardResultItemContainer.transform.Find("Icon").GetComponent<UISprite>();
			_rewardResultItemDescription = _rewardResultItemContainer.transform.Find("Description").GetComponent<UILabel>();
			// @ Pet
			_rewardResultPetContainer = thisTransform.Find("Result/Pet").gameObject;
			// The pet and costume result animators send frame events through
			// AnimationEventReceiver into OnAnimationTrigger, which drives the delayed level text
			// and the costume light.
			_rewardResultPetContainer.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += new AnimationEventReceiver.OnAnimationTriggerDelegate(OnAnimationTrigger);
			_rewardResultPetIcon = _rewardResultPetContainer.transform.Find("Pet/Icon").GetComponent<UITexture>();
			_rewardResultPetName = _rewardResultPetContainer.transform.Find("Name").GetComponent<UILabel>();
			_rewardResultPetGrade = _rewardResultPetContainer.transform.Find("Grade").GetComponent<UISprite>();
			_rewardResultPetLevel = _rewardResultPetContainer.transform.Find("Pet/Level").GetComponent<UILabel>();
			_rewardResultPetAnimator = _rewardResultPetContainer.GetComponent<Animator>();
			_rewardResultPetEffectRare = _rewardResultPetContainer.transform.Find("Effect/SpRare").gameObject;
			_rewardResultPetEffectNewPet = _rewardResultPetContainer.transform.Find("Effect/NewPet").gameObject;
			_rewardResultPetEffectNewPetText = _rewardResultPetContainer.transform.Find("Effect/NewPet/NewPetText").gameObject;
			_rewardResultPetEffectNewPetStar = _rewardResultPetContainer.transform.Find("Effect/NewPet/Star").gameObject;
			_rewardResultPetEffectNewPetStar2 = _rewardResultPetContainer.transform.Find("Effect/NewPet/Star2").gameObject;
			_rewardResultPetEffectNewPetHeart = _rewardResultPetContainer.transform.Find("Effect/NewPet/Heart").gameObject;
			_rewardResultPetEffectPowerUp = _rewardResultPetContainer.transform.Find("Effect/PowerUp").gameObject;
			_rewardResultPetEffectPowerUpGainPetIcon = _rewardResultPetContainer.transform.Find("Effect/PowerUp/GainPet/GainPetIcon").GetComponent<UITexture>();
			_rewardResultPetEffectPowerUpGainPetLevel = _rewardResultPetContainer.transform.Find("Effect/PowerUp/GainPet/GainPetLevel").GetComponent<UILabel>();
			_rewardResultPetEffectPowerUpHeart = _rewardResultPetContainer.transform.Find("Effect/PowerUp/Heart").gameObject;
			_rewardResultPetEffectPowerUpThinLight = _rewardResultPetContainer.transform.Find("Effect/PowerUp/ThinLight").gameObject;
			// The skill panel is added as a new component here instead of being fetched from the
			// prefab.
			_rewardResultPetSkill = _rewardResultPetContainer.transform.Find("Skill").gameObject.AddComponent<PetSkillDescriptionPanel>();
			// @ Costume
			_rewardResultCostumeContainer = thisTransform.Find("Result/Costume").gameObject;
			_rewardResultCostumeInfo = _rewardResultCostumeContainer.transform.Find("Info").GetComponent<Animator>();
			_rewardResultCostumeInfo.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += new AnimationEventReceiver.OnAnimationTriggerDelegate(OnAnimationTrigger);
			_rewardResultCostumeInfoName = _rewardResultCostumeInfo.transform.Find("Name").GetComponent<UILabel>();
			_rewardResultCostumeInfoLevel = _rewardResultCostumeInfo.transform.Find("Level").GetComponent<UIPanel>();
			_rewardResultCostumeInfoLevelText = _rewardResultCostumeInfo.transform.Find("Level/Text").GetComponent<UILabel>();
			_rewardResultCostumeInfoSpine = _rewardResultCostumeInfo.transform.Find("Spine").gameObject;
			_rewardResultCostumeLight = _rewardResultCostumeContainer.transform.Find("Light").gameObject;
			_rewardResultCostumeNewText = _rewardResultCostumeContainer.transform.Find("NewText").gameObject;
			_rewardResultCostumePowerUpText = _rewardResultCostumeContainer.transform.Find("PowerUpText").gameObject;
			_rewardResultCostumeSkill = _rewardResultCostumeContainer.transform.Find("Skill").gameObject;
			// Three skill description slots. This count limits how many costume effects ShowResult
			// can list.
			_rewardResultCostumeSkillDesc = new UILabel[3];
			_rewardResultCostumeSkillDesc[0] = _rewardResultCostumeSkill.transform.Find("Desc_1/Label").GetComponent<UILabel>();
			_rewardResultCostumeSkillDesc[1] = _rewardResultCostumeSkill.transform.Find("Desc_2/Label").GetComponent<UILabel>();
			_rewardResultCostumeSkillDesc[2] = _rewardResultCostumeSkill.transform.Find("Desc_3/Label").GetComponent<UILabel>();

			// @ Frame
			_frameArrowTP = thisTransform.Find("SlotMachine/Frame/Arrow").GetComponent<TweenPosition>();
			_frameArrowRT = thisTransform.Find("SlotMachine/Frame/Arrow").GetComponent<TweenRotation>();
			// Hiding the even indices leaves 15 lamps off and 14 on. TwinkleFrameLights flips
			// every lamp at once, so neighbouring lamps always alternate.
			for (int i = 0; i < _frameLights.Length; i++)
			{
				_frameLights[i] = thisTransform.Find("SlotMachine/Frame/Light/" + i).gameObject;
				if (i % 2 == 0)
				{
					_frameLights[i].SetActive(false);
				}
			}
			_whiteDim = thisTransform.Find("SlotMachine/Frame/WhiteDim").gameObject;

			// @ Reset
			_reset = thisTransform.Find("SlotMachine/Frame/Reset").gameObject;
			_resetCount = thisTransform.Find("SlotMachine/Frame/Reset/Count").GetComponent<UILabel>();

			// @ Sorting Frame, MedalSlot Panel
			_framePanel.depth = -1;
		}

		/// <summary>
		/// Hides the spin effects, both spin button variants, every result container and the dim
		/// layer. The RewardItem template stays inactive and only its clones made in Show are
		/// turned on.
		/// </summary>
		protected override void SetActiveStatus()
		{
			_medalSlotScrollEffect.SetActive(false);
			_medalSlotScrollEffectParticle.SetActive(false);
			_medalSlotRewardItem.SetActive(false);
			
			_medalSpinButtonPrice.SetActive(false);
			_medalSpinButtonCoupon.SetActive(false);
			
			_rewardResultPanel.gameObject.SetActive(false);
			_rewardResultItemContainer.SetActive(false);
			_rewardResultPetContainer.SetActive(false);
			_rewardResultCostumeContainer.SetActive(false);

			_whiteDim.SetActive(false);
		}

		/// <summary>
		/// Copies the product, medal points, reset count and goods from the response into fields,
		/// then calls Show; on error it logs and closes the layer.
		/// </summary>
		void GetMedalSlotInfo()
		{
			// @ Medal Slot Refresh
			ApiRequest.MedalSlot().Call(
				(Zenletia.Model.Result result) =>
				{
					_product = result.product;
					_medalPoint = result.medalPoint;
					_medalPointResetCount = result.medalPointResetCount;

					// The list is cleared before copying so a repeat call does not append
					// duplicate goods.
					if (_medalPointGoods != null) {
						_medalPointGoods.Clear();
						for (int i = 0; i < result.medalPointGoods.Count; i++) {
							_medalPointGoods.Add (result.medalPointGoods [i]);
						}
					}

					Show();
				},
				(errorType) => {
					Zenletia.Support.Logger.Debug(errorType.ToString());
					Close();
				});
		}

		void Show()
		{
			// The frame panel is set to -1 in GetRefObject and raised to 77 only once data has
			// arrived, which changes its draw order relative to the slot.
			_framePanel.depth = 77;

			// Clears the card list in case Show runs again; the clones are added again below.
			_medalSlotRewardItems.Clear();

			// Keeps the inspector's curve because IdleScrolling replaces it with a linear one, and
			// RewardScroll puts it back for the final stopping move.
			_animationCurve = _medalSlotScrollingTP.animationCurve;

			// Example: a background 150 wide gives a spacing of 148.
			_medalSlotRewardItemWidth = _medalSlotRewardItem.transform.Find("Background").GetComponent<UISprite>().width - 2;
			_medalSlotRemainPoint.text = _medalPoint.ToString();

			// A player who has any medal coupon sees the coupon count on the spin button;
			// otherwise the button shows the medal price.
			if (SingletonGameobject<LocalInfo>.instance.User.medalCoupon <= 0) {
				_medalSpinButtonPrice.SetActive (true);
				_medalSpinButtonCoupon.SetActive (false);
				_medalSpinButtonPricePoint.text = _product.salePrice.ToString();
			} else {
				_medalSpinButtonPrice.SetActive (false);
				_medalSpinButtonCoupon.SetActive (true);
				_medalSpinButtonCouponAmount.text = SingletonGameobject<LocalInfo>.instance.User.medalCoupon.ToString();
			}

			// The reset counter is shown only for the BOX event type, the only mode in which goods
			// are marked received and the set is refetched.
			if (SharedData.instance.medalPointEvent.medalPointType == MedalPointEvent.MedalPointType.BOX.ToString()) {
				_reset.SetActive (true);
				_resetCount.text = _medalPointResetCount.ToString ();
			} else {
				_reset.SetActive (false);
			}
			
			// The end timestamp is converted to a DateTime. English uses a formatted time string,
			// and other languages pass month, day, hour and minute as four separate format
			// arguments.
			DateTime temp =  SharedData.instance.medalPointEvent.end.JavaTimeStampToDateTime ();
			if (PlayerPrefs.GetString ("LANGUAGE") == SystemLanguage.English.ToString()) {
				_medalSlotRemainTime.text = string.Format (ScriptLocalization.Get ("Text.MedalSlot.EndDate"), temp.ToString("HH:mm, MMM dd"));
			} else {
				_medalSlotRemainTime.text = string.Format (ScriptLocalization.Get ("Text.MedalSlot.EndDate"), temp.Month, temp.Day, temp.Hour, temp.Minute);
			}

			// Started by name so it can run for the whole life of the layer; it loops forever.
			StartCoroutine("TwinkleFrameLights");

			// @ Scrolling Initilization
			for (int i = 0; i < MEDAL_SLOT_REWARD_ITEM_COUNT; i++)
			{
				// With a spacing of 148, the five clones sit at x = -148, 0, 148, 296 and 444, so
				// one card starts left of the centre slot.
				GameObject medalSlotRewardItemClone = NGUITools.AddChild(_medalSlotScrolling.gameObject, _medalSlotRewardItem);
				medalSlotRewardItemClone.SetActive(true);
				medalSlotRewardItemClone.transform.localPosition = new Vector3(-_medalSlotRewardItemWidth + i * _medalSlotRewardItemWidth, 0f, 0f);
				medalSlotRewardItemClone.name = "RewardItem" + i;
				_medalSlotRewardItems.Add(medalSlotRewardItemClone);
				// Each card takes the next goods entry, so the strip shows the goods in list
				// order.
				SetMedalSlotRewardItem(medalSlotRewardItemClone, _medalPointGoods.Next());
			}

			// @ Medal Slot Show
			Show(delegate ()
			{
				// The idle drift starts from the base Show callback instead of right away.
				InitScrolling();
			});
		}

		// - Medal Slot Reward Item Init
		void SetMedalSlotRewardItem(GameObject medalSlotRewardItem, MedalPointRewardGoods rewardGoods)
		{
			// The card prefab has one child per reward kind plus a Received overlay. All of them
			// are hidden first so a recycled card shows nothing from its previous goods.
			GameObject item = medalSlotRewardItem.transform.Find("Item").gameObject;
			GameObject pet = medalSlotRewardItem.transform.Find("Pet").gameObject;
			GameObject costume = medalSlotRewardItem.transform.Find("Costume").gameObject;
			GameObject treasure = medalSlotRewardItem.transform.Find("Treasure").gameObject;
			GameObject received = medalSlotRewardItem.transform.Find("Received").gameObject;

			item.SetActive(false);
			pet.SetActive(false);
			costume.SetActive(false);
			treasure.SetActive(false);
			received.SetActive(false);

			// Only one kind is shown, checked in this order: goodsType other than NONE, then petId
			// of 0 or more, then a costumeId other than "ct_0", then a non-empty treasureId. An
			// entry matching none of these leaves the card blank.
			if (rewardGoods.goodsType != GoodsType.NONE)
			{
				item.SetActive(true);
				ItemManager.SetItemIcon(item.transform.Find("Icon").GetComponent<UISprite>(), rewardGoods.goodsType);
				Transform amount = item.transform.Find("Amount");
				if (null != amount)
				{
					UILabel amountText = amount.GetComponent<UILabel>();
					if (null != amountText)
					{
						amountText.text = string.Format("x{0}", rewardGoods.amount);
					}
				}

			}
			else if (rewardGoods.petId > -1)
			{ 
				pet.SetActive(true);
				UITexture icon = pet.transform.Find("Icon").GetComponent<UITexture>();
				icon.mainTexture = PetInspector.instance.GetTextureMedium(PetInspector.instance.GetPetInfo(rewardGoods.petId, true).petString);
			}
			else if (rewardGoods.costumeId != "ct_0")
			{
				costume.SetActive(true);
				UITexture icon = costume.transform.Find("Icon").GetComponent<UITexture>();
				icon.mainTexture = CostumeInspector.instance.GetCostumeTexture(rewardGoods.costumeId);
			}
			else if (!string.IsNullOrEmpty(rewardGoods.treasureId))
			{
				treasure.SetActive(true);
				UITexture icon1 = treasure.transform.Find("Bg").GetComponent<UITexture>();
				UITexture icon2 = treasure.transform.Find("Icon").GetComponent<UITexture>();
				Treasure treasureData = TreasureInspector.instance.GetTreasureByID(rewardGoods.treasureId);
				icon1.mainTexture = TreasureInspector.instance.GetTextureFragmentBackground(treasureData.grade);
				icon1.MakePixelPerfect();
				// The treasure art is first set to its pixel size by MakePixelPerfect, then
				// shrunk: the background to 0.6 and the icon to 0.36.
				icon1.transform.localScale = new Vector3(0.6f, 0.6f, 1);
				icon2.mainTexture = TreasureInspector.instance.GetTextureLarge(rewardGoods.treasureId);
				icon2.MakePixelPerfect();
				icon2.transform.localScale = new Vector3(0.36f, 0.36f, 1);
			}
			else
			{
				// MedalPointRewardGoods 데이터 이상에 의한 발생
			}

			// The Received overlay is independent of the kind, so a received entry shows its icon
			// and the overlay together.
			if (rewardGoods.receive)
			{
				received.SetActive(true);
			}
		}

		/// <summary>
		/// Marks the card that RewardScroll stored as the won card; in non-BOX modes goods are
		/// never shown as received.
		/// </summary>
		void SetMedalSlotRewardItemReceived ()
		{
			if (SharedData.instance.medalPointEvent.medalPointType == MedalPointEvent.MedalPointType.BOX.ToString()) {
				receivedReward.transform.Find("Received").gameObject.SetActive (true);
			}
		}

		// - Scrolling Initilization
		void InitScrolling()
		{
			// The Select highlight exists only after a first spin has chosen a card. Its alpha is
			// cleared so the drift resumes with no card highlighted.
			if (null != _medalSlotRewardItemSelect)
			{
				_medalSlotRewardItemSelect.alpha = 0;
			}

			// In BOX mode after a spin, the held goods list replaces the current one. If every
			// entry is received, the slot data is fetched again to start a new set; otherwise, or
			// with no pending list, the idle drift simply resumes.
			if (SharedData.instance.medalPointEvent.medalPointType == MedalPointEvent.MedalPointType.BOX.ToString()) {
				if (_resultMedalPointGoodsTemp != null && _resultMedalPointGoodsTemp.Count > 0) {
					if (_medalPointGoods != null) {
						bool isAllReceived = true;
						_medalPointGoods.Clear ();
						for (int i = 0; i < _resultMedalPointGoodsTemp.Count; i++) {
							_medalPointGoods.Add (_resultMedalPointGoodsTemp [i]);
							// One unreceived entry is enough to make isAllReceived false, and
							// later entries cannot set it back.
							if (isAllReceived == true && _resultMedalPointGoodsTemp [i].receive == false) {
								isAllReceived = false;
							}
						}

						// Reset
						if (isAllReceived == true) {
							// This refetch updates the medal points and reset count labels as well
							// as the goods, and closes the layer on error, like GetMedalSlotInfo.
							ApiRequest.MedalSlot().Call(
								(Zenletia.Model.Result result) =>
								{
									_product = result.product;
									_medalPoint = result.medalPoint;
									_medalPointResetCount = result.medalPointResetCount;
									_medalSlotRemainPoint.text = _medalPoint.ToString();
									_resetCount.text = _medalPointResetCount.ToString();

									if (_medalPointGoods != null) {
										_medalPointGoods.Clear();
										for (int i = 0; i < result.medalPointGoods.Count; i++) {
											_medalPointGoods.Add (result.medalPointGoods [i]);
										}
									}

									// Every visible card is redrawn from the new list before the
									// drift restarts, so none keeps a received overlay from the
									// old set.
									for (int i = 0; i < _medalSlotRewardItems.Count; i++) {
										SetMedalSlotRewardItem(_medalSlotRewardItems[i], _medalPointGoods.Next());
									}

									IdleFrameArrow();
									IdleScrolling();
								},
								(errorType) => {
									Zenletia.Support.Logger.Debug(errorType.ToString());
									Close();
								});
						} else {
							IdleFrameArrow();
							IdleScrolling();
						}
					}

					// Cleared so the same pending list is not applied again the next time
					// InitScrolling runs.
					_resultMedalPointGoodsTemp = null;
				} else {
					IdleFrameArrow();
					IdleScrolling();
				}
			} else {
				IdleFrameArrow();
				IdleScrolling();
			}
		}

		/// <summary>
		/// Moves the strip one card width left over 2 seconds, then recycles the leftmost card and
		/// calls itself again from the finish callback, so the drift runs until GetReward clears
		/// the callback.
		/// </summary>
		void IdleScrolling()
		{
			// @ Item Roulette Scroll
			_medalSlotScrollingTP.ResetToBeginning();
			_medalSlotScrollingTP.from = new Vector3(_medalSlotScrollPosX, 0f, 0f);
			_medalSlotScrollPosX -= _medalSlotRewardItemWidth;
			_medalSlotScrollingTP.to = new Vector3(_medalSlotScrollPosX, 0f, 0f);
			_medalSlotScrollingTP.duration = 2f;
			// A linear curve keeps the drift at an even speed and avoids easing at each step.
			_medalSlotScrollingTP.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
			_medalSlotScrollingTP.SetOnFinished(delegate ()
			{
				_medalSlotScrollingTP.onFinished.Clear();
				GameObject temp = _medalSlotRewardItems.Current();
				// The card that left the view jumps five widths right. Example with a spacing of
				// 148: from -148 to 592, the end of the row, where it gets the next goods entry
				// before the current index advances.
				temp.transform.localPosition = new Vector3(temp.transform.localPosition.x + _medalSlotRewardItemWidth * 5, 0f, 0f);
				SetMedalSlotRewardItem(temp, _medalPointGoods.Next());
				_medalSlotRewardItems.Next();
				IdleScrolling();
			});
			_medalSlotScrollingTP.PlayForward();
		}

		// - Medal Slot Spin
		void MedalSlotSpin()
		{
			// The checks run in order: an event with no time left shows an end popup and closes
			// the layer, then a player with no coupon and fewer medals than salePrice gets a
			// shortage popup, and only then does the spin start.
			User user = SingletonGameobject<LocalInfo>.instance.User;

			if (SharedData.instance.medalPointEvent.remainSeconds <= 0) {
				string descText = ScriptLocalization.Get ("Text.MedalSlot.End.Alert");
				SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, descText, UIWidget.Pivot.Center, delegate () {
					Close ();
				});
			} else if (user.medalCoupon <= 0 && _medalPoint < _product.salePrice) {
				string descText = ScriptLocalization.Get ("Text.MedalLack");
				SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, descText, UIWidget.Pivot.Center);
			} else {
				// In BOX mode a spin is allowed only while at least one goods entry is still
				// unreceived; otherwise a no-reward popup is shown.
				if (SharedData.instance.medalPointEvent.medalPointType == MedalPointEvent.MedalPointType.BOX.ToString()) {
					bool isReceive = false;
					if (_medalPointGoods != null) {
						for (int i = 0; i < _medalPointGoods.Count; i++) {
							if (_medalPointGoods [i].receive == false) {
								isReceive = true;
								break;
							}
						}
					}

					if (isReceive == true) {
						StartCoroutine ("GetReward");
					} else {
						string descText = ScriptLocalization.Get ("Text.MedalSlot.NoReward");
						SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, descText, UIWidget.Pivot.Center);
					}
				} else {
					StartCoroutine ("GetReward");
				}
			}
		}

		/// <summary>
		/// Swaps the blur sprite between the 01 and 02 frames every 0.05 seconds, 20 swaps per
		/// second, until RewardScroll stops the coroutine by name.
		/// </summary>
		IEnumerator ShowScrollEffect()
		{
			bool index = true;
			while (true)
			{
				_medalSlotScrollEffectImage.spriteName = string.Format("medalslot_ef_item_0{0}", index ? 1 : 2);
				index = !index;
				yield return new WaitForSeconds(0.05f);
			}
		}

		/// <summary>
		/// Hides the real strip behind the spin effect, blocks the buttons, stops the idle drift by
		/// clearing its callback, and sends the spin request. It then waits at least 3 seconds and
		/// until the response arrives before calling RewardScroll.
		/// </summary>
		IEnumerator GetReward()
		{
			SoundManager.instance.PlaySound("medal_slot_start");
			SoundManager.instance.PlaySound("medal_slot_turn");

			isUseCoupon = SingletonGameobject<LocalInfo>.instance.User.medalCoupon > 0;

			bool isResponse = false;

			_medalSlotScrolling.gameObject.SetActive(false);
			_medalSlotScrollEffect.SetActive(true);
			SetActiveButtonColliers(false);

			// Without this clear, the idle drift's finish callback would keep recycling cards and
			// starting new tweens during the spin.
			_medalSlotScrollingTP.onFinished.Clear();
			ShakeFrameArrow();

			StartCoroutine("ShowScrollEffect");

			ClientEvents.SaveMoneyDataBeforeAction();

			Hashtable ht = new Hashtable ();
			// The product id sent depends on the event type: TP011 for BOX and TP008 otherwise.
			if (SharedData.instance.medalPointEvent.medalPointType == MedalPointEvent.MedalPointType.BOX.ToString()) {
				ht.Add ("productId", "TP011");
			}else{
				ht.Add ("productId", "TP008");
			}

			ApiRequest.MedalSlotSpin(ht).Call(
				(Zenletia.Model.Result result) =>
				{
					_medalPoint = result.medalPoint;
					_medalPointResetCount = result.medalPointResetCount;
					// Only the first purchase result is used; RewardScroll and ShowResult read
					// everything from this one entry.
					_purchaseResult = result.purchaseResults[0];
					if (SharedData.instance.medalPointEvent.medalPointType == MedalPointEvent.MedalPointType.BOX.ToString()) {
						// The updated list is only stored here; see _resultMedalPointGoodsTemp.
						_resultMedalPointGoodsTemp = result.medalPointGoods;
					}

					SharedData.instance.medalPointNew = result.medalPointNew;
					if (null != MenuManager.instance && null != MenuManager.instance.worldEventPop)
					{
						MenuManager.instance.worldEventPop.GetComponent<WorldMenuEventPop>().SetNewIcon();
					}

					if (SingletonGameobject<LocalInfo>.instance.User.medalCoupon <= 0) {
						_medalSpinButtonPrice.SetActive (true);
						_medalSpinButtonCoupon.SetActive (false);
						_medalSpinButtonPricePoint.text = _product.salePrice.ToString();
					} else {
						_medalSpinButtonPrice.SetActive (false);
						_medalSpinButtonCoupon.SetActive (true);
						_medalSpinButtonCouponAmount.text = SingletonGameobject<LocalInfo>.instance.User.medalCoupon.ToString();
					}

					_medalSlotRemainPoint.text = _medalPoint.ToString();
					_resetCount.text = _medalPointResetCount.ToString();
					if (medalAmount != null) {
						medalAmount.text = _medalPoint.ToString();
					}
					// The caller's callback runs as soon as the response has been applied, before
					// the stopping animation and the result are shown.
					if (null != ingameCallback) {
						ingameCallback ();
					}
					isResponse = true;
				},
				(errorType) => {
					Zenletia.Support.Logger.Debug(errorType.ToString());
					Close();
				});
			
			// Makes the spin effect last at least 3 seconds even on a fast response; isResponse is
			// set only in the success callback.
			yield return new WaitForSeconds(3f);
			while (!isResponse) yield return null;

			// Reward Scroll
			RewardScroll();
		}

		/// <summary>
		/// Finds the goods index that matches the purchase result, lays out the five cards so the
		/// won goods sits in card 1, and eases the strip half a card left with the saved curve. It
		/// then fades in the Select highlight and leads on to the white flash.
		/// </summary>
		void RewardScroll()
		{
			_medalSlotScrolling.gameObject.SetActive(true);
			_medalSlotScrollEffect.SetActive(false);
			_medalSlotScrollEffectParticle.SetActive(false);

			StopCoroutine("ShowScrollEffect");

			for (int i = 0; i < _medalPointGoods.Count; i++)
			{
				RewardGoods rewardGoods = _medalPointGoods[i];

				// Each goods entry is checked against item, then pet, then costume, then treasure,
				// and the first entry that matches any of them wins. If none matches, the goods
				// index and the result type keep their previous values.
				if (_purchaseResult.goodsType != GoodsType.NONE && _purchaseResult.goodsType == rewardGoods.goodsType)
				{
					_purchaseResultType = PurchaseResultType.ITEM;
					_medalPointGoods.SetIndex(i);
					break;
				}
				
				if (_purchaseResult.userPet != null && _purchaseResult.userPet.pet > -1 && _purchaseResult.userPet.pet == rewardGoods.petId)
				{
					_purchaseResultType = PurchaseResultType.PET;
					_medalPointGoods.SetIndex(i);
					break;
				}

				if (_purchaseResult.userCostume != null && _purchaseResult.userCostume.costumeId != "ct_0" && _purchaseResult.userCostume.costumeId == rewardGoods.costumeId)
				{
					_purchaseResultType = PurchaseResultType.COSTUME;
					_medalPointGoods.SetIndex(i);
					break;
				}

				if (_purchaseResult.treasurePieceResult != null && !string.IsNullOrEmpty(_purchaseResult.treasurePieceResult.treasureId) && _purchaseResult.treasurePieceResult.treasureId == rewardGoods.treasureId)
				{
					_purchaseResultType = PurchaseResultType.TREASURE;
					_medalPointGoods.SetIndex(i);
					break;
				}
			}

			// @ Item Roulette Scroll
			_medalSlotScrollPosX = 0;
			// The container and drift position start again from 0 so the card offsets below are
			// the same as when Show first placed them.
			_medalSlotScrolling.localPosition = Vector3.zero;
			_medalSlotRewardItems.SetIndex(0);
			for (int i = 0; i < MEDAL_SLOT_REWARD_ITEM_COUNT; i++)
			{
				_medalSlotRewardItems[i].transform.localPosition = new Vector3(-_medalSlotRewardItemWidth + i * _medalSlotRewardItemWidth, 0f, 0f);
				// Card 0 shows the entry before the won one, card 1 shows the won entry and keeps
				// the Select highlight and the receivedReward reference, and cards 2 to 4 show the
				// following entries.
				if (i == 0)
				{
					SetMedalSlotRewardItem(_medalSlotRewardItems[i], _medalPointGoods.PrevPeek());
				}
				else if (i == 1)
				{
					_medalSlotRewardItemSelect = _medalSlotRewardItems[i].transform.Find("Select").GetComponent<UISprite>();
					SetMedalSlotRewardItem(_medalSlotRewardItems[i], _medalPointGoods.Current());
					receivedReward = _medalSlotRewardItems[i];
				}
				else
				{
					SetMedalSlotRewardItem(_medalSlotRewardItems[i], _medalPointGoods.Next());
				}
			}

			_medalSlotScrollingTP.ResetToBeginning();
			_medalSlotScrollingTP.from = new Vector3(0f, 0f, 0f);
			// Example with a spacing of 148: the strip stops at x = -74 after 0.3 seconds.
			_medalSlotScrollingTP.to = new Vector3(-_medalSlotRewardItemWidth / 2, 0f, 0f);
			_medalSlotScrollingTP.duration = 0.3f;
			_medalSlotScrollingTP.animationCurve = _animationCurve;
			// The callback chain runs in order: the strip stops, the highlight alpha tween plays,
			// then the arrow returns to idle and the white flash starts.
			_medalSlotScrollingTP.SetOnFinished(delegate ()
			{
				_medalSlotScrollingTP.onFinished.Clear();
				TweenAlpha selectTP = _medalSlotRewardItemSelect.GetComponent<TweenAlpha>();
				selectTP.ResetToBeginning();
				selectTP.SetOnFinished(delegate () {
					IdleFrameArrow();
					ShowWhiteDim();
				});
				selectTP.PlayForward();
			});
			_medalSlotScrollingTP.PlayForward();

			SoundManager.instance.PlaySound("medal_slot_last");
		}

		/// <summary>
		/// Plays a sound and a white flash, fading and scaling; ShowResult runs when the alpha
		/// tween ends.
		/// </summary>
		void ShowWhiteDim()
		{
			SoundManager.instance.PlaySound("costume_capsule_get");
			_whiteDim.SetActive(true);
			TweenAlpha tp = _whiteDim.GetComponent<TweenAlpha>();
			tp.ResetToBeginning();
			tp.SetOnFinished(delegate () { ShowResult(); });
			tp.PlayForward();

			TweenScale st = _whiteDim.GetComponent<TweenScale>();
			st.ResetToBeginning();
			st.PlayForward();
		}

		/// <summary>
		/// Logs the reward first, then clears the flash, lets the buttons take input again and
		/// hides every result container, so only the one for this result type is shown.
		/// </summary>
		void ShowResult()
		{
			SendGrowthyData();

			_whiteDim.SetActive(false);
			SetActiveButtonColliers(true);

			_rewardResultItemContainer.SetActive(false);
			_rewardResultPetContainer.SetActive(false);
			_rewardResultCostumeContainer.SetActive(false);

			switch (_purchaseResultType)
			{
				case PurchaseResultType.ITEM:
					{
						// @ Result
						_rewardResultPanel.gameObject.SetActive(true);
					
						// @ Item Result
						_rewardResultItemContainer.SetActive(true);
						ItemManager.SetItemIcon(_rewardResultItemIcon, _purchaseResult.goodsType);
						_rewardResultItemDescription.text = string.Format(ScriptLocalization.Get("Text.RandomBox.Result.Description"), ScriptLocalization.Get("Text.RandomBox.Got"), ItemManager.GetItemName(_purchaseResult.goodsType), _purchaseResult.amount);
						SoundManager.instance.PlaySound("costume_capsule_item_b");
					}
					break;

				case PurchaseResultType.PET:
					{
						// @ Result
						_rewardResultPanel.gameObject.SetActive(true);
						
						// @ Pet Result
						_rewardResultPetContainer.SetActive(true);
						_rewardResultPetEffectNewPet.SetActive(false);
						_rewardResultPetEffectPowerUp.SetActive(false);

						// If the pet lookup returns null, no pet details are filled in and only
						// the final sound plays.
						Pet petInfo = PetInspector.instance.GetPetInfo(_purchaseResult.userPet.pet, true);
						if (null != petInfo)
						{
							_rewardResultPetGrade.spriteName = PetInspector.instance.GetGradeSpriteName(_purchaseResult.userPet.pet);
							_rewardResultPetName.text = ScriptLocalization.Get("Text.Pet." + petInfo.num + ".Name");
							_rewardResultPetIcon.mainTexture = PetInspector.instance.GetTextureLarge(petInfo.petString);
							_rewardResultPetIcon.MakePixelPerfect();
							if (petInfo.grade == PET_GRADE.PLATINUM)
							{
								_rewardResultPetEffectRare.SetActive(true);
							}
							else
							{
								_rewardResultPetEffectRare.SetActive(false);
							}

							// @ Get another PET
							if (_purchaseResult.userPet.level > 1)
							{
								SoundManager.instance.PlaySound("petspin_upgrade_pet_on");
								_rewardResultPetEffectPowerUp.SetActive(true);
								_rewardResultPetLevel.text = "Lv.1";
								_rewardResultPetEffectPowerUpGainPetLevel.text = string.Format("Lv.{0}", _purchaseResult.userPet.level - 1);
								_rewardResultPetEffectPowerUpGainPetIcon.mainTexture = _rewardResultPetIcon.mainTexture;
								_rewardResultPetAnimator.enabled = true;
								_rewardResultPetAnimator.Play("PetSpinPowerUp");
							}
							// @ NEW PET
							else
							{
								SoundManager.instance.PlaySound("petspin_new_pet_on");
								_rewardResultPetEffectNewPet.SetActive(true);
								_rewardResultPetEffectNewPetHeart.SetActive(true);
								_rewardResultPetLevel.text = string.Format("Lv.{0}", _purchaseResult.userPet.level);
								// A new TweenScale is added to the text on every pet result, and
								// the second star is turned on when it finishes.
								TweenScale scale = _rewardResultPetEffectNewPetText.AddComponent<TweenScale>();
								scale.from = new Vector3(2f, 2f, 1f);
								scale.to = Vector3.one;
								scale.duration = 0.9f;
								scale.method = UITweener.Method.BounceIn;
								EventDelegate.Set(scale.onFinished, delegate () {
									_rewardResultPetEffectNewPetStar2.SetActive(true);
								});
								scale.PlayForward();

								_rewardResultPetIcon.GetComponent<TweenScale>().PlayForward();
							}

							_rewardResultPetSkill.Init(petInfo.num, 3);	

							// Sound
							if (petInfo.grade == PET_GRADE.PLATINUM)
							{
								SoundManager.instance.PlaySound("result_global_ranking");
							}
							else
							{
								SoundManager.instance.PlaySound("summon_basic");
							}
						}
						SoundManager.instance.PlaySound("costume_capsule_item_a");
					}
					break;

				case PurchaseResultType.COSTUME:
					{
						// Destroy Prev Costume
						NGUITools.DestroyChildren (_rewardResultCostumeInfoSpine.transform);

						// @ Result
						_rewardResultPanel.gameObject.SetActive(true);

						// @ Costume Result 
						_rewardResultCostumeContainer.SetActive(true);

						_rewardResultCostumeInfoName.text = CostumeInspector.instance.GetCostumeNameString(_purchaseResult.userCostume.costumeId);
						// The spine is attached under the Info node after its old children are
						// destroyed above. If it is attached, the level panel copies its sorting
						// layer and order so the level is drawn in step with the spine.
						GameObject costumeSpine = CostumeInspector.instance.AttachCostumeSpine(_purchaseResult.userCostume.costumeId, _rewardResultCostumeInfoSpine, _rewardResultPanel);
						if (costumeSpine != null)
						{
							costumeSpine.transform.localPosition = new Vector3 (0f, -83f, 0f);

							MeshRenderer meshRender = costumeSpine.GetComponent<MeshRenderer>();
							_rewardResultCostumeInfoLevel.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(meshRender.sortingLayerName);
							_rewardResultCostumeInfoLevel.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(meshRender.sortingOrder);
							
							_rewardResultCostumeInfoLevelText.text = string.Format("Lv.{0}", _purchaseResult.userCostume.level);
						}
						else
						{
							_rewardResultCostumeInfoLevel.gameObject.SetActive(false);
						}

						// For a costume above level 1, the spine animation is paused and the Info
						// animator plays first; the EndCostumeSpineAnim event turns the spine back
						// on and shows the light.
						if (_purchaseResult.userCostume.level > 1)
						{
							// Reset SpineAnimation and Play Anim before
							_rewardResultCostumeInfoSpineSkelAnim = costumeSpine != null ? costumeSpine.GetComponent<Spine.Unity.SkeletonAnimation>() : null;
							if (_rewardResultCostumeInfoSpineSkelAnim != null)
							{
								_rewardResultCostumeInfoSpineSkelAnim.enabled = false;
							}
							_rewardResultCostumeInfo.enabled = true;

							_rewardResultCostumeNewText.SetActive(false);
							_rewardResultCostumePowerUpText.SetActive(true);
							TweenScale scale = _rewardResultCostumePowerUpText.AddComponent<TweenScale>();
							scale.from = new Vector3(2f, 2f, 1f);
							scale.to = Vector3.one;
							scale.duration = 0.9f;
							scale.method = UITweener.Method.BounceIn;
							scale.PlayForward();
						}
						else
						{
							_rewardResultCostumeNewText.SetActive(true);
							_rewardResultCostumePowerUpText.SetActive(false);
							_rewardResultCostumeLight.SetActive(true);
							TweenScale scale = _rewardResultCostumeNewText.AddComponent<TweenScale>();
							scale.from = new Vector3(2f, 2f, 1f);
							scale.to = Vector3.one;
							scale.duration = 0.9f;
							scale.method = UITweener.Method.BounceIn;
							scale.PlayForward();
						}

						// The base font size is captured once and restored here, because the
						// previous costume result may have shrunk the labels.
						_setOriginFontSize();
						_restoreFontSize();
						for( int i = 0; i < _rewardResultCostumeSkillDesc.Length; i++ ) {
							_rewardResultCostumeSkillDesc[i].text = string.Empty;
						}
						int boardIndex = 0;
						// Starts at the base size and drops to the smallest finalFontSize among
						// the filled labels.
						int minimumR2FontSize = _originFontSize;
						
						CostumeEffect effect = CostumeInspector.instance.GetCostumeEffect(_purchaseResult.userCostume.costumeId, _purchaseResult.userCostume.level);
						if( effect != null ) {
							// Login EXP, GOLD
							if (effect.loginGoods != null && effect.loginGoods.amount > 0) {
								string target = ScriptLocalization.Get("Text.Item."+((int)effect.loginGoods.goodsType)+".Name");
								_rewardResultCostumeSkillDesc[boardIndex].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill.LOGIN"), effect.loginVal, target, effect.loginGoods.amount);
								if( _rewardResultCostumeSkillDesc[boardIndex].finalFontSize < minimumR2FontSize ) {
									minimumR2FontSize = _rewardResultCostumeSkillDesc[boardIndex].finalFontSize;
								}
								boardIndex++;
							}
							
							// Stage Skill
							if (effect.stageSkillType != Costume.STAGE_SKILL_TYPE.NONE) {
								_rewardResultCostumeSkillDesc[boardIndex].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill." + effect.stageSkillType), effect.stageVal );
								if( _rewardResultCostumeSkillDesc[boardIndex].finalFontSize < minimumR2FontSize ) {
									minimumR2FontSize = _rewardResultCostumeSkillDesc[boardIndex].finalFontSize;
								}
								boardIndex++;
							}
							
							// Stage Skill
							if (effect.stageSkillType2 != Costume.STAGE_SKILL_TYPE.NONE) {
								_rewardResultCostumeSkillDesc[boardIndex].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill." + effect.stageSkillType2), effect.stageVal2 );
								if( _rewardResultCostumeSkillDesc[boardIndex].finalFontSize < minimumR2FontSize ) {
									minimumR2FontSize = _rewardResultCostumeSkillDesc[boardIndex].finalFontSize;
								}
								boardIndex++;
							}
							
							// The login line and up to two stage skill lines can fill all three
							// slots. The match skill is added only if a slot is left: for example,
							// with a login line and one stage skill, boardIndex is 2 and the match
							// skill goes into slot 2.
							if (effect.matchSkillType != Costume.MATCH_SKILL_TYPE.NONE && boardIndex < 3 ) {
								
								_rewardResultCostumeSkillDesc[boardIndex].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill." + effect.matchSkillType), effect.matchVal );
								if( _rewardResultCostumeSkillDesc[boardIndex].finalFontSize < minimumR2FontSize ) {
									minimumR2FontSize = _rewardResultCostumeSkillDesc[boardIndex].finalFontSize;
								}
							}
							
							// Every active label gets the same smallest size so the skill lines
							// look uniform.
							for( int i = 0; i < _rewardResultCostumeSkillDesc.Length; i++ ) {
								if( NGUITools.GetActive(_rewardResultCostumeSkillDesc[i]) ) {
									_rewardResultCostumeSkillDesc[i].fontSize = minimumR2FontSize;
								}
							}
						}
						
						SoundManager.instance.PlaySound("costume_capsule_item_a");
					}
					break;

				case PurchaseResultType.TREASURE:
					{
						// A treasure result opens TreasureResultLayer instead of the result panel,
						// and passes InitScrolling as the callback that restarts the drift.
						SceneManager.instance.ShowLayer("TreasureResultLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _purchaseResult.treasurePieceResult, (Action)delegate () { InitScrolling(); }, "MEDAL_SLOT_LAYER" });
					}
					break;
			}
		}

		/// <summary>
		/// Costume, item and pet results each set the category and id; any other type keeps
		/// category NONE, an empty id and amount 1. Only items use the server amount.
		/// </summary>
		void SendGrowthyData()
		{
			GrowthyCode.ITEM_CATEGORY itemCategory = GrowthyCode.ITEM_CATEGORY.NONE;
			string itemid = string.Empty;
			int amount = 1;

			switch (_purchaseResultType)
			{
				case PurchaseResultType.COSTUME:
					itemCategory = GrowthyCode.ITEM_CATEGORY.COSTUME;
					itemid = ClientEvents.GetCostumeId(_purchaseResult.userCostume.costumeId);
					break;
				case PurchaseResultType.ITEM:
					itemCategory = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
					itemid = ClientEvents.GetItemId(_purchaseResult.goodsType);
					amount = _purchaseResult.amount;
					break;
				case PurchaseResultType.PET:
					itemCategory = GrowthyCode.ITEM_CATEGORY.PET;
					itemid = ClientEvents.GetPetId(_purchaseResult.userPet.pet);
					break;
			}

			ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.GACHA_MEDAL_ITEM, itemCategory, itemid, amount, itemid);
			ClientEvents.SendGrowthyGetMoneyData(_purchaseResult.goodsType, GrowthyCode.MONEY_CODE.G_GACHA_MEDAL, itemid);

			// A coupon spin also logs the use of one medal coupon item with amount -1.
			if (isUseCoupon) {
				itemid = ClientEvents.GetItemId (GoodsType.RANDOMBOX_MEDAL_COUPON);
				ClientEvents.ItemLog (GrowthyCode.ITEM_CODE.USE_COUPON, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, itemid, -1, string.Empty);
			}
		}

		void ShowHowTo()
		{
			SceneManager.instance.ShowLayer("MedalSlotHowToLayer");
		}

		/// <summary>
		/// Returns to idle: slow lamp blinking, arrow rotation reset to zero, position bob on and
		/// the rotation tween off.
		/// </summary>
		void IdleFrameArrow()
		{
			_twinkleDelay = 0.5f;
			_frameArrowTP.transform.localRotation = Quaternion.Euler(Vector3.zero);
			_frameArrowTP.PlayForward();
			_frameArrowRT.enabled = false;
		}

		/// <summary>
		/// Spin state: fast lamp blinking, position bob stopped and rotation shake played.
		/// </summary>
		void ShakeFrameArrow()
		{
			_twinkleDelay = 0.1f;
			_frameArrowTP.enabled = false;
			_frameArrowRT.PlayForward();
		}

		/// <summary>
		/// Reads _twinkleDelay on every pass, so Idle/ShakeFrameArrow change the blink speed
		/// without restarting the coroutine.
		/// </summary>
		IEnumerator TwinkleFrameLights()
		{
			while (true)
			{
				for (int i = 0; i < _frameLights.Length; i++)
				{
					_frameLights[i].SetActive(!_frameLights[i].activeSelf);
				}
				yield return new WaitForSeconds(_twinkleDelay);
			}
		}

		void SetActiveButtonColliers(bool isActive)
		{
			for (int i = 0; i < _buttonColliders.Length; i++)
			{
				_buttonColliders[i].enabled = isActive;
			}
		}

		/// <summary>
		/// Called from the PowerUpPetLevel animation event to change the label from Lv.1 to the
		/// real level and replay its scale tween.
		/// </summary>
		void PowerUpPetLevel()
		{
			_rewardResultPetLevel.text = string.Format("Lv.{0}", _purchaseResult.userPet.level);
			_rewardResultPetLevel.GetComponent<TweenScale>().ResetToBeginning();
			_rewardResultPetLevel.GetComponent<TweenScale>().PlayForward();
		}

		// @ Back Stack and Animation Frame Event Process
		private void _setOriginFontSize() {
			// The first label's size is used as the base for all three labels.
			if( _originFontSize == -1 ) {
				_originFontSize = _rewardResultCostumeSkillDesc[0].fontSize;
			}
		}

		private void _restoreFontSize() {
			for( int i = 0; i < _rewardResultCostumeSkillDesc.Length; i++ ) {
				_rewardResultCostumeSkillDesc[i].fontSize = _originFontSize;
			}
		}

		/// <summary>
		/// Both result animators send events here. The string parameter must match one of the two
		/// cases; any other value is ignored.
		/// </summary>
		private void OnAnimationTrigger(AnimationEvent e)
		{
			switch (e.stringParameter)
			{
				case "EndCostumeSpineAnim":
					// Reset SpineAnimation
					if (_rewardResultCostumeInfoSpineSkelAnim != null)
					{
						_rewardResultCostumeInfoSpineSkelAnim.enabled = true;
					}
					_rewardResultCostumeLight.SetActive(true);
					break;

				case "PowerUpPetLevel":
					PowerUpPetLevel();
					break;
			}
		}

		// - Result Close
		void ResultClose()
		{
			// Marks the won card as received in BOX mode before InitScrolling, which may still
			// replace all the cards if the whole set has been received.
			_rewardResultPanel.gameObject.SetActive(false);
			SetMedalSlotRewardItemReceived ();

			InitScrolling();
		}

		// - Close
		void Close()
		{
			// Used on every error path and when the event has ended.
			SceneManager.instance.HideLayer();
		}
	}
}
