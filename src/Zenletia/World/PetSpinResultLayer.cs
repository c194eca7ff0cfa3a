/*
 * Shows the outcome of a pet spin in one of two views: a single-pet result with Ok and Retry
 * buttons, or a multi-pet super result that may add a bonus pet through an egg sequence.
 * Initialize unpacks six positional parameters and calls Show, which maps the product ID to shop
 * products, picks the view, displays the layer and logs the items gained. After that the flow is
 * event driven: the result animators and the egg-break and fail objects forward clip events to
 * OnAnimationTrigger, which dispatches on the event string, while other steps chain through tween
 * onFinished callbacks and Invoke timers named by string. Leaving reports to _onClose with true
 * for a retry and false otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;
using Zenletia.Inventory.PetShop;

namespace Zenletia.World
{
	/// <summary>
	/// GetRefObject caches every widget by hierarchy path, and most lookups go straight to
	/// .gameObject or GetComponent, so renaming or moving a child in the prefab fails with a
	/// NullReferenceException there rather than at use.
	/// </summary>
	public class PetSpinResultLayer : LayerManager
	{
		private GameObject _result;
		private I2.Loc.Localize _title;
		private GameObject _resultNewPet;
		private GameObject _newPetLabel;
		private GameObject _effectNewPetStar2;
		private GameObject _resultNewPetHeart;
		private GameObject _resultNewPetStar;
		private UISprite _grade;
		private UILabel _name;
		private UITexture _petIcon;
		private UILabel _petLevel;
		private PetSkillDescriptionPanel _panelSkills;
		private Animator _petAnimator;
		private GameObject _spRare;
		
		private GameObject _resultPowerUp;
		private UITexture _resultPowerUpGainPetIcon;
		private UILabel _resultPowerUpGainPetLevel;
		private GameObject _resultPowerUpHeart;
		private GameObject _resultPowerUpThinLight;
		private BoxCollider _retryButtonCollider;

		// 재도전 비용
		private GameObject _retryPrice;
		private GameObject _retryPriceNormal;
		private GameObject _retryPriceSale;
		private UILabel _retryNormalPrice;
		private UISprite _retrySaleIcon;
		private UISprite _retryProductIcon;
		private UILabel _retryOriginalPrice;
		private UILabel _retrySalePrice;
		// 쿠폰 재도전
		private GameObject _retryCoupon;
		private UISprite _retryCouponIcon;
		private UILabel _retryCouponText;

		// 고급 결과
		private const int SUPER_PREMIUM_PET_COUNT = 6;
		private const int SUPER_PREMIUM_PET_BONUS_COUNT = 1;

		private GameObject _superResult;
		/// <summary>
		/// Holds seven slots once GetRefObject has run: indices 0 to 5 are the regular slots and
		/// index 6 is the hidden bonus slot, so Count - 1 is the bonus slot and Count - 2 is the
		/// sixth regular slot.
		/// </summary>
		private List<GameObject> _superPetInfos = new List<GameObject>();
		private GameObject _superResultTitle;
		private UILabel _getPetDesc;
		private GameObject _superOkButton;

		// 고급 보너스 펫
		private GameObject _bonus;
		private GameObject _bonusDim;
		private Animator _bonusSpinAnim;
		private GameObject _bonusEgg;
		private GameObject _bonusEggLight;
		private GameObject _bonusEggIcon;
		private GameObject _bonusEggBreak;
		private GameObject _bonusFail;
		private GameObject _bonusPetText;
		private GameObject _bonusSorryText;
		// 보너스 펫 인포
		private GameObject _bonusPetInfo;
		private Animator _bonusPetInfoAnim;
		private UITexture _bonusPetInfoIcon;
		private UILabel _bonusPetInfoName;
		private UISprite _bonusPetInfoGrade;
		private UILabel _bonusPetInfoLevel;
		private GameObject _bonusPetInfoNewPet;
		private GameObject _bonusPetInfoNewPetText;
		private GameObject _bonusPetInfoPowerUp;
		private UITexture _bonusPetInfoPowerUpGainPetIcon;
		private UILabel _bonusPetInfoPowerUpGainPetLevel;
		private GameObject _bonusPetInfoRareIcon;
		
		// 보너스 우드 애니메이션
		private TweenRotation360 _wood1TR;
		private TweenRotation360 _wood2TR;

		private Product _originalProduct = null;
		/// <summary>
		/// Assigned only for the TP001 to TP004 family; the retry price display and the retry
		/// checks read it only under those same IDs.
		/// </summary>
		private Product _retryProduct = null;

		/// <summary>
		/// Show rewrites TP002 to TP003 and TP001 to TP004, so every later check, the logging and
		/// the retry popup see the retry ID rather than the ID that was passed in.
		/// </summary>
		private string _productID;
		/// <summary>
		/// Index 0 is the pet shown in the single result; in the super view index i fills slot i,
		/// and with seven entries the last one is the bonus pet.
		/// </summary>
		private List<UserPet> _gainUserPets;

		private GameObject okBtn;
		private GameObject retryBtn;

		/// <summary>
		/// When set, Show hides the retry button and moves the Ok button to the local origin.
		/// </summary>
		private bool isNoRetry;

		/// <summary>
		/// Parameter order is fixed: 0 product ID, 1 gained pets, 2 close callback, 3 no-retry
		/// flag, 4 reward pets, 5 coupon-used flag. A shorter array throws
		/// IndexOutOfRangeException, and a wrong type, or null for either bool, throws during the
		/// cast.
		/// </summary>
		public override void   Initialize( object[] param )
		{
			base.Initialize( param );

			_productID = (string)param[ 0 ];
			_gainUserPets = (List<UserPet>)param[ 1 ];
			_onClose = (Action<bool>)param[ 2 ];
			isNoRetry = (bool)param[ 3 ];
			_rewardPets = (List<RewardPet>)param [ 4 ];
			isUseCoupon = (bool)param [ 5 ];
			
			// Runs last, because Show and everything it triggers read the fields assigned just
			// above.
			Show();
		}
		
		protected override void GetRefObject()
		{
			_result = transform.Find( "Result" ).gameObject;
			_title = _result.transform.Find( "Congratulation/Text" ).GetComponent<I2.Loc.Localize>();
			_grade = _result.transform.Find("PetInfo/Grade").GetComponent<UISprite>();
			_name = _result.transform.Find("PetInfo/Name").GetComponent<UILabel>();
			_petIcon = _result.transform.Find("PetInfo/Pet/Icon").GetComponent<UITexture>();
			_petLevel = _result.transform.Find("PetInfo/Pet/Level").GetComponent<UILabel>();
			_resultNewPet = _result.transform.Find("PetInfo/Effect/NewPet").gameObject;
			_newPetLabel = _result.transform.Find("PetInfo/Effect/NewPet/NewPetText").gameObject;
			_effectNewPetStar2 = _result.transform.Find("PetInfo/Effect/NewPet/Star2").gameObject;
			_resultNewPetHeart = _result.transform.Find("PetInfo/Effect/NewPet/Heart").gameObject;
			_resultNewPetStar = _result.transform.Find("PetInfo/Effect/NewPet/Star").gameObject;
			_petAnimator = _result.transform.Find("PetInfo").GetComponent<Animator>();
			_spRare = _result.transform.Find("PetInfo/Effect/SpRare").gameObject;
			_resultPowerUp = _result.transform.Find("PetInfo/Effect/PowerUp").gameObject;
			_resultPowerUpGainPetIcon = _result.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetIcon").GetComponent<UITexture>();
			_resultPowerUpGainPetLevel = _result.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetLevel").GetComponent<UILabel>();
			_resultPowerUpHeart = _result.transform.Find("PetInfo/Effect/PowerUp/Heart").gameObject;
			_resultPowerUpThinLight = _result.transform.Find("PetInfo/Effect/PowerUp/ThinLight").gameObject;
			
			// One shared handler receives the events of all the clips, so the handler tells the
			// views apart by whether _superResult is active, not by which animator sent the event.
			_petAnimator.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;
			
			// The skill panel is attached here at runtime rather than authored in the prefab, so
			// SetPetInfo can call Init on it without any further lookup.
			_panelSkills = _result.transform.Find("Skill").gameObject.AddComponent<PetSkillDescriptionPanel>();
			
			_retryButtonCollider = _result.transform.Find("Button/Retry").GetComponent<BoxCollider>();
			_retryPrice = _result.transform.Find("Button/Retry/Price").gameObject;
			_retryProductIcon = _result.transform.Find("Button/Retry/Price/Icon").GetComponent<UISprite>();
			_retryPriceNormal = _result.transform.Find("Button/Retry/Price/Normal").gameObject;
			_retryPriceSale = _result.transform.Find("Button/Retry/Price/Sale").gameObject;
			_retryNormalPrice = _result.transform.Find("Button/Retry/Price/Normal/OriginalPrice").GetComponent<UILabel>();
			_retrySaleIcon = _result.transform.Find("Button/Retry/Price/Sale/SaleIcon").GetComponent<UISprite>();
			_retryOriginalPrice = _result.transform.Find("Button/Retry/Price/Sale/OriginalPrice").GetComponent<UILabel>();
			_retrySalePrice = _result.transform.Find("Button/Retry/Price/Sale/SalePrice").GetComponent<UILabel>();
			_retryCoupon = _result.transform.Find("Button/Retry/Coupon").gameObject;
			_retryCouponIcon = _result.transform.Find("Button/Retry/Coupon/Icon").GetComponent<UISprite>();
			_retryCouponText = _result.transform.Find("Button/Retry/Coupon/Text").GetComponent<UILabel>();
			
			
			_superResult = transform.Find("SuperResult").gameObject;
			_superResultTitle = _superResult.transform.Find("Background/Congratulation").gameObject;
			// Slots are found by their one-based child names, so slot i comes from the child named
			// i + 1; with the constant at 6 this reads "1" to "6".
			for(int i = 0; i < SUPER_PREMIUM_PET_COUNT; i++)
			{
				GameObject superPetInfo = _superResult.transform.Find("PetInfos/" + (i + 1)).gameObject;
				_superPetInfos.Add(superPetInfo);
			}
			// The bonus slot is appended last and kept hidden; only EndBonusLastMove shows it,
			// after the bonus animation.
			GameObject bonusPet = _superResult.transform.Find("PetInfos/BonusPet").gameObject;
			bonusPet.SetActive(false);
			_superPetInfos.Add(bonusPet);
			
			_getPetDesc = _superResult.transform.Find("GetPetDesc").GetComponent<UILabel>();
			_superOkButton = _superResult.transform.Find("Ok").gameObject;

			_bonus = _superResult.transform.Find("Bonus").gameObject;
			_bonusDim = _superResult.transform.Find("Bonus/Dim").gameObject;
			_bonusSpinAnim = _superResult.transform.Find("Bonus/Spin").GetComponent<Animator>();
			_bonusEgg = _superResult.transform.Find("Bonus/Egg").gameObject;
			_bonusEggLight = _superResult.transform.Find("Bonus/Egg/Light").gameObject;
			_bonusEggIcon = _superResult.transform.Find("Bonus/Egg/Icon").gameObject;
			_bonusEggBreak = _superResult.transform.Find("Bonus/EggBreak").gameObject;
			_bonusFail = _superResult.transform.Find("Bonus/Fail").gameObject;
			_bonusPetText = _superResult.transform.Find("Bonus/BonusPetText").gameObject;
			_bonusSorryText = _superResult.transform.Find("Bonus/SorryText").gameObject;

			// The spin, egg-break and fail objects send the bonus sequence events such as
			// ShootBonusEgg, ShowTutuFun and EndSuperAnimFail.
			_bonusSpinAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger; 
			_bonusEggBreak.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;
			_bonusFail.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			_bonusPetInfo = _bonus.transform.Find("PetInfo").gameObject;
			_bonusPetInfoAnim = _bonus.transform.Find("PetInfo").GetComponent<Animator>();
			_bonusPetInfoIcon = _bonus.transform.Find("PetInfo/Pet/Icon").GetComponent<UITexture>();
			_bonusPetInfoName = _bonus.transform.Find("PetInfo/Name").GetComponent<UILabel>();
			_bonusPetInfoGrade = _bonus.transform.Find("PetInfo/Grade").GetComponent<UISprite>();
			_bonusPetInfoLevel = _bonus.transform.Find("PetInfo/Pet/Level").GetComponent<UILabel>();
			_bonusPetInfoNewPet = _bonus.transform.Find("PetInfo/Effect/NewPet").gameObject;
			_bonusPetInfoNewPetText = _bonus.transform.Find("PetInfo/Effect/NewPet/NewPetText").gameObject;
			_bonusPetInfoPowerUp = _bonus.transform.Find("PetInfo/Effect/PowerUp").gameObject;
			_bonusPetInfoPowerUpGainPetIcon = _bonus.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetIcon").GetComponent<UITexture>();
			_bonusPetInfoPowerUpGainPetLevel = _bonus.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetLevel").GetComponent<UILabel>();
			_bonusPetInfoRareIcon = _bonus.transform.Find("PetInfo/Effect/SpRare").gameObject;
			
			_bonusPetInfoAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			_wood1TR = _bonus.transform.Find("Spin/Title/Wood1").GetComponent<TweenRotation360>();
			_wood2TR = _bonus.transform.Find("Spin/Title/Wood2").GetComponent<TweenRotation360>();
			
			okBtn = transform.Find("Result/Button/Ok").gameObject;
			retryBtn = transform.Find("Result/Button/Retry").gameObject;
		}
		
		/// <summary>
		/// Puts both views and all effects into their hidden state and disables the retry collider,
		/// so Retry can only be pressed after the new-pet tween finishes or the power-up clip sends
		/// EndPowerUpAnim. The coupon and price widgets are not touched here and keep their prefab
		/// state until SetPetInfo sets them.
		/// </summary>
		protected override void SetActiveStatus()
		{
			_result.SetActive(false);
			_resultNewPet.SetActive(false);
			_resultPowerUp.SetActive(false);
			_spRare.SetActive(false);
			_resultNewPetHeart.SetActive(false);
			_resultPowerUpHeart.SetActive(false);
			
			SetRetryButtonEnabled(false);
			
			_superOkButton.SetActive(false);
			_superResult.SetActive(false);
			
			_bonus.SetActive(false);
			_bonusEgg.SetActive(false);
			_bonusEggLight.SetActive(false);
			_bonusEggBreak.SetActive(false);
			_bonusFail.SetActive(false);
			_bonusPetText.SetActive(false);
			_bonusSorryText.SetActive(false);
			
			_bonusPetInfoNewPet.SetActive(false);
			_bonusPetInfoPowerUp.SetActive(false);
		}
		
		/// <summary>
		/// Example: an incoming "TP002" sets the original product to TP002 and the retry product to
		/// TP003, then rewrites _productID to "TP003". TP005 and TP007 set only the original
		/// product, and any other ID matches no case and leaves both products null.
		/// </summary>
		private void Show()
		{
			switch(_productID)
			{
			case "TP002":
			case "TP003":
				_originalProduct = SharedData.instance.products["TP002"];
				_retryProduct = SharedData.instance.products["TP003"];
				_productID = "TP003";
				break;
			case "TP001":
			case "TP004":
				_originalProduct = SharedData.instance.products["TP001"];
				_retryProduct = SharedData.instance.products["TP004"];
				_productID = "TP004";
				break;
			case "TP005":
				_originalProduct = SharedData.instance.products["TP005"];
				break;
			case "TP007":
				_originalProduct = SharedData.instance.products["TP007"];
				break;
			}
			
			// The single-pet view covers the retry families and the listed event and reward IDs.
			// Every other ID, including TP005 and TP007, gets the super view.
			if(_productID == "TP002" ||
				_productID == "TP003" ||
				_productID == "TP001" ||
				_productID == "TP004" ||
				_productID == "SP006" ||
				_productID == "MATCH_GIFT" ||
				_productID == "ZENLETIA_BONUS_PACK" ||
				_productID == "WORLD_CLEAR_EVENT" ||
				_productID == "ONTIME_EVENT" ||
				_productID == "LOGIN_EVENT")
			{
				SetPetInfo();
			}
			else
			{
				SetSuperPetInfo();
			}
			
			if(isNoRetry){
				retryBtn.SetActive(false);
				okBtn.transform.localPosition = Vector3.zero;
			}
			
			// Passes no slide direction and a zero duration to the base Show.
			Hashtable param	= new Hashtable();
			param.Add( "direction", Direction.NONE );
			param.Add( "duration", 0.0f );
			
			Show( null, param );
			
			// Logging runs after the view is set up, using the rewritten _productID.
			SendGrowthyData();
		}
		
		/// <summary>
		/// Logs consumption and gains for spin products only; any other ID returns before anything
		/// is sent, including the pay-money call. Example: a coupon spin on TP004 with one pet
		/// sends one USE_COUPON entry with amount -1, one PET entry with amount 1, then the
		/// pay-money call for "TP004".
		/// </summary>
		private void SendGrowthyData()
		{
			GrowthyCode.ITEM_CODE itemCode;
			GoodsType goodsType;
			switch(_productID)
			{
				case "TP002":
				case "TP003":
					itemCode = GrowthyCode.ITEM_CODE.GACHA_NORMAL_PET;
					goodsType = GoodsType.NORMAL_PET_SPIN_COUPON;
					break;
				
				case "TP001":
				case "TP004":
				case "TP005":
				case "TP007":
				case "TP012":
					itemCode = GrowthyCode.ITEM_CODE.GACHA_PREMIUM_PET;
					goodsType = GoodsType.PREMIUM_PET_SPIN_COUPON;
					break;
				default:
					return;
			}
			
			if(isUseCoupon)
			{
				ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.USE_COUPON, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(goodsType), -1, string.Empty);
			}
			
			// One item log per gained pet, so a seven-pet super result sends seven PET entries.
			for(int i = 0; i < _gainUserPets.Count; ++i)
			{
				string petId = ClientEvents.GetPetId(_gainUserPets[i].pet);
				ClientEvents.ItemLog(itemCode, GrowthyCode.ITEM_CATEGORY.PET, petId, 1, petId);
			}
			ClientEvents.SendGrowthyPayMoneyData(_productID);
		}
		
		/// <summary>
		/// Fills the single result from _gainUserPets[0] only. A null first entry closes the layer
		/// at once and reports false. A known entry whose pet info cannot be found leaves the view
		/// visible but unfilled, and nothing here enables Retry in that case.
		/// </summary>
		private void SetPetInfo()
		{
			_result.SetActive(true);
			
			// The two reward IDs share a different title term from the normal congratulation
			// title.
			if(_productID == "SP006" ||
				_productID == "WORLD_CLEAR_EVENT")
			{
				_title.SetTerm("Sprite.World.Text03.worldclear_reward_title", "Atlas.World.Text03");
			}
			else
			{
				_title.SetTerm("Sprite.World.Text01.congratulation", "Atlas.World.Text01");
			}
			
			if(_gainUserPets[ 0 ] != null)
			{
				Pet petInfo = PetInspector.instance.GetPetInfo(_gainUserPets[ 0 ].pet, true);
				if(petInfo != null)
				{
					_grade.spriteName = PetInspector.instance.GetGradeSpriteName(_gainUserPets[ 0 ].pet);
					_name.text = ScriptLocalization.Get("Text.Pet." + petInfo.num + ".Name");
					
					_petIcon.mainTexture = PetInspector.instance.GetTextureLarge(petInfo.petString);
					_petIcon.MakePixelPerfect();
					
					User user = SingletonGameobject<LocalInfo>.instance.User;
					if(petInfo.grade == PET_GRADE.PLATINUM)
					{
						_spRare.SetActive(true);
					}
					else
					{
						_spRare.SetActive(false);
					}
					
					// For the world-clear reward the pet's level before the gain is taken as the
					// reward amount. Example: level 5 with amount 3 gives 5 - 3 = 2, which is
					// above 1, so the power-up view shows Lv.3 with a gain of Lv.2 and
					// PowerUpPetLevel later reveals Lv.5. Level 4 with amount 3 gives 1, so the
					// new-pet branch runs and shows Lv.4.
					if(_productID == "WORLD_CLEAR_EVENT" &&
						_rewardPets != null && _rewardPets.Count > 0 )
					{
						if (_gainUserPets[0].level - _rewardPets[0].amount > 1)
						{
							SoundManager.instance.PlaySound("petspin_upgrade_pet_on");
							
							_resultPowerUp.SetActive(true);
							// A placeholder level; the power-up clip's PowerUpPetLevel event
							// replaces it with the real level.
							_petLevel.text = string.Format("Lv.{0}", _rewardPets[0].amount);
							_resultPowerUpGainPetLevel.text = string.Format("Lv.{0}", (_gainUserPets[0].level - _rewardPets[0].amount));
							_resultPowerUpGainPetIcon.mainTexture = _petIcon.mainTexture;
							
							_petAnimator.enabled = true;
							_petAnimator.Play("PetSpinPowerUp");
						}
						else
						{
							SoundManager.instance.PlaySound("petspin_new_pet_on");
							
							_resultNewPet.SetActive(true);
							_resultNewPetHeart.SetActive( true );
							_petLevel.text = string.Format("Lv.{0}", _gainUserPets[0].level);
						
							// A new TweenScale is added on each call, so the bounce runs from 2x
							// down to 1x over 0.9 s. Retry is enabled only when it finishes.
							TweenScale ts = _newPetLabel.AddComponent<TweenScale>();
							ts.from = new Vector3(2f, 2f, 1f);
							ts.to = Vector3.one;
							ts.duration = 0.9f;
							ts.method = UITweener.Method.BounceIn;
							EventDelegate.Set(ts.onFinished, () =>
							{
								_effectNewPetStar2.SetActive( true );
								SetRetryButtonEnabled( true );
							});
							ts.PlayForward();
						
							_petIcon.GetComponent<TweenScale>().PlayForward();
						}
					}
					else
					{
						//파워 업
						if (_gainUserPets[0].level > 1)
						{
							SoundManager.instance.PlaySound("petspin_upgrade_pet_on");
							
							_resultPowerUp.SetActive(true);
							_petLevel.text = "Lv.1";
							_resultPowerUpGainPetLevel.text = string.Format("Lv.{0}", (_gainUserPets[0].level - 1));
							_resultPowerUpGainPetIcon.mainTexture = _petIcon.mainTexture;
							
							_petAnimator.enabled = true;
							_petAnimator.Play("PetSpinPowerUp");
						}
						//뉴펫
						else
						{
							SoundManager.instance.PlaySound("petspin_new_pet_on");
							
							_resultNewPet.SetActive(true);
							_resultNewPetHeart.SetActive( true );
							_petLevel.text = string.Format("Lv.{0}", _gainUserPets[0].level);
						
							// Same bounce as the world-clear new-pet branch: it scales from 2x
							// down to 1x over 0.9 s and enables Retry on finish.
							TweenScale ts = _newPetLabel.AddComponent<TweenScale>();
							ts.from = new Vector3(2f, 2f, 1f);
							ts.to = Vector3.one;
							ts.duration = 0.9f;
							ts.method = UITweener.Method.BounceIn;
							EventDelegate.Set(ts.onFinished, () =>
							{
								_effectNewPetStar2.SetActive( true );
								SetRetryButtonEnabled( true );
							});
							ts.PlayForward();
						
							_petIcon.GetComponent<TweenScale>().PlayForward();
						}
					}

					// Loads the skill descriptions for the pet's number in acquire mode.
					_panelSkills.Init(petInfo.num, PetSkillDescriptionPanel.DISPLAY_TYPE.ACQUIRE);

					//등급에 따른 사운드처리
					if(petInfo.grade == PET_GRADE.PLATINUM)
					{
						SoundManager.instance.PlaySound("result_global_ranking");
					}	
					else
					{
						SoundManager.instance.PlaySound("summon_basic");
					}

					//다시 하기 쿠폰 여부 판단
					//일반 펫일 경우
					if(_productID == "TP003" || _productID == "TP002")
					{
						// A held coupon takes priority over price, and the coupon count is
						// formatted into the localized button text.
						if(user.normalPetSpinCoupon > 0)
						{
							_retryCoupon.SetActive(true);
							_retryPrice.SetActive(false);
							
							//UI설정
							_retryCouponIcon.spriteName = "pc_s";
							_retryCouponText.text = string.Format(ScriptLocalization.Get("Text.Button.UseCoupon"), user.normalPetSpinCoupon);
						}
						else
						{
							_retryCoupon.SetActive(false);
							_retryPrice.SetActive(true);
							
							//UI설정
							_retryProductIcon.spriteName = "coin_s_s";
							
							// Equal prices show the single price. Otherwise both prices are shown,
							// for example original 100 and sale 80 under the sale group. Prices
							// are cast to int, so any fractional part is dropped from the label.
							if(_retryProduct.originalPrice == _retryProduct.salePrice)
							{
								_retryPriceNormal.SetActive(true);
								_retryPriceSale.SetActive(false);
								
								_retryNormalPrice.text = ((int)_retryProduct.originalPrice).ToString();
							}
							else
							{
								_retryPriceNormal.SetActive(false);
								_retryPriceSale.SetActive(true);
								
								_retryOriginalPrice.text = ((int)_retryProduct.originalPrice).ToString();
								_retrySalePrice.text = ((int)_retryProduct.salePrice).ToString();
							}
						}
					}
					//프리미엄 펫일 경우
					else if(_productID == "TP001" || _productID == "TP004")
					{
						// Premium mirrors the normal branch, with the premium coupon count and the
						// gem icon in place of the coin icon.
						if(user.premiumPetSpinCoupon > 0)
						{
							_retryCoupon.SetActive(true);
							_retryPrice.SetActive(false);
							
							//UI설정
							_retryCouponIcon.spriteName = "ppc_s";
							_retryCouponText.text = string.Format(ScriptLocalization.Get("Text.Button.UseCoupon"), user.premiumPetSpinCoupon);
						}
						else
						{
							_retryCoupon.SetActive(false);
							_retryPrice.SetActive(true);
							
							//UI설정
							_retryProductIcon.spriteName = "gem_s_s";
							
							if(_retryProduct.originalPrice == _retryProduct.salePrice)
							{
								_retryPriceNormal.SetActive(true);
								_retryPriceSale.SetActive(false);
								
								_retryNormalPrice.text = ((int)_retryProduct.originalPrice).ToString();
							}
							else
							{
								_retryPriceNormal.SetActive(false);
								_retryPriceSale.SetActive(true);
								
								_retryOriginalPrice.text = ((int)_retryProduct.originalPrice).ToString();
								_retrySalePrice.text = ((int)_retryProduct.salePrice).ToString();
							}
						}			
					}
				}
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Called from the power-up clip to reveal the real level after the Lv.1 placeholder. For
		/// the super result, only the bonus pet label is updated, and only when exactly seven pets
		/// were gained.
		/// </summary>
		private void PowerUpPetLevel()
		{
			if ( !_superResult.activeSelf )
			{
				_petLevel.text = string.Format("Lv.{0}", _gainUserPets[0].level);
				_petLevel.GetComponent<TweenScale>().PlayForward();
			}
			else if( _gainUserPets.Count == SUPER_PREMIUM_PET_COUNT + SUPER_PREMIUM_PET_BONUS_COUNT)
			{
				_bonusPetInfoLevel.text = string.Format("Lv.{0}", _gainUserPets[_gainUserPets.Count - 1].level);
				_bonusPetInfoLevel.GetComponent<TweenScale>().PlayForward();
			}
		}
		
		/// <summary>
		/// Toggles only the collider, so the button stays visible but stops receiving presses.
		/// </summary>
		private void SetRetryButtonEnabled(bool isEnabled)
		{
			_retryButtonCollider.enabled = isEnabled;
		}
		
		/// <summary>
		/// Hides the active result's particles while a popup is open; every cancel path shows them
		/// again. The checks run in order: first a currency shortage with no coupon, then the
		/// all-max state, then the retry confirmation.
		/// </summary>
		private void RetryPetSpin()
		{
			if(_gainUserPets[0].level > 1)
			{
				_resultPowerUpHeart.SetActive(false);
				_resultPowerUpThinLight.SetActive(false);
			}
			else
			{
				_resultNewPetHeart.SetActive(false);
				_resultNewPetStar.SetActive(false);
			}
			
			if(_productID == "TP002" || _productID == "TP003")
			{
				// The shortage popup appears only with zero coupons and coins below the sale
				// price, for example 50 coins against a price of 80. Its confirm opens the coin
				// shop and leaves the effects hidden.
				if(SingletonGameobject<LocalInfo>.instance.User.normalPetSpinCoupon == 0 &&
					SingletonGameobject<LocalInfo>.instance.User.totalCoin < (int)_retryProduct.salePrice)
				{                               
					SceneManager.instance.ShowPopup( PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.CoinLack"), UIWidget.Pivot.Center, 
						delegate() {SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, new object[]{ProductGroup.COIN});},
						delegate()
						{
							if( _gainUserPets[0].level > 1)
							{
								_resultPowerUpHeart.SetActive( true );
								_resultPowerUpThinLight.SetActive( true );
							}
							else
							{
								_resultNewPetHeart.SetActive( true );
								_resultNewPetStar.SetActive( true );
							}
						});
				}
				else if(PetInspector.instance.petNormalSpinAllMax == true)
				{
					SceneManager.instance.ShowLayer("PetAllPopupLayer", SceneManager.HidePrevLayerType.NONE,	new object[] { "TP003" });
				}
				else
				{
					// Disabled first so a second press cannot stack confirmations; the cancel
					// delegate enables it again.
					SetRetryButtonEnabled(false);
					string confirmText;
					// With no coupon the price is formatted into the text; otherwise the
					// free-retry text is used.
					if(SingletonGameobject<LocalInfo>.instance.User.normalPetSpinCoupon == 0)
					{
						confirmText = string.Format(ScriptLocalization.Get("Text.Pet.Spin.Normal.RetryPurchase"), ((int)_retryProduct.salePrice));
					}
					else
					{
						confirmText = ScriptLocalization.Get("Text.Pet.Spin.Normal.RetryPurchase.Free");
					}
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, confirmText, UIWidget.Pivot.Center, 
						delegate() {
							// Confirming hides this layer and then reports true so the caller can
							// start the next spin.
							SceneManager.instance.HideLayer(delegate() {
								if(_onClose != null)
								{
									_onClose(true);
								}
							});
						}, 
						delegate() {
							SetRetryButtonEnabled(true);
							if( _gainUserPets[0].level > 1)
							{
								_resultPowerUpHeart.SetActive( true );
								_resultPowerUpThinLight.SetActive( true );
							}
							else
							{
								_resultNewPetHeart.SetActive( true );
								_resultNewPetStar.SetActive( true );
							}
						});
				}
			}
			else if(_productID == "TP001" || _productID == "TP004")
			{
				// Same sequence as the normal family, but checked against premium coupons and
				// diamonds, and it sends the shortage popup to the diamond shop.
				if(SingletonGameobject<LocalInfo>.instance.User.premiumPetSpinCoupon == 0 &&
					SingletonGameobject<LocalInfo>.instance.User.totalDiamond < (int)_retryProduct.salePrice)
				{
					SceneManager.instance.ShowPopup( PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, 
						ScriptLocalization.Get("Text.DiamondLack"), 
						UIWidget.Pivot.Center, 
						delegate()
						{
							SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, new object[]{ProductGroup.DIAMOND});
						},
						delegate()
						{
							if( _gainUserPets[0].level > 1)
							{
								_resultPowerUpHeart.SetActive( true );
								_resultPowerUpThinLight.SetActive( true );
							}
							else
							{
								_resultNewPetHeart.SetActive( true );
								_resultNewPetStar.SetActive( true );
							}
						});
				}
				else if(PetInspector.instance.petPremiumSpinAllMax == true)
				{
					SceneManager.instance.ShowLayer("PetAllPopupLayer", SceneManager.HidePrevLayerType.NONE,	new object[] { "TP004" });
				}
				else
				{
					SetRetryButtonEnabled(false);
					string confirmText;
					if(SingletonGameobject<LocalInfo>.instance.User.premiumPetSpinCoupon == 0)
					{
						confirmText = string.Format(ScriptLocalization.Get("Text.Pet.Spin.Premium.RetryPurchase"), ((int)_retryProduct.salePrice));
					}	
					else
					{
						confirmText = ScriptLocalization.Get("Text.Pet.Spin.Premium.RetryPurchase.Free");
					}
					
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, confirmText , UIWidget.Pivot.Center, 
						delegate() {
							SceneManager.instance.HideLayer(delegate() {
								if(_onClose != null)
								{
									if(_productID == "TP001" || _productID == "TP004")
									{
										// The premium retry also sends a tracking call with the
										// user ID and product ID before _onClose(true); this
										// happens only when a close callback exists.
										SingletonGameobject<Appsflyer_Manager>.instance.Tracking_Premium_pet_spin_Retry(SingletonGameobject<CFaceBook_Manager>.instance.m_UserId, _productID);
									}
									_onClose(true);
								}
							});
						}, 
						delegate() {
							SetRetryButtonEnabled(true);
							if( _gainUserPets[0].level > 1)
							{
								_resultPowerUpHeart.SetActive( true );
								_resultPowerUpThinLight.SetActive( true );
							}
							else
							{
								_resultNewPetHeart.SetActive( true );
								_resultNewPetStar.SetActive( true );
							}
						});
				}
			}
		}
		
		/// <summary>
		/// Fills slot i from gained pet i. The slot list has seven entries, so at most seven pets
		/// can be placed; with seven, the bonus slot is filled here while it stays hidden. The
		/// description is first formatted with 6 and changed to 7 only when the bonus pet is shown.
		/// </summary>
		private void SetSuperPetInfo()
		{
			SoundManager.instance.PlaySound("petspin_super_result_init");
			
			_superResult.SetActive(true);
			
			for(int i = 0; i < _gainUserPets.Count; i++)
			{
				Pet petInfo = PetInspector.instance.GetPetInfo(_gainUserPets[i].pet, true);
				if(petInfo != null)
				{
					UITexture _icon = _superPetInfos[i].transform.Find("Icon").GetComponent<UITexture>();
					UISprite _grade = _superPetInfos[i].transform.Find("Grade").GetComponent<UISprite>();
					UILabel _name = _superPetInfos[i].transform.Find("Name").GetComponent<UILabel>();
					
					_icon.mainTexture = PetInspector.instance.GetTextureLarge(petInfo.petString);
					_name.text = ScriptLocalization.Get("Text.Pet." + petInfo.num + ".Name");
					_grade.spriteName = PetInspector.instance.GetGradeSpriteName(petInfo.num);
				}
			}
			
			_getPetDesc.text = string.Format(ScriptLocalization.Get("Text.Pet.Spin.SuperPremium.GetDesc"), SUPER_PREMIUM_PET_COUNT);
			
			// Seven or more pets start the bonus spin after 0.3 s. Fewer pets skip the bonus
			// entirely: the title moves to y = 120 and Ok appears at once.
			if(_gainUserPets != null && _gainUserPets.Count >= (SUPER_PREMIUM_PET_COUNT + SUPER_PREMIUM_PET_BONUS_COUNT))
			{
				// Invoke looks the method up by name, so renaming ShowSuperAnimBonusSpin silently
				// stops the bonus sequence.
				Invoke("ShowSuperAnimBonusSpin", 0.3f);
			}
			else
			{
				_superResultTitle.transform.localPosition = new Vector3(0, 120, 0);
				_superOkButton.SetActive(true);
			}
		}
		
		/// <summary>
		/// The wood pieces spin only while their tween components are enabled; the spin clip
		/// toggles this through the PlayWoodAnim and StopWoodAnim events.
		/// </summary>
		private void PlayWoodAnim()
		{
			_wood1TR.enabled = true;
			_wood2TR.enabled = true;
		}
		
		private void StopWoodAnim()
		{
			_wood1TR.enabled = false;
			_wood2TR.enabled = false;
		}
		
		/// <summary>
		/// After the title tween finishes, it shows the bonus group and fades the dim from 0 to
		/// 0.706 alpha over 0.5 s. Only then does it enable the spin animator, whose clip events
		/// drive the next steps, starting with ShootBonusEgg.
		/// </summary>
		private void ShowSuperAnimBonusSpin()
		{
			// 타이틀이 움직이고, 보너스 룰렛이 페이드 인
			TweenPosition tp = _superResultTitle.GetComponent<TweenPosition>();
			EventDelegate.Set(tp.onFinished, () =>
			{
				_bonus.SetActive(true);
				
				TweenAlpha bonusDimTA = _bonusDim.GetComponent<TweenAlpha>();
				bonusDimTA.from = 0f;
				bonusDimTA.to = 0.706f;
				bonusDimTA.duration = 0.5f;
				EventDelegate.Set(bonusDimTA.onFinished, () =>
				{
					// Cleared so that later replays of the dim tween in EndSuperAnimFail and
					// ShowBonusLastMoveHideDim do not start the spin again.
					bonusDimTA.onFinished.Clear();
					
					_bonusSpinAnim.enabled = true;
				});
				bonusDimTA.PlayForward();
			});
			tp.PlayForward();
		}
		
		/// <summary>
		/// Receives the spin clip's end event; nothing runs here, because the egg step has already
		/// been started by ShootBonusEgg.
		/// </summary>
		private void EndSuperAnimBonusSpin()
		{
		}
		
		/// <summary>
		/// Two chains run in parallel. The egg icon moves, then scales up, then scales back while
		/// its light turns on, shaking starts and the break is scheduled 1.5 s later. The bonus
		/// text plays its prefab tween, then 1.3x to 1x over 0.2 s, then a ping-pong between 1x and
		/// 1.1x with a 1 s duration that runs until the text is hidden.
		/// </summary>
		private void ShowSuperAnimBonusEgg()
		{
			SoundManager.instance.PlaySound("petspin_super_result_shootegg");
			
			_bonusEgg.SetActive(true);
			
			TweenPosition tp = _bonusEggIcon.GetComponent<TweenPosition>();
			EventDelegate.Set(tp.onFinished, () =>
			{
				tp.onFinished.Clear();
				
				TweenScale ts = _bonusEggIcon.GetComponent<TweenScale>();
				EventDelegate.Set(ts.onFinished, () =>
				{
					//다시 원상복귀
					ts.onFinished.Clear();
					ts.PlayReverse();
					
					_bonusEggLight.SetActive(true);
					
					//계란흔들기
					StartCoroutine("ShakeBonusEgg");
					
					//계란 깨짐
					Invoke("EndSuperAnimBonusEgg", 1.5f);
				});
				ts.PlayForward();
			});
			tp.PlayForward();
			
			_bonusPetText.SetActive(true);
			TweenScale bonusPetTextTS = _bonusPetText.GetComponent<TweenScale>();
			EventDelegate.Set(bonusPetTextTS.onFinished, () =>
			{
				bonusPetTextTS.onFinished.Clear();
				
				bonusPetTextTS.ResetToBeginning();
				bonusPetTextTS.from = new Vector3(1.3f, 1.3f, 1f);
				bonusPetTextTS.to = new Vector3(1f, 1f, 1f);
				bonusPetTextTS.duration = 0.2f;
				EventDelegate.Set(bonusPetTextTS.onFinished, () =>
				{
					bonusPetTextTS.onFinished.Clear();
					
					bonusPetTextTS.ResetToBeginning();
					bonusPetTextTS.from = new Vector3(1f, 1f, 1f);
					bonusPetTextTS.to = new Vector3(1.1f, 1.1f, 1f);
					bonusPetTextTS.duration = 1f;
					bonusPetTextTS.style = UITweener.Style.PingPong;
					bonusPetTextTS.PlayForward();
				});
				bonusPetTextTS.PlayForward();
			});
			bonusPetTextTS.PlayForward();
		}
		
		/// <summary>
		/// Stops the shake before hiding the egg, so the coroutine does not keep moving a hidden
		/// icon.
		/// </summary>
		private void EndSuperAnimBonusEgg()
		{
			// 계란 흔들리는 효과 중지
			StopCoroutine("ShakeBonusEgg");
			
			_bonusEgg.SetActive(false);
			
			// 계란 깨지기
			ShowSuperAnimEggBreak();
		}
		
		/// <summary>
		/// 계란 흔들리기
		/// </summary>
		/// <returns></returns>
		private IEnumerator ShakeBonusEgg()
		{
			yield return new WaitForSeconds(0.5f);
			
			bool isLeft = false;
			while(true)
			{
				if(isLeft)
				{
					_bonusEggIcon.transform.localPosition = new Vector3(5f, -114f, 0); 
				}
				else
				{
					_bonusEggIcon.transform.localPosition = new Vector3(-5f, -114f, 0);
				}
				isLeft = !isLeft;
				
				yield return new WaitForSeconds(0.02f);
			} 
		}
		
		/// <summary>
		/// Hides the break effect after 1 s. After 0.5 s it shows the bonus pet when exactly seven
		/// pets were gained, and the fail sequence in every other case.
		/// </summary>
		private void ShowSuperAnimEggBreak()
		{
			_bonusEggBreak.SetActive(true);
			SoundManager.instance.PlaySound("petspin_break_egg");
			
			Invoke("EndSuperAnimEggBreak", 1f);
			
			if(_gainUserPets.Count == (SUPER_PREMIUM_PET_COUNT + SUPER_PREMIUM_PET_BONUS_COUNT))
			{
				Invoke("ShowSuperAnimPetInfo", 0.5f);
			}
			else
			{
				Invoke("ShowSuperAnimFail", 0.5f);
			}
		}
		
		private void EndSuperAnimEggBreak()
		{
			_bonusEggBreak.SetActive(false);
		}
		
		/// <summary>
		/// Activating the fail object plays its clip, whose ShowTutuFun and EndSuperAnimFail events
		/// carry the failure steps on.
		/// </summary>
		private void ShowSuperAnimFail()
		{
			SoundManager.instance.PlaySound("petspin_super_result_sorry");
			_bonusFail.SetActive(true);
		}
		
		private void ShowTutuFun()
		{
			_bonusPetText.SetActive(false);
			_bonusSorryText.SetActive(true);
		}
		
		/// <summary>
		/// Fades out the fail object and the sorry text over 0.5 s, then plays the dim back out
		/// after a 0.2 s delay. Ok appears only when the dim has finished.
		/// </summary>
		private void EndSuperAnimFail()
		{
			TweenAlpha bonusFailTA = _bonusFail.GetComponent<TweenAlpha>();
			bonusFailTA.PlayForward();
			
			TweenAlpha bonusSorryTextTA = _bonusSorryText.GetComponent<TweenAlpha>();
			bonusSorryTextTA.ResetToBeginning();
			bonusSorryTextTA.duration = 0.5f;
			bonusSorryTextTA.PlayReverse();
			
			TweenAlpha bonusDimTA = _bonusDim.GetComponent<TweenAlpha>();
			bonusDimTA.ResetToBeginning();
			bonusDimTA.delay = 0.2f;
			EventDelegate.Set(bonusDimTA.onFinished, () =>
			{
				bonusDimTA.onFinished.Clear();
				
				_superOkButton.SetActive(true);
				_superOkButton.GetComponent<TweenScale>().PlayForward();
			});
			bonusDimTA.PlayReverse();
		}
		
		/// <summary>
		/// Shows the last gained pet in the large bonus panel, using the same new-pet and power-up
		/// split as the single view. A new pet reaches EndSuperAnimPetInfo when its bounce
		/// finishes; a power-up reaches it through the EndPowerUpAnim event while the super view is
		/// active. A null entry skips the panel setup but still moves the text and updates the
		/// description.
		/// </summary>
		private void ShowSuperAnimPetInfo()
		{
			_bonusPetInfoAnim.gameObject.SetActive(true);
			
			UserPet currentUserPet = _gainUserPets[_gainUserPets.Count - 1];
			if(currentUserPet != null)
			{
				SoundManager.instance.PlaySound("petspin_super_result_bonus");
				
				Pet petInfo = PetInspector.instance.GetPetInfo(currentUserPet.pet, true);
				if(petInfo != null)
				{
					_bonusPetInfoGrade.spriteName = PetInspector.instance.GetGradeSpriteName(currentUserPet.pet);
					_bonusPetInfoName.text = ScriptLocalization.Get("Text.Pet." + petInfo.num + ".Name");
					
					_bonusPetInfoIcon.mainTexture = PetInspector.instance.GetTextureLarge(petInfo.petString);
					_bonusPetInfoIcon.MakePixelPerfect();
					
					if(petInfo.grade == PET_GRADE.PLATINUM)
					{
						_bonusPetInfoRareIcon.SetActive(true);
					}
					else
					{
						_bonusPetInfoRareIcon.SetActive(false);
					}
					
					//파워 업
					if (currentUserPet.level > 1)
					{
						SoundManager.instance.PlaySound("petspin_upgrade_pet_on");
						
						_bonusPetInfoPowerUp.SetActive(true);
						
						// A placeholder level; PowerUpPetLevel writes the real level into this
						// label when seven pets were gained.
						_bonusPetInfoLevel.text = "Lv.1";
						_bonusPetInfoPowerUpGainPetLevel.text = string.Format("Lv.{0}", (currentUserPet.level - 1));
						_bonusPetInfoPowerUpGainPetIcon.mainTexture = _bonusPetInfoIcon.mainTexture;
						
						_bonusPetInfoAnim.enabled = true;
						_bonusPetInfoAnim.Play("PetSpinPowerUp");
					}
					//뉴펫
					else
					{
						SoundManager.instance.PlaySound("petspin_new_pet_on");
						
						_bonusPetInfoNewPet.SetActive(true);
						_bonusPetInfoLevel.text = string.Format("Lv.{0}", currentUserPet.level);

						TweenScale ts = _bonusPetInfoNewPetText.AddComponent<TweenScale>();
						ts.from = new Vector3(2f, 2f, 1f);
						ts.to = Vector3.one;
						ts.duration = 0.9f;
						ts.method = UITweener.Method.BounceIn;
						EventDelegate.Set(ts.onFinished, () =>
						{
							ts.onFinished.Clear();
							
							_bonusPetInfoAnim.enabled = true;

							EndSuperAnimPetInfo();
						});
						ts.PlayForward();
						
						_bonusPetInfoIcon.GetComponent<TweenScale>().PlayForward();
					}
					
					TweenAlpha bonusPetInfoIconTA = _bonusPetInfoIcon.GetComponent<TweenAlpha>();
					bonusPetInfoIconTA.ResetToBeginning();
					bonusPetInfoIconTA.PlayForward();
					
					TweenAlpha light1TA = _bonusPetInfo.transform.Find("Effect/Light/Light1").GetComponent<TweenAlpha>();
					light1TA.ResetToBeginning();
					light1TA.PlayForward();
					
					TweenAlpha light2TA = _bonusPetInfo.transform.Find("Effect/Light/Light2").GetComponent<TweenAlpha>();
					light2TA.ResetToBeginning();
					light2TA.PlayForward();
					
					//등급에 따른 사운드처리
					if(petInfo.grade == PET_GRADE.PLATINUM)
					{
						SoundManager.instance.PlaySound("result_global_ranking");
					}	
					else
					{
						SoundManager.instance.PlaySound("summon_basic");
					}
				}
			}
			
			_bonusPetText.GetComponent<TweenPosition>().PlayForward();
			// The description now counts seven pets, the six regular ones plus the bonus.
			_getPetDesc.text = string.Format(ScriptLocalization.Get("Text.Pet.Spin.SuperPremium.GetDesc"), (SUPER_PREMIUM_PET_COUNT + SUPER_PREMIUM_PET_BONUS_COUNT));
		}

		/// <summary>
		/// Waits 0.5 s after the reveal effect before the move that puts the bonus pet in place.
		/// </summary>
		private void EndSuperAnimPetInfo()
		{
			//이펙트가 끝나면 보너스 펫이 오른편으로 치우쳐지는 연출
			Invoke("ShowBonusLastMove", 0.5f);
		}
		
		/// <summary>
		/// Plays the move clip, whose events call ShowBonusLastMoveHideDim and EndBonusLastMove. At
		/// the same time it tweens the sixth regular slot at index Count - 2 to make room.
		/// </summary>
		private void ShowBonusLastMove()
		{
			SoundManager.instance.PlaySound("petspin_super_result_last_move");
			_bonusPetInfoAnim.Play("PetSpinBonusLastMove");
			
			GameObject lastPetInfo = _superPetInfos[_superPetInfos.Count - 2];
			if(lastPetInfo != null)
			{
				lastPetInfo.GetComponent<TweenPosition>().PlayForward();
			}
		}

		/// <summary>
		/// Hides the bonus text and plays the dim back out after 0.2 s, without waiting for the
		/// result.
		/// </summary>
		private void ShowBonusLastMoveHideDim()
		{
			_bonusPetText.SetActive(false);
			
			TweenAlpha bonusDimTA = _bonusDim.GetComponent<TweenAlpha>();
			bonusDimTA.ResetToBeginning();
			bonusDimTA.delay = 0.2f;
			bonusDimTA.PlayReverse();
		}
		
		/// <summary>
		/// Swaps the large animated panel for the small bonus slot. The slot's icon and grade were
		/// already filled by SetSuperPetInfo at index 6, so only the name is set here.
		/// </summary>
		private void EndBonusLastMove()
		{
			_bonusPetInfoAnim.gameObject.SetActive(false);
			
			//보너스 펫 인포 띄우기
			_superPetInfos[_superPetInfos.Count - 1].SetActive(true);
			_superPetInfos[_superPetInfos.Count - 1].GetComponent<TweenAlpha>().PlayForward();
			
			//이름 세팅
			Pet petInfo = PetInspector.instance.GetPetInfo(_gainUserPets[_gainUserPets.Count - 1].pet, true);
			if(petInfo != null)
			{
				UILabel _name = _superPetInfos[_superPetInfos.Count - 1].transform.Find("Name").GetComponent<UILabel>();
				_name.text = ScriptLocalization.Get("Text.Pet." + petInfo.num + ".Name");
			}
			
			_superOkButton.SetActive(true);
			_superOkButton.GetComponent<TweenScale>().PlayForward();
		}
		
		private void ShowHeartParticle()
		{
			_resultPowerUpHeart.SetActive( true );
		}
		
		/// <summary>
		/// Searches the owned list in order and returns true on the first match of the pet value. A
		/// null or empty list returns false.
		/// </summary>
		private bool CheckAlreadyOwned(UserPet gainUserPet)
		{
			User user = SingletonGameobject<LocalInfo>.instance.User;
			if(user.ownPets == null || user.ownPets.Count == 0)
			{
				return false;
			}
			
			for(int i = 0; i < user.ownPets.Count; i++)
			{
				if(user.ownPets[i].pet == gainUserPet.pet)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Hides the layer and then reports false, meaning no retry.
		/// </summary>
		private void Close()
		{
			SceneManager.instance.HideLayer(delegate() {
				if(_onClose != null)
				{
					_onClose(false);
				}
			});
		}
		
		#region AnimationTrigger
		/// <summary>
		/// Dispatches on the event's string parameter, and unknown strings are ignored, so each
		/// clip event name must match a case exactly. For "ShowSuperAnimPetInfo" the same seven-pet
		/// test as ShowSuperAnimEggBreak chooses between the reveal and the fail sequence.
		/// </summary>
		private void OnAnimationTrigger(AnimationEvent e)
		{
			switch (e.stringParameter)
			{
				case "PlayWoodAnim":
					PlayWoodAnim();
					break;
				case "StopWoodAnim":
					StopWoodAnim();
					break;
				case "PowerUpPetLevel":
					PowerUpPetLevel();
					break;
				//슈퍼 보너스 펫 애니메이션
				case "ShootBonusEgg":
					ShowSuperAnimBonusEgg();
					break;
				case "EndSuperAnimBonusSpin":
					EndSuperAnimBonusSpin();
					break;
				case "EndSuperAnimEggBreak":
					EndSuperAnimEggBreak();
					break;
				case "ShowSuperAnimPetInfo":
					if(_gainUserPets.Count == (SUPER_PREMIUM_PET_COUNT + SUPER_PREMIUM_PET_BONUS_COUNT))
					{
						ShowSuperAnimPetInfo();
					}
					else
					{
						ShowSuperAnimFail();
					}
					break;
				case "ShowTutuFun":
					ShowTutuFun();
					break;
				case "EndSuperAnimFail":
					EndSuperAnimFail();
					break;
				case "EndPowerUpAnim":
					// Any product not shown as the super result is treated as the single-pet result
					// here. The retry button is unlocked only at the end of the power-up clip, so
					// the player cannot retry before the level count-up finishes.
					if(!_superResult.activeSelf)
					{
						ShowHeartParticle();
						SetRetryButtonEnabled(true);
					}
					else
					{
						EndSuperAnimPetInfo();
					}
					break;	
				case "ShowBonusLastMoveHideDim":
					ShowBonusLastMoveHideDim();
					break;
				case "EndBonusLastMove":
					EndBonusLastMove();
					break;
			}
		}		
		#endregion
		
		/// <summary>
		/// Set only by Initialize from positions 2, 4 and 5 of the parameter array.
		/// </summary>
		private Action<bool> _onClose;
		private List<RewardPet> _rewardPets;
		private bool isUseCoupon;
	}
}
