/*
 * Runs a boss-stage bonus scene in which each call to TouchTreasureBox makes ZenleTia strike a
 * treasure box, paying out the reward in up to five "+N" coin pop-ups before the box opens.
 * Initialize checks for a BossStageReward, fills the pool of hit poses, picks TuTu's accessory by
 * boss world type and shows the layer. A strike goes from PlayAnimZenleTiaHit through a two-frame
 * hit coroutine into HitTreasureBox, which plays sounds, box shake, TuTu's sad pose and cloned
 * effects. The hit counter, remaining coins, per-hit amount and isPlayingAnim are shared across
 * these steps, and animator events routed to OnAnimationTrigger can also hit, hide objects or
 * close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenletia.Game;
using Zenletia.Support;

public class IngameChestBossBonusLayer : LayerManager {

	#region member

	private GameManager gameManager;

	private GameObject sceneCamera;
		
	private GameObject treasureBoxGround;

	private GameObject treasureBoxEffect;
	private GameObject treasureBoxEffectDust;
	private GameObject treasureBoxEffectCoin;
	private GameObject treasureBoxEffectCoinPlus;
	private GameObject treasureBoxEffectStone;
	private GameObject treasureBoxEffectLight1;
	private GameObject treasureBoxEffectLight2;
	private GameObject treasureBoxEffectFinishLight;

	private Animator treasureBoxAnimator;

	private GameObject zenletia;
	private UISprite zenletiaHitBody1;
	private UISprite zenletiaHitBody2;
	private Animator zenletiaAnimator;

	private GameObject tutu;
	private UISprite tutuBodyIdleAccessory;
	private UISprite tutuBodySadAccessory;
	private Animator tutuAnimator;

	private GameObject touchButton;

	private BossStageReward bossStageReward;

	/// <summary>
	/// Values 1 to 3 become the digit in the attack sprite names; 4 reuses the attack03 sprites
	/// mirrored, and NONE is only returned when the pool is empty.
	/// </summary>
	private enum ZENLETIA_HIT_TYPE {
		ZENLETIA_HIT_NONE		= 0,
		ZENLETIA_HIT_1		= 1,
		ZENLETIA_HIT_2		= 2,
		ZENLETIA_HIT_3		= 3,
		ZENLETIA_HIT_4		= 4,
	};

	/// <summary>
	/// Poses not yet used in the current round; they are drawn without replacement and refilled
	/// when empty, so four hits in a row show four different poses.
	/// </summary>
	private List<ZENLETIA_HIT_TYPE> zenletiaHitTypes = new List<ZENLETIA_HIT_TYPE>();

	/// <summary>
	/// The fifth hit is the last: it pays out the remainder, enlarges the lights, shakes the camera
	/// and opens the box.
	/// </summary>
	private const int TREASURE_BOX_HIT_COUNT_MAX = 5;
	private int treasureBoxHitCount = 0;
	/// <summary>
	/// Coins not yet shown in pop-ups; hits one to four subtract coinPlus from it.
	/// </summary>
	private int remainCoinAmount = 0;
	private int coinPlus = 0;

	/// <summary>
	/// True while the first hit frame is waiting its 0.2 seconds.
	/// </summary>
	private bool isPlayingAnim = false;

	#endregion

	#region initialize functions

	/// <summary>
	/// Resolves children by fixed paths, so renaming the prefab hierarchy makes these lookups fail;
	/// OnAnimationTrigger is subscribed on both the box and ZenleTia receivers.
	/// </summary>
	protected override void GetRefObject() {
		Transform t = transform;

		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		sceneCamera = GameObject.Find("Camera").gameObject;

		treasureBoxGround = t.Find("Center/TreasureBox/Ground").gameObject;

		treasureBoxEffect = t.Find("Center/TreasureBox/Effect").gameObject;
		treasureBoxEffectDust = t.Find("Center/TreasureBox/Effect/Dust").gameObject;
		treasureBoxEffectCoin = t.Find("Center/TreasureBox/Effect/Coin").gameObject;
		treasureBoxEffectCoinPlus = t.Find("Center/TreasureBox/Effect/CoinPlus").gameObject;
		treasureBoxEffectStone = t.Find("Center/TreasureBox/Effect/Stone").gameObject;
		treasureBoxEffectLight1 = t.Find("Center/TreasureBox/Effect/Light/Light1").gameObject;
		treasureBoxEffectLight2 = t.Find("Center/TreasureBox/Effect/Light/Light2").gameObject;
		treasureBoxEffectFinishLight = t.Find("Center/TreasureBox/Effect/FinishLight").gameObject;

		treasureBoxAnimator = t.Find("Center/TreasureBox").GetComponent<Animator>();
		treasureBoxAnimator.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

		zenletia = t.Find("Center/ZenleTia").gameObject;
		zenletiaHitBody1 = t.Find("Center/ZenleTia/Hit/Body1").GetComponent<UISprite>();
		zenletiaHitBody2 = t.Find("Center/ZenleTia/Hit/Body2").GetComponent<UISprite>();
		zenletiaAnimator = t.Find("Center/ZenleTia").GetComponent<Animator>();
		zenletiaAnimator.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

		tutu = t.Find("Center/TuTu").gameObject;
		tutuBodyIdleAccessory = t.Find("Center/TuTu/Body/BodyIdle/Accessory").GetComponent<UISprite>();
		tutuBodySadAccessory = t.Find("Center/TuTu/Body/BodySad/Accessory").GetComponent<UISprite>();
		tutuAnimator = t.Find("Center/TuTu").GetComponent<Animator>();

		touchButton = t.Find("Center/Touch").gameObject;
	}
	
	/// <summary>
	/// Dust, coin and coin-plus stay inactive as templates that the ShowEffect methods clone; the
	/// stone is shown directly on the last hit.
	/// </summary>
	protected override void SetActiveStatus() {
		treasureBoxEffectDust.SetActive(false);
		treasureBoxEffectCoin.SetActive(false);
		treasureBoxEffectCoinPlus.SetActive(false);
		treasureBoxEffectStone.SetActive(false);
		treasureBoxEffectFinishLight.SetActive(false);
	}

	public override void Initialize (object[] param) {
		base.Initialize(param);

		// Anything other than a BossStageReward as the first parameter closes the layer at once
		// and skips setup.
		if (param.Length > 0 && param[0] is BossStageReward && param[0] != null) {
			bossStageReward = param[0] as BossStageReward;
		} else {
			Close();
			return;
		}

		InitZenleTiaHitTypes();

		SetTuTuType();
		
		Show();
	}

	private void Show() {
		remainCoinAmount = bossStageReward.rewardAmount;
		// A reward of 103 gives floor(103 / 5.0) = 20, so hits one to four show +20 each, leave
		// 23, and the fifth shows +23, totalling 103.
		coinPlus = (int)System.Math.Floor((double)(bossStageReward.rewardAmount / (float)TREASURE_BOX_HIT_COUNT_MAX));
		
		SoundManager.instance.PlaySound("boss_bonus_acquire");

		System.Collections.Hashtable hashTable = new System.Collections.Hashtable();
		hashTable.Add("direction", Direction.NONE);
		hashTable.Add("duration", 0f);

		Show(null, hashTable);
	}

	private void SetTuTuType() {
		// World "B" gets the hat sprites, "C" the wing sprites, and any other world hides both
		// accessories.
		if (ZenleTiaUtils.GetBossWorldType() == "B"){
			tutuBodyIdleAccessory.gameObject.SetActive(true);
			tutuBodySadAccessory.gameObject.SetActive(true);

			tutuBodyIdleAccessory.spriteName = "boss_reward_tutu_normal_hat";
			tutuBodySadAccessory.spriteName = "boss_reward_tutu_sorrow_hat";
		} else if (ZenleTiaUtils.GetBossWorldType() == "C"){
			tutuBodyIdleAccessory.gameObject.SetActive(true);
			tutuBodySadAccessory.gameObject.SetActive(true);

			tutuBodyIdleAccessory.spriteName = "boss_reward_tutu_normal_wing";
			tutuBodySadAccessory.spriteName = "boss_reward_tutu_sorrow_wing";
		} else {
			tutuBodyIdleAccessory.gameObject.SetActive(false);
			tutuBodySadAccessory.gameObject.SetActive(false);
		}
	}

	#endregion

	#region private functions

	/// <summary>
	/// Calls after the fifth hit play nothing and only disable touch input.
	/// </summary>
	private void TouchTreasureBox() {
		if (treasureBoxHitCount < TREASURE_BOX_HIT_COUNT_MAX) {
			treasureBoxHitCount++;
			PlayAnimZenleTiaHit();
		} else {
			SceneManager.instance.DisableTouchScreen();
		}
	}
	
	private void PlayAnimZenleTiaHit() {
		ZENLETIA_HIT_TYPE hitType = ZENLETIA_HIT_TYPE.ZENLETIA_HIT_NONE;

		if (zenletiaHitTypes.Count == 0) {
			InitZenleTiaHitTypes();
		}

		hitType = GetRandomZenleTiaHitType();

		if (hitType == ZENLETIA_HIT_TYPE.ZENLETIA_HIT_4) {
			zenletiaHitBody1.spriteName = "boss_reward_zenletia_attack03_01";
			zenletiaHitBody2.spriteName = "boss_reward_zenletia_attack03_02";
			
			zenletiaHitBody1.transform.localScale = new Vector3(-1f, 1f, 1f);
			zenletiaHitBody2.transform.localScale = new Vector3(-1f, 1f, 1f);
			
			zenletiaHitBody1.depth = 19;
			zenletiaHitBody2.depth = 19;
		} else {
			zenletiaHitBody1.spriteName = string.Format("boss_reward_zenletia_attack0{0}_01", (int)hitType);
			zenletiaHitBody2.spriteName = string.Format("boss_reward_zenletia_attack0{0}_02", (int)hitType);
			
			zenletiaHitBody1.transform.localScale = new Vector3(1f, 1f, 1f);
			zenletiaHitBody2.transform.localScale = new Vector3(1f, 1f, 1f);
			
			if (hitType == ZENLETIA_HIT_TYPE.ZENLETIA_HIT_2) {
				zenletiaHitBody1.depth = 30;
				zenletiaHitBody2.depth = 30;
			} else {
				zenletiaHitBody1.depth = 19;
				zenletiaHitBody2.depth = 19;
			}
		}

		// The animator is switched off so it cannot overwrite the hit sprites; nothing here
		// re-enables it, so this swap from Idle to Hit happens only on the first hit.
		if (zenletiaAnimator.enabled) {
			zenletiaAnimator.enabled = false;

			transform.Find("Center/ZenleTia/Idle").gameObject.SetActive(false);
			transform.Find("Center/ZenleTia/Hit").gameObject.SetActive(true);
		}
		
		// A hit arriving while the first frame is pending cancels it and jumps straight to the
		// second frame, so the two hits reach HitTreasureBox once; stopping by name works because
		// the coroutine was started by name.
		if (isPlayingAnim) {
			StopCoroutine("IngameChestBossBonusZenleTiaHit1");

			IngameChestBossBonusZenleTiaHit2();
		} else {
			isPlayingAnim = true;

			StartCoroutine("IngameChestBossBonusZenleTiaHit1");
		}
	}
	
	private IEnumerator IngameChestBossBonusZenleTiaHit1() {		
		zenletiaHitBody1.gameObject.SetActive(true);
		zenletiaHitBody2.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(0.2f);
		
		IngameChestBossBonusZenleTiaHit2();
	}
	
	private void IngameChestBossBonusZenleTiaHit2() {
		zenletiaHitBody1.gameObject.SetActive(false);
		zenletiaHitBody2.gameObject.SetActive(true);

		HitTreasureBox();
	}
	
	private void InitZenleTiaHitTypes() {
		zenletiaHitTypes.Clear();
		zenletiaHitTypes.Add(ZENLETIA_HIT_TYPE.ZENLETIA_HIT_1);
		zenletiaHitTypes.Add(ZENLETIA_HIT_TYPE.ZENLETIA_HIT_2);
		zenletiaHitTypes.Add(ZENLETIA_HIT_TYPE.ZENLETIA_HIT_3);
		zenletiaHitTypes.Add(ZENLETIA_HIT_TYPE.ZENLETIA_HIT_4);
	}
	
	private ZENLETIA_HIT_TYPE GetRandomZenleTiaHitType() {
		ZENLETIA_HIT_TYPE hitType = ZENLETIA_HIT_TYPE.ZENLETIA_HIT_NONE;

		if (zenletiaHitTypes.Count > 0) {
			// Picks uniformly among the remaining poses and removes it so it cannot repeat until
			// the pool is refilled.
			int randomIndex = new System.Random().Next(0, zenletiaHitTypes.Count);

			hitType = zenletiaHitTypes[randomIndex];

			zenletiaHitTypes.RemoveAt(randomIndex);
		}

		return hitType;
	}
	
	private void HitTreasureBox() {
		// Cleared here because this method is also reached through the "HitTreasureBox" animation
		// event, not only through the hit frames.
		isPlayingAnim = false;

		SoundManager.instance.PlaySound("boss_bonus_box");
		SoundManager.instance.PlaySound("boss_coin");
		
		PlayAnimTreasureBoxShake();

		PlayAnimTuTuSad();

		ShowEffectDust();
		ShowEffectLight();
		ShowEffectCoin();
		ShowEffectCoinPlus();

		// 마지막 공격일 때
		if (treasureBoxHitCount >= TREASURE_BOX_HIT_COUNT_MAX) {
			StartCoroutine("ShakeSceneCamera");

			ShowEffectStone();
			// The open animation starts 0.4 seconds later, called by name.
			Invoke("PlayAnimTreasureBoxOpen", 0.4f);
		}
	}
	
	private void PlayAnimTreasureBoxShake() {
		// Restarting the delayed stop means the box returns to idle 0.7 seconds after the latest
		// hit, not the first.
		StopCoroutine("StopAnimTreasureBoxShake");
		
		treasureBoxAnimator.Play("IngameChestBossBonusBoxShake");
		
		StartCoroutine("StopAnimTreasureBoxShake");
	}
	
	private IEnumerator StopAnimTreasureBoxShake() {
		yield return new WaitForSeconds(0.7f);
		
		treasureBoxAnimator.Play("IngameChestBossBonusBoxIdle");
	}

	private void PlayAnimTreasureBoxOpen() {
		SoundManager.instance.PlaySound("boss_bonus_box_open");

		// Prevents a pending return to idle from overriding the open animation.
		StopCoroutine("StopAnimTreasureBoxShake");
		
		treasureBoxAnimator.Play("IngameChestBossBonusBoxOpen");
	}

	private void ShowEffectDust() { // 먼지
		// Each hit clones its own dust under Effect, so overlapping hits do not share an instance;
		// the clone is destroyed 0.5 seconds later.
		GameObject effect = NGUITools.AddChild(treasureBoxEffect, treasureBoxEffectDust);
		effect.SetActive(true);
		
		StartCoroutine("DestroyEffectDust", effect);
	}
	
	private IEnumerator DestroyEffectDust(GameObject effect) {
		yield return new WaitForSeconds(0.5f);
		
		// The clone may already be gone if the layer was torn down during the wait.
		if (effect != null) {
			NGUITools.Destroy(effect);
		}
	}
	
	private void ShowEffectCoin() {
		GameObject effect = NGUITools.AddChild(treasureBoxEffect, treasureBoxEffectCoin);
		effect.SetActive(true);

		StartCoroutine("DestroyEffectCoin", effect);
	}
	
	private IEnumerator DestroyEffectCoin(GameObject effect) {
		yield return new WaitForSeconds(1.5f);
		
		if (effect != null) {
			NGUITools.Destroy(effect);
		}
	}

	/// <summary>
	/// On hits one to four the amount is deducted; on the fifth coinPlus is overwritten with
	/// whatever remains, so rounding loss lands on the last pop-up.
	/// </summary>
	private void ShowEffectCoinPlus() {
		if (treasureBoxHitCount < TREASURE_BOX_HIT_COUNT_MAX){
		remainCoinAmount = remainCoinAmount - coinPlus;
		} else {
		coinPlus = remainCoinAmount;
		}

		GameObject effect = NGUITools.AddChild(treasureBoxEffect, treasureBoxEffectCoinPlus);
		effect.SetActive(true);
		// The clone's Text label shows the amount, for example "+20".
		effect.transform.Find("Text").GetComponent<UILabel>().text = string.Format("+{0}", coinPlus);
		
		StartCoroutine("DestroyEffectCoinPlus", effect);
	}
	
	private IEnumerator DestroyEffectCoinPlus(GameObject effect) {
		yield return new WaitForSeconds(1.0f);
		
		if (effect != null) {
			Destroy(effect);
		}
	}

	private void ShowEffectStone() { // 돌
		treasureBoxEffectStone.SetActive(true);
	}
	
	/// <summary>
	/// Both lights restart from the beginning on every hit and grow twice as large on the last one:
	/// 1 to 2 and 3 to 6.
	/// </summary>
	private void ShowEffectLight() { // 빛
		TweenAlpha light1TA = treasureBoxEffectLight1.GetComponent<TweenAlpha>();
		light1TA.ResetToBeginning();
		light1TA.PlayForward();
		
		TweenScale light1TS = treasureBoxEffectLight1.GetComponent<TweenScale>();
		light1TS.ResetToBeginning();

		if (treasureBoxHitCount < TREASURE_BOX_HIT_COUNT_MAX) {
			light1TS.to = new Vector3(1f, 1f, 1f);
		} else {
			light1TS.to = new Vector3(2f, 2f, 1f);
		}

		// Set replaces any earlier handler; the handler clears itself so it fires once, then
		// collapses the light to zero scale so it disappears.
		EventDelegate.Set(light1TS.onFinished, delegate() {
			light1TS.onFinished.Clear();
			
			treasureBoxEffectLight1.transform.localScale = new Vector3(0f, 0f, 1f);
		});
		light1TS.PlayForward();
		
		TweenAlpha light2TA = treasureBoxEffectLight2.GetComponent<TweenAlpha>();
		light2TA.ResetToBeginning();
		light2TA.PlayForward();

		TweenScale light2TS = treasureBoxEffectLight2.GetComponent<TweenScale>();
		light2TS.ResetToBeginning();

		if (treasureBoxHitCount < TREASURE_BOX_HIT_COUNT_MAX) {
			light2TS.to = new Vector3(3f, 3f, 1f);
		} else {
			light2TS.to = new Vector3(6f, 6f, 1f);
		}

		EventDelegate.Set(light2TS.onFinished, delegate() {
			light2TS.onFinished.Clear();
			
			treasureBoxEffectLight2.transform.localScale = new Vector3(0f, 0f, 1f);
		});
		light2TS.PlayForward();
	}

	private void PlayAnimTuTuSad() {
		// As with the box shake, TuTu goes back to idle one second after the most recent hit.
		StopCoroutine("StopAnimTuTuSad");

		tutuAnimator.Play("IngameChestBossBonusTuTuSad");

		StartCoroutine("StopAnimTuTuSad");
	}
	
	private IEnumerator StopAnimTuTuSad() {
		yield return new WaitForSeconds(1f);

		tutuAnimator.Play("IngameChestBossBonusTuTuIdle");
	}

	private IEnumerator ShakeSceneCamera() {
		// Ten steps 0.05 seconds apart alternate the camera between -10 and +10 on x, about half a
		// second, ending at +10; Close puts it back to zero.
		bool isLeft = true;
		int time = 0;
		while (time < 10) {
			if (isLeft == true) {
				sceneCamera.transform.localPosition = new Vector3(-10f, 0f, 0f);
			} else {
				sceneCamera.transform.localPosition = new Vector3(10f, 0f, 0f);
			}
			
			isLeft = !isLeft;
			time++;
			
			yield return new WaitForSeconds(0.05f);
		}
	}

	private void HideGameObject() {		
		treasureBoxGround.SetActive(false);
		
		zenletia.SetActive(false);
		tutu.SetActive(false);
		
		touchButton.SetActive(false);
	}

	#endregion

	#region Animation Event

	private void OnAnimationTrigger(AnimationEvent e) {
		// Event strings other than the three listed are ignored.
		switch (e.stringParameter) {
			case "HitTreasureBox": HitTreasureBox(); break;
			case "HideGameObject": HideGameObject(); break;
			case "Close": Close(); break;
		}
	}

	private void Close() {
		// Undoes any offset left by the camera shake before the layer hides and the result flow
		// moves on.
		sceneCamera.transform.localPosition = new Vector3(0f, 0f, 0f);

		SceneManager.instance.HideLayer(delegate() {
			gameManager.GetComponent<ResultManager>().NextStep();
		});
	}

	#endregion
}
