/*
 * Presents a found treasure fragment as a layer: a statue rises holding a chest, a tap or a
 * 5-second timer opens it, and the fragment appears with its progress toward the next level. After
 * the close tap, an optional gem panel plays an unlock or upgrade sequence. Initialize checks the
 * parameter and sets initialized, which the Start coroutine waits for before it builds the chest,
 * stone and panel and shows the layer. Events from two AnimationEventReceivers then drive each
 * step through OnAnimationTrigger and OnInfoAnimationTrigger. Update runs the auto-open timer and
 * the rotating-gem effect through the createGems and goGems flags, which it shares with the
 * CreateRotationGemStones coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

/// <summary>
/// 보석조각 발견 레이어
/// </summary>
public class IngameChestPieceLayer : LayerManager
{
	/// <summary>
	/// Animator on Center/AnimationRoot that plays the Up, Open Arms, Done and DropStone clips; its
	/// receiver reports to OnAnimationTrigger.
	/// </summary>
	private Animator animationController = null;
	/// <summary>
	/// Animator on Center/GemPanel that plays the Unlock, Upgrade, MaxLevel and Boom clips; its
	/// receiver reports to OnInfoAnimationTrigger.
	/// </summary>
	private Animator infoAnimationController = null;
	private AnimationEventReceiver eventReceiver = null;
	private AnimationEventReceiver infoEventReceiver = null;
	/// <summary>
	/// Set whenever a clip is started and cleared by any event from either receiver; RaiseStatue
	/// and OnClickStatue return early while it is set, so taps during a clip are ignored.
	/// </summary>
	private bool isPlayingAnimation = false;

	private GameObject objArrow;

	private GameObject chestPivot = null;

	private GameManager gameManager;
	private IngameTreasureChest treasureChest;
	private TreasurePieceResult treasurePieceResult;

	private UITexture gemStoneTexture;
	private UITexture gemStoneTextureFront;

	private GameObject remainGemStoneRemainInfoTreasure;
	private UIProgressBar remainGemStoneRemainInfoProgressbar;
	private GameObject remainGemStoneRemainInfoLevel;
	private GameObject remainGemStoneRemainInfoReward;
	private GameObject remainGemStoneRemainInfoProgressbarEffect;
	private UILabel gemStoneNameLabel;

	/// <summary>
	/// Fill ratios of the small remain-info bar before and after this piece, computed in
	/// CreateStone and animated once ScreenCoverComplete fires.
	/// </summary>
	private float gemStoneRemainInfoProgressbarStartRatio;
	private float gemStoneRemainInfoProgressbarEndRatio;

	private UITexture gemTexture;
	private UITexture progressbarGemStone;
	private UILabel title;
	private UITexture gemGrade;
	private UILabel gemName;
	private UILabel gemStory;
	private UILabel gemLevelCurrent;
	private UILabel gemLevelNext;
	private UILabel gemPieceCount;
	private GameObject ribbon;
	private UILabel resultTitle;
	private UIProgressBar progressbar;
	private GameObject progressbarLocked;
	private GameObject progressbarUnlocked;
	private GameObject rotationGemPivot;
	private GameObject rotationGemPrefab;
	private GameObject gemLock;

	/// <summary>
	/// Set only when Initialize accepts the parameter; Start polls it every frame.
	/// </summary>
	bool initialized = false;
	/// <summary>
	/// autoTimerEnabled is turned on by ShowComplete; an autoTimerTime of 0 means the 5-second
	/// deadline has not been set yet.
	/// </summary>
	bool autoTimerEnabled = false;
	float autoTimerTime = 0f;
	/// <summary>
	/// Gemstone children made by CreateRotationGemStone; each one's parent carries the
	/// TweenRotation360 that spins it.
	/// </summary>
	List<GameObject> billboardObjects = new List<GameObject>();

	int gemCount = 0;
	/// <summary>
	/// Seconds per turn for new rotating gems; Update lowers it toward a floor of 1 so the spin
	/// speeds up.
	/// </summary>
	float rotationSpeed = 3f;
	/// <summary>
	/// createGems keeps Update spawning and spinning gems; goGems makes Update pull them inward,
	/// and the end of that pull clears both flags.
	/// </summary>
	bool createGems = false;
	bool goGems = false;
	GameObject lastGem;

	/// <summary>
	/// Holds the name for PlaySound, because Invoke cannot pass arguments.
	/// </summary>
	string soundFilename;

	/// <summary>
	/// Accepts param[0] only when it is a TreasurePieceResult and the treasure book list is loaded.
	/// A rejected parameter or a NONE box type calls Close, which hides the layer and advances
	/// ResultManager, and initialized stays false.
	/// </summary>
	public override void Initialize(object[] param)
	{
		base.Initialize(param);

		if (param.Length > 0 && param[0] is TreasurePieceResult && param[0] != null && TreasureInspector.instance.treasureBookList != null)
		{
			treasurePieceResult = param[0] as TreasurePieceResult;
		}
		else
		{
			this.Close();
			return;
		}

		if (treasurePieceResult.boxType == TreasureBoxType.NONE)
		{
			this.Close();
			return;
		}

		initialized = true;
	}

	IEnumerator Start()
	{
		// Touch stays off during setup and the show tween; ShowComplete, UnlockComplete or
		// UpgradeComplete turn it back on.
		if (SceneManager.instance != null)
		{
			SceneManager.instance.DisableTouchScreen();
		}

		// Waits a frame at a time until Initialize has stored an accepted result.
		while (!initialized || treasurePieceResult == null)
		{
			yield return null;
		}

		// The chest, stone and panel all read treasurePieceResult, so they are built only after
		// the wait above.
		CreateTreasureChest(treasurePieceResult.boxType);
		CreateStone(treasurePieceResult.treasureId);
		InitializeGemPanel();

		Treasure treasure = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);

		if (treasure != null)
		{
			// NGUI color codes draw the fragment name in yellow and "x1" in white; [-] restores
			// the previous color.
			gemStoneNameLabel.text = string.Format("[fff000]{0} [ffffff]x1[-]", TreasureInspector.instance.GetTreasureFragmentName(treasurePieceResult.treasureId));
		}

		// The layer slides in from the top over 1 second, and the statue rises only when that show
		// finishes.
		Hashtable ht = new Hashtable();
		ht.Add("direction", Zenletia.Support.LayerManager.Direction.TOP);
		ht.Add("duration", 1f);

		base.Show(() => {
			RaiseStatue();
		}, ht);
	}

	/// <summary>
	/// Looks up every child by a fixed path, so renaming a node in the prefab breaks the lookup
	/// here. It also subscribes both event handlers, which drive the rest of the sequence.
	/// </summary>
	protected override void GetRefObject()
	{
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		Transform animationRoot = transform.Find("Center/AnimationRoot");
		Transform gemPanel = transform.Find("Center/GemPanel");

		title = animationRoot.Find("Texts/Found").GetComponent<UILabel>();
		objArrow = animationRoot.Find("Arrow").gameObject;
		chestPivot = animationRoot.Find("Statue/ShakeParent/ChestPivot").gameObject;
		animationController = animationRoot.GetComponent<Animator>();
		eventReceiver = animationController.gameObject.GetComponent<AnimationEventReceiver>();
		gemStoneTexture = animationRoot.Find("ResultGemStone/GemStone/GameObject").GetComponent<UITexture>();
		gemStoneTextureFront = animationRoot.Find("ResultGemStone/GemStone/GameObject2").GetComponent<UITexture>();

		remainGemStoneRemainInfoTreasure = animationRoot.Find("ResultGemStone/Texts/RemainInfo/Treasure").gameObject;
		remainGemStoneRemainInfoProgressbar = animationRoot.Find("ResultGemStone/Texts/RemainInfo/Progressbar").GetComponent<UIProgressBar>();
		remainGemStoneRemainInfoLevel = animationRoot.Find("ResultGemStone/Texts/RemainInfo/Level").gameObject;
		remainGemStoneRemainInfoReward = animationRoot.Find("ResultGemStone/Texts/RemainInfo/Reward").gameObject;
		remainGemStoneRemainInfoProgressbarEffect = animationRoot.Find("ResultGemStone/Texts/RemainInfo/Progressbar/Effect").gameObject;
		gemStoneNameLabel = animationRoot.Find("ResultGemStone/Texts/GenStoneName").GetComponent<UILabel>();

		eventReceiver.OnAnimationTrigger += OnAnimationTrigger;

		infoAnimationController = gemPanel.GetComponent<Animator>();
		infoEventReceiver = gemPanel.gameObject.GetComponent<AnimationEventReceiver>();

		gemTexture = gemPanel.Find("Gem/Texture").GetComponent<UITexture>();
		progressbarGemStone = gemPanel.Find("Progressbar/locked/gem_stone").GetComponent<UITexture>();
		gemGrade = gemPanel.Find("Info/Grade").GetComponent<UITexture>();
		gemName = gemPanel.Find("Info/name").GetComponent<UILabel>();
		gemStory = gemPanel.Find("Info/story").GetComponent<UILabel>();
		gemLevelCurrent = gemPanel.Find("Progressbar/unlocked/level_new/label").GetComponent<UILabel>();
		gemLevelNext = gemPanel.Find("Progressbar/unlocked/level_next").GetComponent<UILabel>();
		gemPieceCount = gemPanel.Find("Progressbar/label").GetComponent<UILabel>();
		ribbon = gemPanel.Find("Ribbon").gameObject;
		progressbarLocked = gemPanel.Find("Progressbar/locked").gameObject;
		progressbarUnlocked = gemPanel.Find("Progressbar/unlocked").gameObject;
		progressbar = gemPanel.Find("Progressbar").GetComponent<UIProgressBar>();
		rotationGemPivot = gemPanel.Find("Gem/pivot").gameObject;
		rotationGemPrefab = gemPanel.Find("Gem/pivot/p").gameObject;
		gemLock = gemPanel.Find("Lock").gameObject;
		resultTitle = gemPanel.Find("Text").GetComponent<UILabel>();

		infoEventReceiver.OnAnimationTrigger += OnInfoAnimationTrigger;
	}

	/// <summary>
	/// 상자생성
	/// </summary>
	/// <param name="type"></param>
	void CreateTreasureChest(TreasureBoxType type)
	{
		// Loads the TreasureChest prefab from the "ingame" bundle, parents it under the statue's
		// chest pivot and sets its look from the box type.
		GameObject obj = NGUITools.AddChild(chestPivot, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "TreasureChest", true));
		treasureChest = obj.GetComponent<IngameTreasureChest>();
		treasureChest.InitializeChest(type);
	}

	/// <summary>
	/// 젬 스톤 생성
	/// </summary>
	void CreateStone(string stoneID)
	{
		Treasure treasure = TreasureInspector.instance.GetTreasureByID(stoneID);

		// Grade background at depth 250 and treasure art at depth 300, so the art draws on top of
		// its background.
		gemStoneTexture.mainTexture = TreasureInspector.instance.GetTextureFragmentBackground(treasure.grade);
		gemStoneTexture.MakePixelPerfect();
		gemStoneTexture.depth = 250;

		gemStoneTextureFront.mainTexture = TreasureInspector.instance.GetTextureLarge(stoneID);
		gemStoneTextureFront.MakePixelPerfect();
		gemStoneTextureFront.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
		gemStoneTextureFront.depth = 300;

		// The remain-info icon reuses the large art at half the front scale (0.3 against 0.6).
		UITexture remainGemStoneTexture = remainGemStoneRemainInfoTreasure.transform.Find("texture").GetComponent<UITexture>();
		remainGemStoneTexture.mainTexture = gemStoneTextureFront.mainTexture;
		remainGemStoneTexture.MakePixelPerfect();
		remainGemStoneTexture.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
		remainGemStoneTexture.depth = 300;

		// The remain-info block appears only when this piece neither unlocks the treasure nor
		// raises its level; otherwise the else branch hides all four parts.
		if (treasurePieceResult.openTreasureBox == false && treasurePieceResult.levelUpgrade == false)
		{
			remainGemStoneRemainInfoTreasure.SetActive(true);

			// piece already counts the new fragment. For example, piece 3 with nextRemainPiece 2
			// gives 5 in total, a start of 2/5 = 0.4 and an end of 3/5 = 0.6, and the label reads
			// "(3/5)".
			int sumPieces = treasurePieceResult.piece + treasurePieceResult.nextRemainPiece;
			gemStoneRemainInfoProgressbarStartRatio = ((float)treasurePieceResult.piece - 1f) / sumPieces;
			gemStoneRemainInfoProgressbarEndRatio = ((float)treasurePieceResult.piece) / sumPieces;
			remainGemStoneRemainInfoProgressbar.value = gemStoneRemainInfoProgressbarStartRatio;

			var foreground = remainGemStoneRemainInfoProgressbar.transform.Find("Foreground").GetComponent<UISprite>();

			// The template Bar stays hidden, and sumPieces - 1 copies mark the segment borders.
			// With a foreground width of 200 and a total of 5, term is 40 and the four markers sit
			// at x = 43, 83, 123 and 163.
			var bar = remainGemStoneRemainInfoProgressbar.transform.Find("Bar").gameObject;
			bar.SetActive(false);
			float term = 0;
			term = foreground.width / (float)sumPieces;
			for(int i=0; i < (sumPieces - 1); ++i) 
			{
				var tempBar = NGUITools.AddChild(remainGemStoneRemainInfoProgressbar.gameObject, bar);
				tempBar.SetActive(true);
				tempBar.transform.localPosition = new Vector3(term * (i + 1) + 3, 0, 0);
			}

			UILabel gemPieceRemainInfoProgressText = remainGemStoneRemainInfoProgressbar.transform.Find("ProgressText").GetComponent<UILabel>();
			gemPieceRemainInfoProgressText.text = string.Format("({0}/{1})", treasurePieceResult.piece, sumPieces);

			// Battle and adventure stages show the next level number; any other stage type shows
			// the reward for nextLevel.
			if (treasurePieceResult.type == TreasureStageType.MAGIC_STAGE || treasurePieceResult.type == TreasureStageType.MAGIC_MATCH)
			{
				remainGemStoneRemainInfoLevel.SetActive(true);
				remainGemStoneRemainInfoReward.SetActive(false);

				UILabel remainLevel = remainGemStoneRemainInfoLevel.transform.Find("Text").GetComponent<UILabel>();
				remainLevel.text = string.Format("Lv{0}", treasurePieceResult.nextLevel);
			}
			else
			{
				remainGemStoneRemainInfoLevel.SetActive(false);
				remainGemStoneRemainInfoReward.SetActive(true);

				UISprite itemIcon = remainGemStoneRemainInfoReward.transform.Find("Item/Icon").GetComponent<UISprite>();
				UITexture petIcon = remainGemStoneRemainInfoReward.transform.Find("Pet/Icon").GetComponent<UITexture>();
				UILabel amount = remainGemStoneRemainInfoReward.transform.Find("Amount").GetComponent<UILabel>();

				TreasureEffect effect = TreasureInspector.instance.GetTreasureEffect(treasurePieceResult.treasureId, treasurePieceResult.nextLevel);

				if (effect != null)
				{
					// A goods reward wins over a pet. The pet icon shows only when goodsType is
					// NONE and pet is above -1, and if neither holds, both icons keep their prefab
					// state.
					if (effect.goodsType != GoodsType.NONE)
					{
						itemIcon.gameObject.SetActive(true);
						petIcon.gameObject.SetActive(false);

						ItemManager.SetItemIcon(itemIcon, effect.goodsType);

						amount.gameObject.SetActive(true);
						amount.text = string.Format("x{0}", effect.val);
					}
					else if (effect.pet > -1)
					{
						itemIcon.gameObject.SetActive(false);
						petIcon.gameObject.SetActive(true);

						Zenletia.Model.Pet pet = PetInspector.instance.GetPetInfo(effect.pet, true);

						if (pet != null)
						{
							petIcon.mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
							petIcon.MakePixelPerfect();
						}

						amount.gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			remainGemStoneRemainInfoTreasure.SetActive(false);
			remainGemStoneRemainInfoProgressbar.gameObject.SetActive(false);
			remainGemStoneRemainInfoLevel.SetActive(false);
			remainGemStoneRemainInfoReward.SetActive(false);
		}
	}

	/// <summary>
	/// 젬 스톤 초기화
	/// </summary>
	void InitializeGemPanel()
	{
		// Fills the panel with the state before the change; the LockBroken and ShowNextLevel
		// events later switch it to the new level.
		string gemStoneId = treasurePieceResult.treasureId;
		Treasure treasure = TreasureInspector.instance.GetTreasureByID(gemStoneId);

		string titleText = null;

		// Box types other than the three listed leave the title label's existing term in place.
		switch (treasurePieceResult.boxType)
		{
			case TreasureBoxType.GOLD:
				titleText = "Text.Ingame.Treasure.Found.GoldChest";
				break;

			case TreasureBoxType.SILVER:
				titleText = "Text.Ingame.Treasure.Found.SilverChest";
				break;

			case TreasureBoxType.BRONZE:
				titleText = "Text.Ingame.Treasure.Found.BronzeChest";
				break;
		}

		if (!string.IsNullOrEmpty(titleText))
		{
			title.GetComponent<I2.Loc.Localize>().Term = titleText;
		}

		gemTexture.mainTexture = TreasureInspector.instance.GetTextureLarge(gemStoneId);
		gemTexture.depth = 180;
		gemTexture.MakePixelPerfect();
		gemTexture.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

		// The art stays at 0.7 alpha while the treasure is still locked, and LockBroken restores
		// full alpha.
		if (treasurePieceResult.openTreasureBox)
		{
			gemTexture.color = new Color(1f, 1f, 1f, 0.7f); ;
		}
		else
		{
			gemTexture.color = new Color(1f, 1f, 1f, 1f);
		}

		progressbarGemStone.mainTexture = TreasureInspector.instance.GetTextureFragment(gemStoneId);
		progressbarGemStone.depth = 180;
		progressbarGemStone.MakePixelPerfect();
		progressbarGemStone.transform.localScale = new Vector3(0.6f, 0.6f, 1f);

		gemGrade.mainTexture = TreasureInspector.instance.GetTextureGrade(treasure.grade);
		gemGrade.depth = 200;
		gemGrade.MakePixelPerfect();

		gemName.text = TreasureInspector.instance.GetTreasureNameString(gemStoneId, true);
		// Shows the skill text for the previous level, never below 1; for example, level 1 clamps
		// to 1.
		gemStory.text = TreasureInspector.instance.GetTreasureSkillString(gemStoneId, Mathf.Max(1, treasurePieceResult.level - 1));

		if (treasurePieceResult.openTreasureBox)
		{
			gemStory.color = new Color(0.8745098f, 0.83137256f, 0.6901961f, 0.5f);
		}
		else
		{
			gemStory.color = new Color(0.8745098f, 0.83137256f, 0.6901961f, 1f);
		}

		// For level 3 and nextLevel 4 this shows "Lv.2" and "Lv.3", which ShowNextLevel later
		// changes to "Lv.3" and "Lv.4". At max level (level 5, nextLevel 5) it shows "Lv.4" and
		// "Lv.5".
		gemLevelCurrent.text = string.Format("Lv.{0}", treasurePieceResult.level - 1);
		gemLevelNext.text = string.Format("Lv.{0}", treasurePieceResult.nextLevel == treasurePieceResult.level ? treasurePieceResult.nextLevel : treasurePieceResult.nextLevel - 1);

		// Starts one piece short of full; with oldLevelMaxPiece 10 the text is "9/10", and
		// DropStoneComplete fills the bar to "10/10".
		progressbar.value = 0.92f;
		gemPieceCount.text = string.Format("{0}/{1}", treasurePieceResult.oldLevelMaxPiece - 1, treasurePieceResult.oldLevelMaxPiece);


		// The locked bar and the lock icon appear for an unlock; the unlocked bar appears only for
		// a level-up without an unlock.
		progressbarLocked.SetActive(treasurePieceResult.openTreasureBox);
		progressbarUnlocked.SetActive(!treasurePieceResult.openTreasureBox && treasurePieceResult.levelUpgrade);

		gemLock.SetActive(treasurePieceResult.openTreasureBox);

		string ribbonName = string.Empty;
		// Turns on the ribbon child for the stage type; other types, or a missing child, leave
		// every ribbon as it is.
		switch (treasurePieceResult.type)
		{
			case TreasureStageType.MAGIC_MATCH:
				ribbonName = "battle";
				break;
			case TreasureStageType.MAGIC_STAGE:
				ribbonName = "adventure";
				break;
			case TreasureStageType.REWARD:
				ribbonName = "reward";
				break;
		}

		if (!string.IsNullOrEmpty(ribbonName))
		{
			Transform ribbonTransform = ribbon.transform.Find(ribbonName);
			if (ribbonTransform)
			{
				ribbonTransform.gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// After 0.5 s, adds a tenth of the span every 0.02 s and clamps at endValue, so the loop ends.
	/// From 0.4 to 0.6 that is ten steps of 0.02. The step comes from the fields, and the
	/// ScreenCoverComplete case passes those same fields as the arguments.
	/// </summary>
	IEnumerator GemStoneRemainInfoProgressbarAnim(float startValue, float endValue)
	{
		yield return new WaitForSeconds(0.5f);

		remainGemStoneRemainInfoProgressbarEffect.SetActive(true);
		float value = startValue;
		float diffValue = gemStoneRemainInfoProgressbarEndRatio - gemStoneRemainInfoProgressbarStartRatio;

		while (remainGemStoneRemainInfoProgressbar.value < endValue)
		{
			yield return new WaitForSeconds(0.02f);
			value += diffValue / 10f;

			if (value > endValue)
			{
				value = endValue;
			}

			remainGemStoneRemainInfoProgressbar.value = value;
		}
	}

	void OnAnimationTrigger(AnimationEvent e)
	{
		// Cleared for every event, including ones the switch does not handle.
		isPlayingAnimation = false;

		switch (e.stringParameter)
		{
			case "ShowComplete":
				// Restores touch and arms the 5-second auto-open timer that Update checks.
				SceneManager.instance.EnableTouchScreen();
				autoTimerEnabled = true;
				break;

			case "OpenArms":
				// Runs by method name, so renaming ShowGemStone breaks this call.
				Invoke("ShowGemStone", 0.5f);
				break;

			case "ScreenCoverComplete":
				Treasure treasure = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);
				// Grade 4 and above gets the stronger pickup sound.
				if (treasure != null && treasure.grade >= 4)
				{
					SoundManager.instance.PlaySound("box_getitem", false);
				}
				else
				{
					SoundManager.instance.PlaySound("treasure_get", false);
				}
				StartCoroutine(GemStoneRemainInfoProgressbarAnim(gemStoneRemainInfoProgressbarStartRatio, gemStoneRemainInfoProgressbarEndRatio));
				break;

			case "DropStoneComplete":
				// The animation root is hidden 1 second later, while the gem panel bar fills at
				// once; for example, oldLevelMaxPiece 10 gives "10/10".
				Invoke("HideAnimationController", 1f);
				progressbar.value = 1f;
				gemPieceCount.text = string.Format("{0}/{0}", treasurePieceResult.oldLevelMaxPiece);
				break;

			default:
				break;
		}
	}

	void HideAnimationController()
	{
		animationController.gameObject.SetActive(false);
	}
	/// <summary>
	/// Reactivates the animation root if it was hidden and plays Up from its first frame.
	/// </summary>
	void RaiseStatue()
	{
		if (animationController == null || isPlayingAnimation == true)
		{
			return;
		}

		if (animationController.gameObject.activeSelf == false)
		{
			animationController.gameObject.SetActive(true);
		}
		isPlayingAnimation = true;
		animationController.Play("Up", 0, 0f);

		SoundManager.instance.PlaySound("treasure_Appearance", false);
	}

	void OnClickStatue()
	{
		// The timer is turned off before the guard, so a tap during a clip still cancels the
		// pending auto-open.
		autoTimerEnabled = false;
		if (animationController == null || isPlayingAnimation == true)
		{
			return;
		}

		objArrow.gameObject.SetActive(false);
		isPlayingAnimation = true;
		animationController.Play("Open Arms");

		SoundManager.instance.PlaySound("treasure_open", false);

		// The unlock callback does nothing; the Open Arms event continues the sequence instead.
		treasureChest.UnlockChest(onChestUnlockComplete);
	}

	void onChestUnlockComplete()
	{
	}

	/// <summary>
	/// Opens the chest and plays Done; the ScreenCoverComplete and DropStoneComplete events then
	/// follow from the animation.
	/// </summary>
	void ShowGemStone()
	{
		treasureChest.OpenChest();
		isPlayingAnimation = true;
		animationController.Play("Done");
	}

	void OnClickClose()
	{
		// An unlock or level-up plays the gem panel sequence; a plain piece closes the layer at
		// once.
		if (treasurePieceResult.levelUpgrade || treasurePieceResult.openTreasureBox)
		{
			PlayShowAnimation();
		}
		else
		{
			Close();
		}
	}

	void Close()
	{
		// Calls ResultManager.NextStep only after the layer has been hidden.
		SceneManager.instance.HideLayer(() => {
			gameManager.GetComponent<ResultManager>().NextStep();
		});
	}

	void Update()
	{
		if (autoTimerEnabled == true)
		{
			// On the first enabled frame it sets a deadline 5 s ahead; once that passes it resets
			// the timer and opens the statue as if tapped.
			if (autoTimerTime == 0)
			{
				autoTimerTime = Time.time + 5;
			}
			else if (Time.time >= autoTimerTime)
			{
				autoTimerTime = 0;
				autoTimerEnabled = false;
				OnClickStatue();
			}
		}

		// 카메라를 바라보은 빌보드이펙트 추적형을 구현하려면 LookAt함수를 매 프레임마다 불러줘야한다.
		if (billboardObjects != null && billboardObjects.Count > 0)
		{
			// Looking at a point with the same x and y and a z of 1 turns each gem along the z
			// axis, so it stays upright while its parent spins.
			foreach (GameObject billboardObject in billboardObjects)
			{
				billboardObject.transform.LookAt(new Vector3(billboardObject.transform.position.x, billboardObject.transform.position.y, 1f));
			}
		}

		if (createGems == true)
		{
			// Never more than 10 gems. A new one spawns only after the last has turned through
			// 360/(max+1) degrees, measured as 360 minus its local z angle; for a max of 10 that
			// is about 32.7 degrees.
			int createMaxCount = Mathf.Min(10, treasurePieceResult.oldLevelMaxPiece);
			if (gemCount < createMaxCount)
			{
				if (lastGem == null || 360f - lastGem.transform.localRotation.eulerAngles.z >= 360f / (createMaxCount + 1))
				{
					lastGem = CreateRotationGemStone();
					gemCount++;
					// The bar drains one step per gem; for a max of 10 and gemCount 3 it reads
					// 0.7.
					progressbar.value = (createMaxCount - gemCount) * (1f / createMaxCount);
					// With oldLevelMaxPiece 20 and a max of 10, each gem stands for 2 pieces, so
					// gemCount 3 shows 20 - ceil(6) = 14, or "14/20". The last gem shows "0/20".
					gemPieceCount.text = string.Format("{0}/{1}", treasurePieceResult.oldLevelMaxPiece - Mathf.CeilToInt(gemCount * (treasurePieceResult.oldLevelMaxPiece / (float)createMaxCount)), treasurePieceResult.oldLevelMaxPiece);
					progressbar.ForceUpdate();
					
					// gemCount stops growing at the max, so this branch runs once and starts the
					// inward pull 0.5 s later.
					if (gemCount >= createMaxCount && goGems == false)
					{
						SoundManager.instance.PlaySound("treasure_fragment_2", false);
						Invoke("GoGems", 0.5f);
					}
				}
			}

			foreach (GameObject billboardObject in billboardObjects)
			{
				TweenRotation360 twRotation = billboardObject.transform.parent.GetComponent<TweenRotation360>();

				// The decay runs once per gem per frame, so more gems speed it up; the floor is 1
				// second per turn, and each tween gets the new duration.
				rotationSpeed = Mathf.Max(rotationSpeed - Time.deltaTime * 0.7f, 1);
			    twRotation.duration = rotationSpeed;
			}

			// Pulls each gem toward its parent's center at 2 units per second. When any gem comes
			// within 0.01, both flags clear, which ends the spawning and releases
			// CreateRotationGemStones.
			if (goGems == true)
			{
				foreach (GameObject billboardObject in billboardObjects)
				{
					billboardObject.transform.position = Vector3.MoveTowards(billboardObject.transform.position, billboardObject.transform.parent.position, Time.deltaTime * 2.0f);
					billboardObject.transform.LookAt(new Vector3(billboardObject.transform.position.x, billboardObject.transform.position.y, 1f));

					if (Vector3.Distance(billboardObject.transform.parent.position, billboardObject.transform.position) < 0.01f)
					{
						createGems = false;
						goGems = false;
					}
				}
			}
		}
	}

	void GoGems()
	{
		goGems = true;
	}

	void OnInfoAnimationTrigger(AnimationEvent e)
	{
		isPlayingAnimation = false;

		switch (e.stringParameter)
		{
			// Makes the same choice as GemPanelShown: an unlock wins over an upgrade, after 0.3 s.
			case "Shown":
				if (treasurePieceResult.openTreasureBox)
				{
					Invoke("PlayUnlockAnimation", 0.3f);
				}
				else if (treasurePieceResult.levelUpgrade)
				{
					Invoke("PlayUpgradeAnimation", 0.3f);
				}
				break;

			case "PlayUnlockSound":
				SoundManager.instance.PlaySound("treasure_unlock", false);
				break;

			case "ProgressbarHighlighted":
				break;

			case "LockBroken":
				// Switches the texts to the new level, sets the bar to 0.2 and brings the unlocked
				// art to full alpha.
				ShowNextLevel();
				gemTexture.color = new Color(1f, 1f, 1f, 1f);
				break;

			case "UnlockComplete":
				SceneManager.instance.EnableTouchScreen();
				break;

			case "CreateRotationGemStone":
				StartCoroutine(CreateRotationGemStones());
				break;

			case "PlayLevelupSound":
				SoundManager.instance.PlaySound("treasure_gauge", false);
				break;

			// Unlike ShowNextLevel(), this case leaves the bar value alone and also swaps in the
			// skill text for the new level.
			case "ShowNextLevel":
				gemPieceCount.text = string.Format("{0}/{1}", 0, treasurePieceResult.nextRemainPiece);
				gemLevelCurrent.text = string.Format("Lv.{0}", treasurePieceResult.level);
				gemLevelNext.text = string.Format("Lv.{0}", treasurePieceResult.nextLevel);

				gemStory.text = TreasureInspector.instance.GetTreasureSkillString(treasurePieceResult.treasureId, Mathf.Max(1, treasurePieceResult.level));

				// Equal levels mean the maximum: the next-level label is hidden and MaxLevel plays
				// on the panel.
				if (treasurePieceResult.level == treasurePieceResult.nextLevel)
				{
					gemLevelNext.gameObject.SetActive(false);
					infoAnimationController.Play("MaxLevel");
					SoundManager.instance.PlaySound("treasure_level_max", false);
				}
				else
				{
					SoundManager.instance.PlaySound("treasure_gauge", false);
				}
				break;

			case "UpgradeComplete":
				SceneManager.instance.EnableTouchScreen();
				break;
		}
	}

	/// <summary>
	/// Starts the spinning effect in Update and waits until Update clears createGems. It then
	/// destroys each gem's cloned parent, hides the pivot and plays Boom, with the louder summon
	/// sound for grade 4 and above.
	/// </summary>
	IEnumerator CreateRotationGemStones()
	{
		billboardObjects.Clear();

		gemCount = 0;
		createGems = true;

		while(createGems == true)
		{
			yield return null;
		}
		billboardObjects.ForEach(g => {
			Destroy(g.transform.parent.gameObject);
		});
		billboardObjects.Clear();

		rotationGemPivot.SetActive(false);

		isPlayingAnimation = true;
		infoAnimationController.Play("Boom");

		Treasure t = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);
		if(t != null && t.grade >= 4)
		{
			SoundManager.instance.PlaySound("summon_platinum", false);
		} 
		else 
		{
			SoundManager.instance.PlaySound("summon_basic", false);
		}
	}

	/// <summary>
	/// Clones the template "p" under the pivot. The gem starts from the first of the bar
	/// foreground's world corners, moved by the bar's current value times 250 in x, and the sparkle
	/// is placed at the gem's world position.
	/// </summary>
	GameObject CreateRotationGemStone()
	{
		var topWorldCorners = progressbar.foregroundWidget.worldCorners[0];
		var go = NGUITools.AddChild(rotationGemPivot, rotationGemPrefab);
		var gemstone = go.transform.Find("gemstone").GetComponent<UITexture>();
		gemstone.mainTexture = progressbarGemStone.mainTexture;
		var sparke = go.transform.Find("sparke").gameObject;

		gemstone.transform.localPosition = gemstone.transform.InverseTransformVector(topWorldCorners) + new Vector3(progressbar.value * 250, 0, 0);
		sparke.transform.position = gemstone.transform.position;

		if (gemstone != null)
		{
			gemstone.mainTexture = progressbarGemStone.mainTexture;
			gemstone.depth = 220;
			gemstone.MakePixelPerfect();
		}

		// Loops through a full z turn with the current rotationSpeed as its duration, which Update
		// keeps lowering.
		TweenRotation360 twRotation = go.AddComponent<TweenRotation360>();
		twRotation.from = new Vector3(0f, 0f, 1f);
		twRotation.to = new Vector3(0f, 0f, 360f);
		twRotation.style = UITweener.Style.Loop;
		twRotation.duration = rotationSpeed;

		// Registered so that Update keeps it facing forward, pulls it inward and destroys it
		// later; the returned gemstone is the one Update reads the spawn angle from.
		billboardObjects.Add(gemstone.gameObject);

		go.SetActive(true);

		SoundManager.instance.PlaySound("treasure_fragment", false);
		return gemstone.gameObject;
	}

	void PlayUnlockAnimation()
	{
		isPlayingAnimation = true;
		infoAnimationController.Play("Unlock");
	}

	/// <summary>
	/// The name goes into soundFilename for PlaySound; a second call before the first one fires
	/// overwrites it, so both play the later name.
	/// </summary>
	void PlaySoundWithDelay(string filename, float delay)
	{
		soundFilename = filename;
		Invoke("PlaySound", delay);
	}

	void PlaySound()
	{
		if (string.IsNullOrEmpty(soundFilename) == false)
		{
			SoundManager.instance.PlaySound(soundFilename, false);
		}
	}

	void PlayUpgradeAnimation()
	{
		isPlayingAnimation = true;
		infoAnimationController.Play("Upgrade");
	}

	/// <summary>
	/// Runs on LockBroken: the bar shows 0 of the next level's remaining pieces and drops to 0.2.
	/// </summary>
	void ShowNextLevel()
	{
		gemPieceCount.text = string.Format("{0}/{1}", 0, treasurePieceResult.nextRemainPiece);
		gemLevelCurrent.text = string.Format("Lv.{0}", treasurePieceResult.level);
		gemLevelNext.text = string.Format("Lv.{0}", treasurePieceResult.nextLevel);

		progressbar.value = 0.2f;
	}

	void OnClickCloseInfo()
	{
		Close();
	}

	/// <summary>
	/// Each call adds another looping tween to the stone's parent, turning once every 0.5 s.
	/// </summary>
	void SpinGemstone()
	{
		TweenRotation360 twRotation = gemStoneTexture.gameObject.transform.parent.gameObject.AddComponent<TweenRotation360>();
		twRotation.from = Vector3.zero;
		twRotation.to = new Vector3(0f, 0f, 360f);
		twRotation.duration = 0.5f;
		twRotation.style = UITweener.Style.Loop;
		twRotation.PlayForward();
	}

	void PlayShowAnimation()
	{
		// Touch stays off until the panel's UnlockComplete or UpgradeComplete event.
		SceneManager.instance.DisableTouchScreen();

		if (treasurePieceResult.openTreasureBox)
		{
			resultTitle.GetComponent<I2.Loc.Localize>().Term = "Text.Ingame.Treasure.UNLOCK.Title";
		}
		else
		{
			resultTitle.GetComponent<I2.Loc.Localize>().Term = "Text.Ingame.Treasure.UPGRADE.Title";
		}

		SpinGemstone();
		isPlayingAnimation = true;
		animationController.Play("DropStone");

		SoundManager.instance.PlaySound("treasure_fragment_3", false);

		infoAnimationController.gameObject.SetActive(true);
		// Fades the gem panel in with its TweenAlpha and starts the unlock or upgrade animation
		// when the fade ends.
		var tween = infoAnimationController.GetComponent<TweenAlpha>();
		tween.SetOnFinished(() => { GemPanelShown(); });
		tween.PlayForward();
	}

	void GemPanelShown()
	{
		// An unlock wins over an upgrade; the short delay follows the fade-in, and a result that
		// is neither plays nothing.
		if (treasurePieceResult.openTreasureBox)
		{
			Invoke("PlayUnlockAnimation", 0.3f);
		}
		else if (treasurePieceResult.levelUpgrade)
		{
			Invoke("PlayUpgradeAnimation", 0.3f);
		}
	}
}
