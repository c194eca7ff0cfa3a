/*
 * Drives a pet summon screen with two animation flows: a single-egg drop, burst and blast, and a
 * six-egg machine that reveals each pet in turn. Initialize stores the product ID, close callback,
 * preset pets and retry flag, then Show picks the flow from the product ID. Both flows fill
 * _gainUserPets, either from Initialize or from an ApiRequest.PetSpinSummon callback, and wait for
 * it to be non-empty before the reveal. In the six-egg flow, Animator events routed through
 * OnAnimationTrigger, tween onFinished delegates and timed Invoke calls pass control from step to
 * step, with _eggIndex as the shared cursor. Both flows end by opening PetSpinResultLayer with the
 * pets and a coupon-used flag.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Inventory.PetShop;


namespace Zenletia.World
{

	/// <summary>
	/// Scene objects are resolved by hierarchy path in GetRefObject, so renaming or moving a child
	/// in the prefab breaks that lookup.
	/// </summary>
	public class PetSpinLayer : LayerManager
	{
		GameObject _spin;          
		GameObject _nest;         
		GameObject _ground;   
		GameObject _flower;   
		GameObject _egg;           
		GameObject _eggLight;     
		GameObject _normalEgg;     
		GameObject _premiumEgg;    
		GameObject _normalEggLight;
		GameObject _premiumEggLight;
		GameObject _panda;         
		GameObject _master;       
		GameObject _title;        
		GameObject _light1;    
		GameObject _spinBlast;     
		GameObject _whiteDim;    
		ParticleSystem _particleBeforeResult1;
		ParticleSystem _particleBeforeResult2;

		PetSkillDescriptionPanel	_panelSkills;

		/// <summary>
		/// Objects animated by the single-egg flow, filled by InitAnim in this order: nest, egg,
		/// panda, master, title. Index i in obj, pos and tp, and in the toX/toY tables of
		/// ShowResultAnim, always refers to the same object.
		/// </summary>
		GameObject[] obj = new GameObject[5];
		/// <summary>
		/// Resting local positions captured in InitAnim before each object is lifted 1000 units up;
		/// later tweens are computed from these values.
		/// </summary>
		Vector3[] pos = new Vector3[5];
		/// <summary>
		/// TweenPosition components cached by SetPositionAnim and reused by ShowResultAnim, so
		/// SetPositionAnim must run first.
		/// </summary>
		TweenPosition[] tp = new TweenPosition[5];

		const int SUPER_PREMIUM_PET_COUNT = 6;

		GameObject _superSpin;
		I2.Loc.Localize _superSpinTitle;
		Animator _machineAnim;
		Animator _eggDishAnim;
		GameObject _eggBreak;

		GameObject[] _smokes = new GameObject[4];
		GameObject[] _eggs = new GameObject[6];
		UISprite[] _eggDishGrades = new UISprite[6];

		/// <summary>
		/// Cursor into _eggs, _eggDishGrades, _pets and _gainUserPets. ShootEgg advances it while
		/// eggs are shot, StartSuperSpin resets it to 0, and ShowSuperAnimPetMove advances it after
		/// each reveal.
		/// </summary>
		int _eggIndex;

		GameObject _petInfo;
		Animator _petInfoAnim;
		UITexture _petInfoIcon;
		UILabel _petInfoName;
		UISprite _petInfoGrade;
		UILabel _petInfoLevel, _petInfoPowerUpGainPetLevel;
		GameObject _petInfoNewPet, _petInfoNewPetText, _petInfoPowerUp, _petInfoRareIcon;
		UITexture _petInfoPowerUpGainPetIcon;

		GameObject[] _pets = new GameObject[6];

		GameObject _skipButton;
		GameObject _superSpinReadyText;

		List<UISprite> _sideBarLamps1 = new List<UISprite> ();
		List<UISprite> _sideBarLamps2 = new List<UISprite> ();
		TweenRotation360 _wood1TR;
		TweenRotation360 _wood2TR;

		string _productID;
		/// <summary>
		/// Pets granted by the summon. Null until Initialize or a PetSpinSummon success callback
		/// sets it; the waiting loops poll this field.
		/// </summary>
		List<UserPet> _gainUserPets;
		bool isNoRetry;
		Action<bool> _onClose;

		/// <summary>
		/// Coupon counts captured before a summon request so that IsUseCoupon can compare them with
		/// the counts afterwards. Both start at 0 and only SavePetCouponCount sets them.
		/// </summary>
		int normalPetSpinCoupon = 0;
		int premiumPetSpinCoupon = 0;

		#region Initialize
		/// <summary>
		/// Every parameter is optional and read by position: 0 product ID string, 1 close callback,
		/// 2 preset pet list, 3 no-retry flag. A missing slot leaves the field at its default, and
		/// a value of the wrong type throws InvalidCastException.
		/// </summary>
		public override void Initialize (object[] param)
		{
			base.Initialize(param);

			if (param != null && param.Length > 0)
				_productID = (string)param [0];
			
			if (param != null && param.Length > 1)
				_onClose = (Action<bool>)param [1];

			if (param != null && param.Length > 2)
				_gainUserPets = (List<UserPet>)param [2];

			if (param != null && param.Length > 3)
				isNoRetry = (bool)param [3];

			// Runs after the fields are set, because Show branches on _productID and the six-egg
			// flow reads _gainUserPets.
			Show();
		}

		/// <summary>
		/// Find returns null for a missing path, and the following .gameObject or GetComponent
		/// access then throws, so every path here must exist in the prefab.
		/// </summary>
		protected override void GetRefObject()
		{
			_spin = transform.Find("Spin").gameObject;
			_nest = _spin.transform.Find("Background/Nest").gameObject;
			_ground = _spin.transform.Find("Background/Ground").gameObject;
			_flower = _spin.transform.Find("Background/Flower").gameObject;
			_normalEgg = _spin.transform.Find("Normal_Egg").gameObject;
			_premiumEgg = _spin.transform.Find("Premium_Egg").gameObject;
			_normalEggLight = _spin.transform.Find("Normal_Eff_Light").gameObject;
			_premiumEggLight = _spin.transform.Find("Premium_Eff_Light").gameObject;
			_panda = _spin.transform.Find("Panda").gameObject;
			_master = _spin.transform.Find("Master").gameObject;
			_title = _spin.transform.Find("Title").gameObject;
			_light1 = _spin.transform.Find("Light1").gameObject;
			_spinBlast = _spin.transform.Find("Blast").gameObject;
			_particleBeforeResult1 = _spin.transform.Find("ParticleBeforeResult/Particle1").GetComponent<ParticleSystem>();
			_particleBeforeResult2 = _spin.transform.Find("ParticleBeforeResult/Particle2").GetComponent<ParticleSystem>();
			_whiteDim = transform.Find("WhiteDim").gameObject;

			_superSpin = transform.Find("EventSpin").gameObject;
			_superSpinTitle = transform.Find("EventSpin/Title/Text").GetComponent<I2.Loc.Localize>();
			_machineAnim = _superSpin.transform.Find("Content/Machine").GetComponent<Animator>();

			_eggDishAnim = _superSpin.transform.Find("Content/EggDishs").GetComponent<Animator>();
			for(int i = 0; i < _smokes.Length; i++)
				_smokes[i] = _superSpin.transform.Find("Content/Machine/Smokes/Smoke" + (i + 1)).gameObject;
			// The loop bound is _pets.Length, and it fills _eggs and _eggDishGrades, so all three
			// arrays must keep the same length (6).
			for(int i = 0; i < _pets.Length; i++) {
				_eggs[i] = _superSpin.transform.Find("Content/Eggs/Egg" + (i + 1)).gameObject;
				_eggDishGrades[i] = _superSpin.transform.Find("Content/EggDishs/EggDish" + (i + 1) + "/Sprite").GetComponent<UISprite>();
			}
			_eggBreak = _superSpin.transform.Find("Content/EggBreak").gameObject;

			_petInfo = _superSpin.transform.Find("Content/PetInfo").gameObject;
			_petInfoAnim = _superSpin.transform.Find("Content/PetInfo").GetComponent<Animator>();
			_petInfoIcon = _superSpin.transform.Find("Content/PetInfo/Pet/Icon").GetComponent<UITexture>();
			_petInfoName = _superSpin.transform.Find("Content/PetInfo/Name").GetComponent<UILabel>();
			_petInfoGrade = _superSpin.transform.Find("Content/PetInfo/Grade").GetComponent<UISprite>();
			_petInfoLevel = _superSpin.transform.Find("Content/PetInfo/Pet/Level").GetComponent<UILabel>();
			_petInfoNewPet = _superSpin.transform.Find("Content/PetInfo/Effect/NewPet").gameObject;
			_petInfoNewPetText = _superSpin.transform.Find("Content/PetInfo/Effect/NewPet/NewPetText").gameObject;
			_petInfoPowerUp = _superSpin.transform.Find("Content/PetInfo/Effect/PowerUp").gameObject;
			_petInfoPowerUpGainPetIcon = _superSpin.transform.Find("Content/PetInfo/Effect/PowerUp/GainPet/GainPetIcon").GetComponent<UITexture>();
			_petInfoPowerUpGainPetLevel = _superSpin.transform.Find("Content/PetInfo/Effect/PowerUp/GainPet/GainPetLevel").GetComponent<UILabel>();
			_petInfoRareIcon = _superSpin.transform.Find("Content/PetInfo/Effect/SpRare").gameObject;
			// Both the pet-info and machine Animators route their events into OnAnimationTrigger.
			// That is how clip timing drives ShootEgg, the wood spin, PowerUpPetLevel and the end
			// of the ready phase.
			_petInfoAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			for(int i = 0; i < _pets.Length; i++) {
				_pets[i] = _superSpin.transform.Find("Content/Pets/Pet" + (i + 1)).gameObject;
			}

			_skipButton = _superSpin.transform.Find ("Content/SkipButton").gameObject;
			_superSpinReadyText= _superSpin.transform.Find ("Content/ReadyText").gameObject;

			_panelSkills = _superSpin.transform.Find("Skill").gameObject.AddComponent<PetSkillDescriptionPanel>();

			_machineAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			_sideBarLamps1.Add(_superSpin.transform.Find("Background/SideBar1/Lamp").GetComponent<UISprite>());
			_sideBarLamps2.Add(_superSpin.transform.Find("Background/SideBar2/Lamp").GetComponent<UISprite>());

			_wood1TR = _superSpin.transform.Find("Title/Wood1").GetComponent<TweenRotation360>();
			_wood2TR = _superSpin.transform.Find("Title/Wood2").GetComponent<TweenRotation360>();
		}

		/// <summary>
		/// Resets both flows to hidden, so nothing is visible until Show selects a flow; the ready
		/// text starts visible and StartSuperSpin hides it.
		/// </summary>
		protected override void SetActiveStatus()
		{
			_spin.SetActive(false);
			_superSpin.SetActive(false);

			_normalEgg.SetActive(false);
			_premiumEgg.SetActive(false);
			_normalEggLight.SetActive(false);
			_premiumEggLight.SetActive(false);
			_light1.SetActive(false);
			_spinBlast.SetActive(false);
			_whiteDim.SetActive(false);

			_eggBreak.SetActive(false);

			_petInfo.SetActive(false);
			_petInfoNewPet.SetActive(false);
			_petInfoPowerUp.SetActive(false);
			_petInfoRareIcon.SetActive(false);

			_skipButton.SetActive(false);
			_superSpinReadyText.SetActive(true);
		}
		#endregion

		#region PetSpinAnim
		/// <summary>
		/// Shows the layer at once, with no slide direction and zero duration. Then, for any
		/// product ID other than the five listed, it starts the six-egg flow; for those five, this
		/// method does nothing further.
		/// </summary>
		private void Show()
		{
			Hashtable showOption = new Hashtable();
			showOption.Add("direction", LayerManager.Direction.NONE);
			showOption.Add("duration", 0f);

			Show(null, showOption);

			if (_productID == "TP002" || _productID == "TP003") {
				//6편성녹 6편성프 제거
			} else if (_productID == "TP001" || _productID == "TP004" || _productID == "SP006") {
			} else {
				InitSuperAnim ();
			}
		}

		/// <summary>
		/// Sets up the single-egg flow. TP001, TP004 and SP006 use the premium egg and light, and
		/// every other ID uses the normal pair. Each animated object is then lifted 1000 units
		/// above its resting position so SetPositionAnim can drop it into place.
		/// </summary>
		private void InitAnim()
		{
			_spin.SetActive(true);
			_superSpin.SetActive(false);

			if (_productID == "TP001" || _productID == "TP004" || _productID == "SP006") {
				_egg = _premiumEgg;
				_eggLight = _premiumEggLight;
			} else {
				_egg = _normalEgg;
				_eggLight = _normalEggLight;
			}

			_egg.SetActive(true);

			obj[0] = _nest;
			obj[1] = _egg;
			obj[2] = _panda;
			obj[3] = _master;
			obj[4] = _title;

			for (int i = 0; i < obj.Length; i++) {
				obj[i].SetActive(true);		// description 클립이 꺼져 있을때 하위 UITweener가 비활성화 되는 문제 해결

				pos[i] = obj[i].transform.localPosition;
				// Example: a nest resting at (0, -200) is moved to (0, 800), and its resting value
				// is kept in pos[0].
				obj[i].transform.localPosition = new Vector3(pos[i].x, 1000 + pos[i].y, 0);
			}
		}

		private void ShowPetSpinAnim()
		{
			StartCoroutine(GetPetSpin());
		}

		private IEnumerator ShowSpecialPetSpinAnim()
		{
			InitAnim();

			yield return StartCoroutine(SetPositionAnim());
			yield return StartCoroutine(ShowSpinAnim());
			yield return StartCoroutine(ShowResultAnim());

			ShowPetSpinResultLayer();
		}

		private IEnumerator SetPositionAnim()
		{
			for (int i = 0; i < obj.Length; i++) {
				// Each object must carry a TweenPosition; the component is cached in tp for reuse
				// by ShowResultAnim.
				tp[i] = obj[i].GetComponent<TweenPosition>();

				tp[i].from = new Vector3(pos[i].x, 1000 + pos[i].y, 0);
				tp[i].to = new Vector3(pos[i].x, pos[i].y, 0);
				tp[i].duration = 0.2f;
				// The staggered delays are 0, 0.1, 0.2, 0.3 and 0.4 s, each with a 0.2 s drop. The
				// last object lands at 0.4 + 0.2 = 0.6 s, which is the wait below.
				tp[i].delay = 0.1f * i;
				tp[i].method = UITweener.Method.EaseOut;
				tp[i].PlayForward();
			}

			yield return new WaitForSeconds(0.6f);
		}

		/// <summary>
		/// Single-egg summon: TP002 and TP003 request NORMAL and every other ID requests PREMIUM;
		/// TP003 and TP004 also send retry = true. Coupon counts are captured before the request,
		/// and the animation starts only after the callback has filled _gainUserPets.
		/// </summary>
		private IEnumerator GetPetSpin()
		{
			PetSummonType petSummonType = PetSummonType.NORMAL;
			bool isRetry = false;

			if (_productID == "TP002" || _productID == "TP003") {
				petSummonType = PetSummonType.NORMAL;
			} else {
				petSummonType = PetSummonType.PREMIUM;
			}

			if (_productID == "TP003" || _productID == "TP004")
				isRetry = true;

			SavePetCouponCount ();

			Hashtable ht = new Hashtable();
			ht.Add("petSummonType", petSummonType.ToString());
			ht.Add("retry", isRetry);
			ApiRequest.PetSpinSummon(ht).Call((result) => {
				_gainUserPets = result.newPets;
				PetInspector.instance.petNormalSpinAllMax = result.petNormalSpinAllMax;
				PetInspector.instance.petPremiumSpinAllMax= result.petPremiumSpinAllMax;
				PetInspector.instance.petSuperPremiumSpinAllMax= result.petSuperPremiumSpinAllMax;
				PetInspector.instance.petNormalSixSpinAllMax = result.petNormalSixSpinAllMax;
				PetInspector.instance.petPremiumSixAllMax = result.petPremiumSixAllMax;
				PetInspector.instance.petPremiumSummonType = result.petPremiumSummonType;
				PetInspector.instance.displayBonusPlatinumPetNums = result.displayBonusPlatinumPetNums;
			},
			(apiErrorType) => {
				// On an API error the layer switches back to PetShopLayer, passing the close
				// callback on.
				SceneManager.instance.ShowLayer ("PetShopLayer", SceneManager.HidePrevLayerType.ONE, new object[]{_onClose});
			}
			);

			// Polls every 0.1 s, because the result arrives through the callback and not as a
			// return value.
			while (_gainUserPets == null) {
				yield return new WaitForSeconds(0.1f);
			}

			InitAnim();

			yield return StartCoroutine(SetPositionAnim());
			yield return StartCoroutine(ShowSpinAnim());
			yield return StartCoroutine(ShowResultAnim());

			ShowPetSpinResultLayer();
		}

		/// <summary>
		/// Swaps the panda and master sprites every 0.2 s while the loading sound plays and the
		/// light spins and pulses.
		/// </summary>
		private IEnumerator ShowSpinAnim()
		{
			SoundManager.instance.PlaySound("summon_loading", false);

			int i = 0;
			int minPlayTime = 0;

			string[] pandaImage = new string[]{"psm_pd_ani_02", "psm_pd_ani_01"};
			string[] masterImage = new string[]{"psm_pd_ani_03", "psm_pd_ani_04"};

			_light1.SetActive(true);
			_eggLight.SetActive(true);
			_light1.GetComponent<TweenRotation360>().PlayForward();
			_eggLight.GetComponent<TweenAlpha>().PlayForward();

			// The loop continues while no pets are present, while i is 1, or for fewer than 8
			// frames (1.6 s). Because i goes 1, 0, 1, 0 and the loop can only exit with i == 0,
			// the last frame shown is always pandaImage[0] and masterImage[0].
			while (_gainUserPets == null || _gainUserPets.Count == 0 || i == 1 || minPlayTime < 8) {
				i = (i + 1) % 2;
				minPlayTime++;
				_panda.transform.Find("Head").GetComponent<UISprite>().spriteName = pandaImage[i];
				_master.transform.Find("Body").GetComponent<UISprite>().spriteName = masterImage[i];

				yield return new WaitForSeconds(0.2f);
			}
		}

		private IEnumerator ShowResultAnim()
		{
			SoundManager.instance.StopSound("summon_loading");
			SoundManager.instance.PlaySound("summon_boom", false);

			_egg.transform.Find("Oops").gameObject.SetActive(true);
			_panda.transform.Find("Oops").gameObject.SetActive(true);
			_master.transform.Find("Oops").gameObject.SetActive(true);

			// The Oops mark offset depends on the head frame. When this runs right after
			// ShowSpinAnim the head is on "psm_pd_ani_02", so the (40, -50) branch is the one
			// taken there.
			if (string.Equals(_panda.transform.Find("Head").GetComponent<UISprite>().spriteName, "psm_pd_ani_02")) {
				_panda.transform.Find("Oops").transform.localPosition = new Vector3(40f, -50f, 0f);
			} else {
				_panda.transform.Find("Oops").transform.localPosition = new Vector3(40f, -40f, 0f);
			}

            _light1.GetComponent<TweenRotation360>().enabled = false;
            _eggLight.GetComponent<TweenAlpha>().enabled = false;

            yield return new WaitForSeconds(0.5f);

			if (null != _particleBeforeResult1) 
				_particleBeforeResult1.Stop (true);
			
			if (null != _particleBeforeResult2) 
				_particleBeforeResult2.Stop (true);

			// EventDelegate.Add appends to the finish list. When the scale tween ends, the light
			// is reset and hidden so it can play again.
			EventDelegate.Add(_light1.GetComponent<TweenScale>().onFinished, () => {
				_light1.GetComponent<TweenScale>().enabled = false;
				_light1.GetComponent<TweenScale>().ResetToBeginning();

				_light1.SetActive(false);
			});
			_light1.GetComponent<TweenScale>().PlayForward();

			_title.SetActive(false);
			_eggLight.SetActive(false);
			_egg.transform.Find("Oops").gameObject.SetActive(false);

			// Per-object offsets in obj order: the nest drops 100, the egg and title stay put, the
			// panda flies 500 left and the master 500 right, both rising 100, all over 0.5 s
			// linear.
			float[] toX = new float[]{0f, 0f, -500f, 500f, 0f};
			float[] toY = new float[]{-100f, 0f, 100f, 100f, 0f};

			for (int i = 0; i < obj.Length; i++) {
				// Rewinds the tweens left at their end state by SetPositionAnim before giving them
				// new from/to values.
				tp[i].ResetToBeginning();

				tp[i].from = new Vector3(pos[i].x, pos[i].y, 0);
				tp[i].to = new Vector3(pos[i].x + toX[i], pos[i].y + toY[i], 0);
				tp[i].duration = 0.5f;
				tp[i].delay = 0f;
				tp[i].method = UITweener.Method.Linear;
				tp[i].PlayForward();
			}

			_nest.GetComponent<TweenRotation360>().PlayForward();
			_nest.GetComponent<TweenScale>().PlayForward();
			_nest.GetComponent<TweenAlpha>().PlayForward();

            _ground.GetComponent<TweenAlpha>().PlayForward ();

            _flower.SetActive(false);
			foreach (UITweener ut in _egg.GetComponentsInChildren<UITweener>() ){
				ut.PlayForward();
			}

			_panda.GetComponent<TweenRotation360>().PlayForward();
			_panda.GetComponent<TweenScale>().PlayForward();
			foreach (TweenAlpha ut in _panda.GetComponentsInChildren<TweenAlpha>() ){
				ut.PlayForward();
			}

			_master.GetComponent<TweenRotation360>().PlayForward();
			_master.GetComponent<TweenScale>().PlayForward();
			foreach (TweenAlpha ut in _master.GetComponentsInChildren<TweenAlpha>() ){
				ut.PlayForward();
			}

			// Timeline from here: blast on at 0, white flash at 0.3 s, blast off at 1.3 s, flash
			// starts fading at 1.9 s and is hidden at 2.5 s. Adding the 0.5 s wait above, the
			// burst takes 3.0 s before the result layer opens.
			_spinBlast.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			_whiteDim.SetActive(true);

			yield return new WaitForSeconds(1.0f);
			_spinBlast.SetActive(false);

			yield return new WaitForSeconds(0.6f);
			_whiteDim.GetComponent<TweenAlpha>().PlayReverse();

			yield return new WaitForSeconds(0.6f);
			_whiteDim.SetActive(false);
		}
		#endregion

		#region SuperPetSpinAnim
		/// <summary>
		/// Shows the six-egg machine and clears the skill panel with pet number -1. It then picks
		/// the title and the dish-grade display by product ID and starts the ready loop.
		/// </summary>
		private void InitSuperAnim()
		{
			_spin.SetActive(false);
			_superSpin.SetActive(true);
			_panelSkills.Init(-1, 3);

			// [model.EncounterFestival] 이벤트 펫스핀
			if (_productID == "TP012") {
				// For TP012 and TP017 the grade dishes start hidden; ShowSuperAnimPetInfo shows
				// each one as its pet is revealed.
				_superSpinTitle.SetTerm("Sprite.World.Text03.premium6_title", "_Space");
				for(int i = 0; i < _eggDishGrades.Length; i++) {
					_eggDishGrades[i].gameObject.SetActive(false);
				}
			} else if (_productID == "TP017") {	// 알수 없는 이벤트 펫
				_superSpinTitle.SetTerm("Sprite.World.Text03.normal6_title", "_Space");
				for(int i = 0; i < _eggDishGrades.Length; i++) {
					_eggDishGrades[i].gameObject.SetActive(false);
				}
			}
			else {
				_superSpinTitle.SetTerm("Sprite.World.Text02.superpremium_title", "Atlas.World.Text02");
				for(int i = 0; i < _eggDishGrades.Length; i++) {
					_eggDishGrades[i].gameObject.SetActive(true);
				}

				// The comparison relies on the enum order of PetSummonType: any type from
				// PREMIUM_NO1_MOVIE to PREMIUM_NO4_MOVIE shows a platinum last dish, and any other
				// type shows a legend one.
				if(PetInspector.instance.petSuperPremiumSummonType >= PetSummonType.PREMIUM_NO1_MOVIE
					&& PetInspector.instance.petSuperPremiumSummonType <= PetSummonType.PREMIUM_NO4_MOVIE)
					_eggDishGrades[5].spriteName = "psm_bg_plat";
				else
					_eggDishGrades[5].spriteName = "psm_bg_legend";
			}
			
			ShowSuperAnimReady();
		}

		/// <summary>
		/// Six-egg summon request: TP012 maps to PREMIUM_SIX, TP017 to NORMAL_SIX, and anything
		/// else to the type stored in PetInspector. Retry is always false, and success stores the
		/// pets, then runs InitSuperAnim again.
		/// </summary>
		private void GetSuperPetSpin()
		{
			PetSummonType petSummonType;
			if( _productID == "TP012" ) {
				petSummonType = PetSummonType.PREMIUM_SIX;
			}  else if (_productID == "TP017") {
				petSummonType = PetSummonType.NORMAL_SIX;
			} else {
				petSummonType = PetInspector.instance.petSuperPremiumSummonType;
			}
				
			Hashtable ht = new Hashtable();
			ht.Add("petSummonType", petSummonType.ToString());
			ht.Add("retry", false);
			ApiRequest.PetSpinSummon(ht).Call((result) => {
				_gainUserPets = result.newPets;
				PetInspector.instance.petNormalSpinAllMax = result.petNormalSpinAllMax;
				PetInspector.instance.petPremiumSpinAllMax= result.petPremiumSpinAllMax;
				PetInspector.instance.petSuperPremiumSpinAllMax= result.petSuperPremiumSpinAllMax;				
				PetInspector.instance.petNormalSixSpinAllMax = result.petNormalSixSpinAllMax;
				PetInspector.instance.petPremiumSixAllMax = result.petPremiumSixAllMax;
				PetInspector.instance.petPremiumSummonType = result.petPremiumSummonType;
				// Unlike the single-egg callback, this one also refreshes the stored super-premium
				// summon type.
				PetInspector.instance.petSuperPremiumSummonType = result.petSuperPremiumSummonType;

				InitSuperAnim();

			},
			(apiErrorType) => {
				SceneManager.instance.ShowLayer ("PetShopLayer", SceneManager.HidePrevLayerType.ONE, new object[]{_onClose});
			}
			);
		}

		/// <summary>
		/// The lamp loop runs from here with no stop of its own; enabling both Animators starts the
		/// machine clip, whose events then drive ShootEgg and EndSuperAnimReady.
		/// </summary>
		private void ShowSuperAnimReady()
		{
			SetSideBarLamps();
			StartCoroutine(UpdateSideBarLamps());
			_machineAnim.enabled = true;
			_eggDishAnim.enabled = true;
		}

		private void EndSuperAnimReady()
		{
			StartCoroutine(StartSuperSpin());
		}

		/// <summary>
		/// Clones the first lamp of each side bar 13 times, so each list holds 14 lamps. Example: i
		/// = 1 gives y = 375 - 58 = 317, and i = 13 gives y = 375 - 754 = -379.
		/// </summary>
		private void SetSideBarLamps()
		{
			for (int i = 1; i < 14; i++) {
				UISprite sideBarLamp = Instantiate(_sideBarLamps1[0]);
				sideBarLamp.transform.parent = _sideBarLamps1[0].transform.parent;
				sideBarLamp.transform.localPosition = new Vector3(_sideBarLamps1[0].transform.localPosition.x, 375 - 58 * i, 0);
				sideBarLamp.transform.localScale = new Vector3(1, 1, 1);
				_sideBarLamps1.Add(sideBarLamp);

				UISprite sideBarLamp2 = Instantiate(_sideBarLamps2[0]);
				sideBarLamp2.transform.parent = _sideBarLamps2[0].transform.parent;
				sideBarLamp2.transform.localPosition = new Vector3(_sideBarLamps2[0].transform.localPosition.x, 375 - 58 * i, 0);
				sideBarLamp2.transform.localScale = new Vector3(1, 1, 1);
				_sideBarLamps2.Add(sideBarLamp2);			
			}
		}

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
		/// Blinks the side-bar lamps in a checker pattern. Adjacent lamps and the two bars always
		/// show opposite sprites, and the pattern flips every 0.2 s for as long as the coroutine
		/// runs.
		/// </summary>
		private IEnumerator UpdateSideBarLamps()
		{
			string[] sidebarLamp;
			
			// [model.EncounterFestival] 이벤트 석상
			if(_productID == "TP017")
			{
				sidebarLamp = new string[]{"normal6_sidebar_lamp_01", "normal6_sidebar_lamp_02"};
			}
			else
			{
				sidebarLamp = new string[] {"superpremium_sidebar_lamp_01", "superpremium_sidebar_lamp_02"};
			}
			
			bool isLamp = true;

			while (true) {
				// Indexes both lists with the count of the first, which holds because
				// SetSideBarLamps adds to both in pairs.
				for (int i = 0; i < _sideBarLamps1.Count; i++) {
					if (i % 2 == 0) {
						_sideBarLamps1[i].spriteName = isLamp ? sidebarLamp[0] : sidebarLamp[1];
						_sideBarLamps2[i].spriteName = isLamp ? sidebarLamp[1] : sidebarLamp[0];
					} else {
						_sideBarLamps1[i].spriteName = isLamp ? sidebarLamp[1] : sidebarLamp[0];
						_sideBarLamps2[i].spriteName = isLamp ? sidebarLamp[0] : sidebarLamp[1];
					}					
				}

				isLamp = !isLamp;
				yield return new WaitForSeconds(0.2f);
			}
		}

		/// <summary>
		/// Fired by the PetSpinPowerUp clip. ShowSuperAnimPetInfo first shows Lv.1 and a merged pet
		/// at level - 1, and this swaps in the real level with a scale pop. Example: level 3 shows
		/// Lv.1 with a Lv.2 gain pet, then Lv.3.
		/// </summary>
		private void PowerUpPetLevel()
		{
			_petInfoLevel.text = string.Format ("Lv.{0}", _gainUserPets [_eggIndex].level);
			_petInfoLevel.GetComponent<TweenScale> ().ResetToBeginning ();
			_petInfoLevel.GetComponent<TweenScale> ().PlayForward ();
		}

		/// <summary>
		/// Drops egg _eggIndex into its slot with a grade-based sprite and sound, then advances the
		/// cursor so the next ShootEgg event fills the next slot.
		/// </summary>
		private void ShootEgg()
		{
			try {
				GameObject egg = _eggs[_eggIndex];

				if (egg != null)
				{
					egg.SetActive(true);
					Pet p = PetInspector.instance.GetPetInfo(_gainUserPets[_eggIndex].pet, true);
					if( p != null )
					{
						// Platinum and legend pets get the premium egg sprite, its particle effect
						// and the platinum sound; any other grade, and any pet GetPetInfo cannot
						// find, gets the gold egg.
						if( p.grade == PET_GRADE.PLATINUM || p.grade == PET_GRADE.LEGEND )
						{
							SoundManager.instance.PlaySound("petspin_super_shootegg_platinum", false);
							egg.GetComponent<UISprite>().spriteName = "superpremium_egg_premium";
							egg.transform.Find("Particle").gameObject.SetActive(true);
						}
						else
						{
							SoundManager.instance.PlaySound("petspin_super_shootegg_normal", false);
							egg.GetComponent<UISprite>().spriteName = "superpremium_egg_gold";
						}
					}

					TweenPosition tp = egg.GetComponent<TweenPosition>();
					// Falls from y = 450 to 0 over 0.5 s. The finish delegate switches off the
					// particle, then squashes the egg from 0.4 to (0.45, 0.35) in 0.15 s and plays
					// it back.
					tp.from = new Vector3(egg.transform.localPosition.x, 450, 0);
					tp.to = new Vector3(egg.transform.localPosition.x, 0, 0);
					tp.duration = 0.5f;
					EventDelegate.Set(tp.onFinished, () => {
						if (egg.transform.Find("Particle").gameObject.activeSelf) {
							egg.transform.Find("Particle").gameObject.SetActive(false);
						}

						// anim 문제로 인해 추가
						TweenScale eggTS = egg.GetComponent<TweenScale>();
						eggTS.ResetToBeginning();
						eggTS.from = new Vector3(0.4f, 0.4f, 1f);
						eggTS.to = new Vector3(0.45f, 0.35f, 1f);
						eggTS.duration = 0.15f;
						EventDelegate.Set(eggTS.onFinished, () => { 
							eggTS.onFinished.Clear(); 
							eggTS.PlayReverse();
						});
						eggTS.PlayForward();
					});
					tp.PlayForward();

					// The cursor only advances when the slot holds an egg.
					_eggIndex++;
				}
			}
			catch (IndexOutOfRangeException) 
			{
				// An _eggIndex past the end of _eggs throws IndexOutOfRangeException here, which
				// returns the user to PetShopLayer.
				SceneManager.instance.ShowLayer ("PetShopLayer", SceneManager.HidePrevLayerType.ONE, new object[]{_onClose});
			}
		}

		/// <summary>
		/// Replays four machine smoke puffs from their start values. Each puff hides itself when
		/// its position tween ends and clears that finish handler, so the next call can set it
		/// again.
		/// </summary>
		private void ShowSmokes()
		{
			for (int i = 0; i < 4; i++) {
				_smokes[i].SetActive(true);

				TweenScale ts = _smokes[i].GetComponent<TweenScale>();
				TweenPosition tp = _smokes[i].GetComponent<TweenPosition>();
				TweenAlpha ta = _smokes[i].GetComponent<TweenAlpha>();

				ts.ResetToBeginning();
				tp.ResetToBeginning();
				ta.ResetToBeginning();

				EventDelegate.Set(tp.onFinished, () => { 
					tp.onFinished.Clear(); 
					tp.gameObject.SetActive(false);
				});

				ts.PlayForward();
				tp.PlayForward();
				ta.PlayForward();
			}
		}

		/// <summary>
		/// Started when the ready clip ends. It waits until pets exist, then restarts the cursor at
		/// 0, because ShootEgg has advanced it while the eggs were being shot.
		/// </summary>
		private IEnumerator StartSuperSpin()
		{
			while (_gainUserPets == null || _gainUserPets.Count == 0) {
				yield return new WaitForSeconds(0.2f);
			}

			_eggIndex = 0;
			if (_superSpinReadyText.activeSelf)	_superSpinReadyText.SetActive (false);

			MoveEgg();
		}

		/// <summary>
		/// Moves egg _eggIndex from its slot to (0, 180) while scaling it from 0.4 to 1 over 0.3 s.
		/// When the scale ends, the egg breaks 0.3 s later.
		/// </summary>
		private void MoveEgg()
		{
			try {
				GameObject egg = _eggs[_eggIndex];

				if (egg != null)
				{
					TweenPosition tp = egg.GetComponent<TweenPosition>();
					tp.ResetToBeginning();
					tp.from = new Vector3(egg.transform.localPosition.x, 0, 0);
					tp.to = new Vector3(0, 180, 0);
					tp.duration = 0.3f;
					tp.method = UITweener.Method.EaseOut;

					TweenScale ts = egg.GetComponent<TweenScale>();
					ts.ResetToBeginning();
					ts.from = new Vector3(0.4f, 0.4f, 1f);
					ts.to = new Vector3(1f, 1f, 1f);
					ts.duration = 0.3f;
					EventDelegate.Set(ts.onFinished, () => { 
						Invoke("ShowSuperAnimEggBreak", 0.3f);
					});

					tp.PlayForward();
					ts.PlayForward();
				}
			}
			catch (IndexOutOfRangeException) 
			{
				SceneManager.instance.ShowLayer ("PetShopLayer", SceneManager.HidePrevLayerType.ONE, new object[]{_onClose});
			}
		}

		/// <summary>
		/// Swaps the egg for the break effect with a platinum or normal variant. The pet info
		/// appears at 0.5 s, before EndSuperAnimEggBreak clears the effect at 1 s.
		/// </summary>
		private void ShowSuperAnimEggBreak()
		{
			// No try/catch here: _eggIndex must be within range, which MoveEgg already checked for
			// the same index.
			GameObject egg = _eggs[_eggIndex];
			if (egg != null)
			{
				SoundManager.instance.PlaySound("petspin_break_egg", false);
				egg.SetActive(false);
				_eggBreak.SetActive(true);

				Pet p = PetInspector.instance.GetPetInfo(_gainUserPets[_eggIndex].pet, true);
				if( p != null )
				{
					if( p.grade == PET_GRADE.PLATINUM || p.grade == PET_GRADE.LEGEND )
					{
						_eggBreak.transform.Find("Platinum").gameObject.SetActive(true);
					}
					else
					{
						_eggBreak.transform.Find("Normal").gameObject.SetActive(true);
					}
				}

				Invoke("EndSuperAnimEggBreak", 1f);
				Invoke("ShowSuperAnimPetInfo", 0.5f);
			}
		}

		private void EndSuperAnimEggBreak()
		{
			_eggBreak.SetActive(false);
			_eggBreak.transform.Find("Platinum").gameObject.SetActive(false);
			_eggBreak.transform.Find("Normal").gameObject.SetActive(false);
		}

		/// <summary>
		/// Fills the pet-info card for pet _eggIndex, reveals its dish grade, and thumbnails the
		/// icon into the matching _pets slot. An out-of-range index is caught and the call does
		/// nothing.
		/// </summary>
		private void ShowSuperAnimPetInfo()
		{
			try {
				Pet p = PetInspector.instance.GetPetInfo(_gainUserPets[_eggIndex].pet, true);
				
				if ( p != null)
				{
					_petInfo.SetActive(true);
					_petInfoIcon.mainTexture = PetInspector.instance.GetTextureLarge (p.petString);
					_petInfoIcon.MakePixelPerfect ();
					_petInfoName.text = ScriptLocalization.Get("Text.Pet." + p.num + ".Name");
					_petInfoGrade.spriteName = PetInspector.instance.GetGradeSpriteName(p.num);
					_eggDishGrades[_eggIndex].gameObject.SetActive(true);
					_eggDishGrades[_eggIndex].spriteName = _petInfoGrade.spriteName;

					// Level above 1 takes the power-up path: the PetSpinPowerUp clip's events
					// later call PowerUpPetLevel and, through EndPowerUpAnim, EndSuperAnimPetInfo.
					// Level 1 or less takes the new-pet path, where the text tween's finish
					// schedules EndSuperAnimPetInfo after 0.5 s.
					if (_gainUserPets[_eggIndex].level > 1)
					{
						SoundManager.instance.PlaySound("petspin_upgrade_pet_on", false);

						_petInfoNewPet.SetActive(false);
						_petInfoPowerUp.SetActive(true);
						_petInfoLevel.text = "Lv.1";
						_petInfoPowerUpGainPetLevel.text = string.Format("Lv.{0}", _gainUserPets[_eggIndex].level - 1);
						_petInfoPowerUpGainPetIcon.mainTexture = _petInfoIcon.mainTexture;

						_petInfoAnim.enabled = true;
						_petInfoAnim.Play("PetSpinPowerUp");
					}
					else
					{
						SoundManager.instance.PlaySound("petspin_new_pet_on", false);

						_petInfoNewPet.SetActive(true);
						_petInfoPowerUp.SetActive(false);
						_petInfoLevel.text = string.Format("Lv.{0}", _gainUserPets[_eggIndex].level);

						// A new TweenScale component is added to the text on each call and set to
						// shrink from 2x to 1x over 0.9 s.
						TweenScale ts = _petInfoNewPetText.AddComponent<TweenScale>();
						ts.ResetToBeginning();
						ts.from = new Vector3(2f, 2f, 1f);
						ts.to = Vector3.one;
						ts.duration = 0.9f;
						ts.method = UITweener.Method.BounceIn;
						EventDelegate.Set(ts.onFinished, () => { 
							ts.onFinished.Clear(); 
							Invoke("EndSuperAnimPetInfo", 0.5f);
						});
						ts.PlayForward();

						_petInfoIcon.GetComponent<TweenScale>().PlayForward();

						_petInfo.transform.Find("Effect/Light").gameObject.SetActive(true);
						_petInfo.transform.Find("Effect/Light").transform.localPosition = new Vector3(0, 0, 0);
						_petInfo.transform.Find("Effect/Light").transform.localScale = new Vector3(1, 1, 1);
					}

					TweenAlpha iconTA = _petInfoIcon.GetComponent<TweenAlpha>();
					iconTA.ResetToBeginning();
					iconTA.PlayForward();

					TweenAlpha lightTA1 = _petInfo.transform.Find("Effect/Light/Light1").GetComponent<TweenAlpha>();
					lightTA1.ResetToBeginning();
					lightTA1.PlayForward();

					TweenAlpha lightTA2 = _petInfo.transform.Find("Effect/Light/Light2").GetComponent<TweenAlpha>();
					lightTA2.ResetToBeginning();
					lightTA2.PlayForward();

					// Platinum and legend each set their own localized rare badge; every other
					// grade hides it.
					if (p.grade == PET_GRADE.PLATINUM) {
						I2.Loc.Localize loc = _petInfoRareIcon.GetComponent<I2.Loc.Localize>();
						loc.SetTerm("Sprite.World.Text01.rare_01", "Atlas.World.Text01");
						_petInfoRareIcon.SetActive(true);
					} else if (p.grade == PET_GRADE.LEGEND) {
						I2.Loc.Localize loc = _petInfoRareIcon.GetComponent<I2.Loc.Localize>();
						loc.SetTerm("Sprite.World.Text02.legend_txt", "Atlas.World.Text02");
						_petInfoRareIcon.SetActive(true);
					} else {
						_petInfoRareIcon.SetActive(false);
					}

					_pets[_eggIndex].GetComponent<UITexture>().mainTexture = _petInfoIcon.mainTexture;

					//스킬정보 Update
					_panelSkills.Init(p.num, 3);

					if (p.grade == PET_GRADE.PLATINUM)
						SoundManager.instance.PlaySound("result_global_ranking", false);
					else
						SoundManager.instance.PlaySound("summon_basic", false);
				}
			}
			catch (IndexOutOfRangeException) 
			{
			}
		}

		/// <summary>
		/// Hides the card, then flies the revealed pet to its slot and, if an egg is left, starts
		/// the next one. ShowSuperAnimPetMove advances _eggIndex first, so after the sixth pet the
		/// index is 6 and MoveEgg is not called.
		/// </summary>
		private void EndSuperAnimPetInfo()
		{
			_petInfo.SetActive(false);
			_petInfoAnim.enabled = false;

			ShowSuperAnimPetMove();
			if (_eggIndex < _eggs.Length) MoveEgg();
		}

		private void ShowSuperAnimPetMove()
		{
			// Runs before the cursor advances, so this is the slot of the pet just revealed.
			GameObject pet = _pets[_eggIndex];

			if (pet != null)
			{
				TweenScale ts = pet.GetComponent<TweenScale>();
				ts.ResetToBeginning();
				// Set replaces any earlier handler; the handler clears itself before moving on, so
				// a reused tween does not fire it twice.
				EventDelegate.Set(ts.onFinished, () => {  
					ts.onFinished.Clear();
					EndSuperAnimPetMove();
				});

				pet.SetActive(true);
			}

			_eggIndex++;
		}

		/// <summary>
		/// Checked after the slot tween finishes, when _eggIndex already points past the pet that
		/// just moved. Once all six are placed, the result layer opens after 0.5 s; otherwise the
		/// skip button is shown.
		/// </summary>
		private void EndSuperAnimPetMove()
		{
			if (_eggIndex >= _eggs.Length) {
				Invoke("ShowPetSpinResultLayer", 0.5f);
			} else {
				_skipButton.SetActive (true);
			}
		}
		#endregion

		#region AnimationEvent
		/// <summary>
		/// Dispatches Animator events by their string parameter; any string not listed is ignored.
		/// </summary>
		private void OnAnimationTrigger(AnimationEvent e)
		{
			switch (e.stringParameter) {
			case "PlayWoodAnim":
				PlayWoodAnim();
				break;
			case "StopWoodAnim":
				StopWoodAnim();
				break;
			// One machine event both drops an egg and puffs the smokes.
			case "ShootEgg":
				ShootEgg();
				ShowSmokes();
				break;
			case "EndSuperAnimReady":
				StopWoodAnim();
				EndSuperAnimReady();
				break;
			case "EndSuperAnimEggBreak":
				EndSuperAnimEggBreak();
				break;
			case "ShowSuperAnimPetInfo":
				ShowSuperAnimPetInfo();
				break;
			case "PowerUpPetLevel":
				PowerUpPetLevel();
				break;
			case "EndPowerUpAnim":
				// Delays the end of the power-up reveal by 0.5 s, matching the delay used for new
				// pets.
				Invoke("EndSuperAnimPetInfo", 0.5f);
				break;
			}
		}
		#endregion

		#region SpinResult

		/// <summary>
		/// Opens the result layer with product ID, pets, close callback, no-retry flag, a null slot
		/// and the coupon-used flag in that order, then raises the spin event with the same pets.
		/// </summary>
		private void ShowPetSpinResultLayer()
		{
            SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { _productID, _gainUserPets, _onClose, isNoRetry, null, IsUseCoupon() });
            ClientEvents.SpinPets(_gainUserPets);

		}

		/// <summary>
		/// Stops both reveal sounds that may still be playing, then opens the result layer with the
		/// same arguments as ShowPetSpinResultLayer.
		/// </summary>
		private void PetSpinSkip()
		{

			SoundManager.instance.StopSound ("petspin_new_pet_on");
			SoundManager.instance.StopSound ("petspin_upgrade_pet_on");

			SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { _productID, _gainUserPets, _onClose, isNoRetry, null, IsUseCoupon() });
			ClientEvents.SpinPets(_gainUserPets);
		}

		private void SavePetCouponCount()
		{
			normalPetSpinCoupon = LocalInfo.instance.User.normalPetSpinCoupon;
			premiumPetSpinCoupon = LocalInfo.instance.User.premiumPetSpinCoupon;
		}

		/// <summary>
		/// Reports a coupon as used if either count changed since SavePetCouponCount. Example: 2
		/// normal coupons before and 1 after gives true.
		/// </summary>
		private bool IsUseCoupon()
		{
			if (normalPetSpinCoupon != LocalInfo.instance.User.normalPetSpinCoupon || premiumPetSpinCoupon != LocalInfo.instance.User.premiumPetSpinCoupon)
				return true;
			return false;
		}
		#endregion

		private void Close()
		{
		}
	}

}
