/*
 * Drives one destiny block. It holds the outcome tables, makes a weighted random pick of an
 * outcome, reports the blocks that outcome creates, and runs a looping slot animation on the
 * block's frame. A caller picks a type with GetRandomBlockType, stores it with SetBlockType, and
 * places the block with SetBlock, which finds the child sprites on first use. GetCreateBlockSet
 * and Destroyed then read the stored type through GetDestinyBlockSetInfo, which switches to the
 * plus-block table for types from 100 up. Update slides the slot pattern once a framed type is
 * set, and Scale and RestoreScale switch sprite depths between an enlarged view and a board view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Zenletia.Game.GameLogic;
using Zenletia.Support;

/// <summary>
/// State is per instance: blockType is CASE1 until SetBlockType runs, and the child sprites stay
/// null until Initialize runs from SetBlock or Update.
/// </summary>
public class BlockDestiny : MonoBehaviour {
	// おつげブロックの情報
	public class DestinyBlockSetInfo {
		/// <summary>
		/// Weight of this outcome among the outcomes of its category; each category's weights in
		/// the main table sum to 100, so a roll of 1 to 100 maps onto them.
		/// </summary>
		public int rate;
		public BlockCategory category;
		public string destroySpriteName;
		public string destroySoundfileName;
		public string createSpriteName;
		public string createSoundfileName;
		/// <summary>
		/// Kind of block to create, mapped to how many; for plus-block entries GetCreateBlockSet
		/// replaces these counts.
		/// </summary>
		public Dictionary<Blocks, int> createBlockSet;
	}

	// BlockTypeの列挙型
	public enum BlockType {
		CASE1,
		CASE2,
		CASE3,
		CASE4,
		CASE5,
		CASE6,
		CASE7,
		CASE8,

		/// <summary>
		/// Alias of CASE8; plus-block values start at 100, so IsPlubBlockType can tell them apart
		/// by range alone.
		/// </summary>
		CASE_MAX = CASE8,
		// プラスブロックのおつげ系
		CASE_PLUSBLOCK_1 = 100,
		CASE_PLUSBLOCK_2,
		CASE_PLUSBLOCK_3,

		CASE_PLUSBLOCK_MAX = CASE_PLUSBLOCK_3,
	}
	// カテゴリー Good or Bad
	public enum BlockCategory {
		GOOD_BLOCK,
		BAD_BLOCK,
	}
	// ピンの模様
	private enum SlotAnimationStatus {
		BEAR,			// くま
		BOAR,			// ぶた
	}
	// スライドの方向
	private enum SlotStatus {
		IN,
		OUT,
	}
	// ブロックフレームの種類
	public enum BlockFrameType {
		ERROR,	// エラー
		TYPE1,
		TYPE2,
		NO_FRAME,	// 台紙なし
	}

	/// <summary>
	/// Cumulative weights in table order are 30, 50, 70, 85, 100 for BAD and 30, 60, 100 for GOOD,
	/// which GetRandomBlockType walks.
	/// </summary>
	private Dictionary<BlockType, DestinyBlockSetInfo> destinyBlockSetInfo = new Dictionary<BlockType, DestinyBlockSetInfo>() {
		{
			BlockType.CASE1,
			new DestinyBlockSetInfo() {
				rate=30,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_tutu_a",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_tutu_b",
				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 3},
				}
			}	
		},
		{
			BlockType.CASE2,
			new DestinyBlockSetInfo() {
				rate=20,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_tutu_a",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_tutu_b",

				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 2},
					{Blocks.BLINK, 1},
				}
			}	
		},
		{
			BlockType.CASE3,
			new DestinyBlockSetInfo() {
				rate=20,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_tutu_a",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_tutu_b",

				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 2},
					{Blocks.QUESTION, 1},
				}
			}
		},
		{
			BlockType.CASE4,
			new DestinyBlockSetInfo() {
				rate=15,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_zenletia_a_2",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_zenletia_b",
				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 1},
					{Blocks.BLINK, 2},
				}
			}
		},
		{
			BlockType.CASE5,
			new DestinyBlockSetInfo() {
				rate=15,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_zenletia_a_2",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_zenletia_b",
				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 1},
					{Blocks.QUESTION, 2},
				}
			}
		},
		{
			BlockType.CASE6,
			new DestinyBlockSetInfo() {
				rate=30,
				category=BlockCategory.GOOD_BLOCK,
				destroySpriteName="spblock18_zenletia_01",
				destroySoundfileName="se_zenletia_a_2",
				createSpriteName="spblock18_zenletia_02",
				createSoundfileName="se_zenletia_b",
				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 1},
					{Blocks.TIME_DESTINY, 1},
				}
			}
		},
		{
			BlockType.CASE7,
			new DestinyBlockSetInfo() {
				rate=30,
				category=BlockCategory.GOOD_BLOCK,
				destroySpriteName="spblock18_zenletia_01",
				destroySoundfileName="se_zenletia_a_2",
				createSpriteName="spblock18_zenletia_02",
				createSoundfileName="se_zenletia_b",
				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 1},
					{Blocks.HINT_DESTINY, 1},
				}
			}
		},
		{
			BlockType.CASE8,
			new DestinyBlockSetInfo() {
				rate=40,
				category=BlockCategory.GOOD_BLOCK,
				destroySpriteName="spblock18_zenletia_01",
				destroySoundfileName="se_zenletia_a_2",
				createSpriteName="spblock18_zenletia_02",
				createSoundfileName="se_zenletia_b",
				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.HINT_DESTINY, 1},
					{Blocks.TIME_DESTINY, 1},
				}
			}
		},
	};

	// プラスブロック用の情報
	private const int PlubBlockPairCountMin = 2;	// プラスブロックで表示する最小のペア数
	/// <summary>
	/// NGUITools.RandomRange includes both ends, so GetCreateBlockSet draws 2 or 3.
	/// </summary>
	private const int PlusBlockPairCountMax = 3;	// プラスブロックで表示する最大のペア数

	/// <summary>
	/// Cleared and refilled on every plus-block call to GetCreateBlockSet, so a dictionary returned
	/// earlier changes with the next call.
	/// </summary>
	private Dictionary<Blocks, int> tempPlusBlocks = new Dictionary<Blocks, int>();	// プラスブロックが作成した値を保管する
	/// <summary>
	/// Weights 40, 30 and 30 total 100, giving cumulative bounds of 40, 70 and 100.
	/// </summary>
	private Dictionary<BlockType, DestinyBlockSetInfo> destinyBlockSetInfoForPlusBlock = new Dictionary<BlockType, DestinyBlockSetInfo>() {
		{
			BlockType.CASE_PLUSBLOCK_1,
			new DestinyBlockSetInfo() {
				rate=40,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_tutu_a",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_tutu_b",
				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.NORMAL, 1},
				}
			}	
		},
		{
			BlockType.CASE_PLUSBLOCK_2,
			new DestinyBlockSetInfo() {
				rate=30,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_tutu_a",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_tutu_b",

				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.QUESTION, 1},
				}
			}	
		},
		{
			BlockType.CASE_PLUSBLOCK_3,
			new DestinyBlockSetInfo() {
				rate=30,
				category=BlockCategory.BAD_BLOCK,
				destroySpriteName="spblock18_tutu_01",
				destroySoundfileName="se_tutu_a",
				createSpriteName="spblock18_tutu_02",
				createSoundfileName="se_tutu_b",

				createBlockSet=new Dictionary<Blocks, int>() {
					{Blocks.BLINK, 1},
				}
			}	
		}
	};
	
	/// <summary>
	/// Only TYPE1 and TYPE2 have entries, and SetBlock indexes this map only for framed types.
	/// </summary>
	private Dictionary<BlockFrameType, string> blockSpriteName = new Dictionary<BlockFrameType, string>() {
		{ BlockFrameType.TYPE1, "spblock18_machine_01" },
		{ BlockFrameType.TYPE2, "spblock18_machine_02" },
	};
	/// <summary>
	/// Indexed by SlotStatus (IN 0, OUT 1); the slot array below is indexed by SlotAnimationStatus
	/// (BEAR 0, BOAR 1).
	/// </summary>
	private string[] lampSpriteName = {"spblock18_machine_lamp_01", "spblock18_machine_lamp_02"};
	private string[] slotSpriteName = {"spblock18_machine_zenletia", "spblock18_machine_tutu"};

	private BlockType blockType;				// ブロックタイプ
	
	private UISprite backgroundFrame;	// 背景の四角
	private UISprite slot;				// スロット
	private UISprite lamp;				// ランプ
	private UISprite glass;				// ガラス板

	private GameObject destroyedEffect;	// 破壊エフェクト
	
	// スロットアニメーション
	private BlockFrameType frameType = BlockFrameType.NO_FRAME; // フレームタイプ
	private bool aniEnabled = true;
	private float aniSpeed = 4.0f;					// アニメーションのスピード
	/// <summary>
	/// Progress of the current slide, kept in 0..1 by Update; on reaching 1 the direction or the
	/// pattern changes.
	/// </summary>
	private float aniValue = 0.0f;					// アニメーション値
	private SlotAnimationStatus aniStatus = SlotAnimationStatus.BOAR;	// 絵柄の状態
	private SlotStatus aniDirection = 0; 				// スライド方向

	/// <summary>
	/// Finds the children by name, so the object must have BG, Slot, Light and Glass children.
	/// </summary>
	void Initialize() {
		// レフェレンス
		backgroundFrame = this.transform.Find("BG").GetComponent<UISprite>();
		slot = this.transform.Find("Slot").GetComponent<UISprite>();
		lamp = this.transform.Find("Light").GetComponent<UISprite>();
		glass = this.transform.Find("Glass").GetComponent<UISprite>();
		// Sprites are set from the current field values first; status, direction, phase and speed
		// are then randomised, so separate instances start at different points.
		SetSpriteFillDirection(aniStatus);
		aniStatus = (SlotAnimationStatus)NGUITools.RandomRange(0, 1);
		aniDirection = (SlotStatus)NGUITools.RandomRange(0, 1);
		aniValue = UnityEngine.Random.Range(0.0f, 1.0f);
		// At speed 5 one slide takes 0.2 s, and at speed 8 it takes 0.125 s.
		aniSpeed = UnityEngine.Random.Range(5.0f, 8.0f);

		// 破壊エフェクトのオブジェクトを作る
		destroyedEffect = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockDestinyDestroyEffect", true);
		// Kept inactive and used as the template that Destroyed copies with NGUITools.AddChild;
		// ShowAnimation activates each copy.
		destroyedEffect.SetActive(false);
		this.tempPlusBlocks = new Dictionary<Blocks, int>();	// プラスブロック用の情報
	}

	// ブロック座標とフレームタイプをセット
	public void SetBlock(int frameType, Vector3 pos, GameObject go) {
		BlockFrameType type;
		// 引数frameTypeをBlockFrameTypeにキャスト
		try {
			// An int of 0 maps to ERROR, 1 and 2 to the framed types, and 3 to NO_FRAME.
			type = (BlockFrameType)Enum.ToObject(typeof(BlockFrameType), (int)frameType);
		} catch {
			// 補正
			type = BlockFrameType.TYPE1;
		}
		// ERROR
		if (type == BlockFrameType.ERROR) {
			// ERROR leaves frameType, position and active state as they were.
			Debug.LogError("-_-?");
			return;
		}
		this.frameType = type;
		// Unity null check, so the child references are looked up only on first use.
		if (!backgroundFrame) {
			this.Initialize();
		}
		// 四角は非表示
		backgroundFrame.gameObject.SetActive(false);
		
		// 座標をセット
		transform.localPosition = pos;
		
		// 枠
		var model = go.GetComponent<Zenletia.Model.Block>();
		// Without a Block model on go, no depth or sprite is copied and the children keep their
		// current state.
		if (model) {
			backgroundFrame.depth = model.frame.depth;
			if (type != BlockFrameType.NO_FRAME) {
				UISprite frame = model.frame;
				// The frame sprite is written both to this machine's hidden background and to the
				// model's own frame, so the board block shows the machine frame.
				String frameSpriteName = blockSpriteName[type];
				this.backgroundFrame.spriteName = frameSpriteName;
				frame.spriteName = frameSpriteName;
			} else {
				// NO_FRAME hides every child, and Update also skips the animation for this type.
				backgroundFrame.gameObject.SetActive(false);
				slot.gameObject.SetActive(false);
				lamp.gameObject.SetActive(false);
				glass.gameObject.SetActive(false);
			}
		}
		
		gameObject.SetActive(true);
	}

	// おつげブロックの種類を設定
	public void SetBlockType(BlockType type) {
		this.blockType = type;
	}

	// プラスブロック用のおつげブロックの種類か
	private bool IsPlubBlockType() {
		// True only for values 100 to 102.
		return (BlockType.CASE_PLUSBLOCK_1 <= this.blockType) && (this.blockType <= BlockType.CASE_PLUSBLOCK_MAX);
	}

	// おつげブロックの情報を取得
	public DestinyBlockSetInfo GetDestinyBlockSetInfo() {
		var dict = (this.IsPlubBlockType()) ? this.destinyBlockSetInfoForPlusBlock : this.destinyBlockSetInfo;

		DestinyBlockSetInfo result = null;
		// An unset block resolves to CASE1; a missing key logs a warning and returns null.
		if (!dict.TryGetValue(this.blockType, out result )) {
			TLog.LogWarning(new string[]{ "fail to find DestinyBlockSetInfo. type: ", this.blockType.ToString() });
		}
		return result;
	}
	
	// おつげをリセット
	public BlockDestiny ResetBlock(GameObject go) {
		var model = go.GetComponent<Zenletia.Model.Block>();
		if (model) {
			// Replaces the frame sprite that SetBlock put on the model, and returns this so calls
			// can be chained.
			model.frame.spriteName = "ef_rt01_01";
		}
		return this;
	}
	
	// ブロックが破壊された
	public void Destroyed(GameObject parent) {
		// Needs Initialize to have run, since destroyedEffect is loaded there; with no info,
		// nothing is spawned.
		var setInfo = this.GetDestinyBlockSetInfo();
		if (setInfo == null) {
			return;
		}

		// エフェクト
		var effect = NGUITools.AddChild(parent.transform.parent.gameObject, destroyedEffect);
		effect.transform.localPosition = parent.transform.localPosition;
		
		var comp = effect.GetComponent<BlockDestinyDestroyEffect>();
		comp.ShowAnimation(setInfo);
	}
	
	// ブロックを拡大表示
	public void Scale(GameObject go) {
		this.transform.localPosition = go.transform.localPosition;
		// Position and scale follow go and its Block image; the raised depths draw background
		// 10021, slot 10025, then glass and lamp 10035 in that order.
		this.transform.localScale = go.GetComponent<Zenletia.Model.Block>().image.transform.localScale;
		backgroundFrame.depth = 10021;
		backgroundFrame.gameObject.SetActive(true);
		slot.depth 		= 10025;
		glass.depth 	= 10035;
		lamp.depth		= 10035;
	}

	// ブロックの大きさを戻す
	public void RestoreScale(GameObject go, Vector3 pos) {
		this.transform.localPosition = pos;
		this.transform.localScale = go.transform.localScale;
		// Board depths put the slot at 4015 under the lamp at 4019 under the glass at 4020; the
		// background depth is reset, but the background is hidden.
		backgroundFrame.depth = 10021;
		backgroundFrame.gameObject.SetActive(false);
		slot.depth 		= 4015;
		glass.depth		= 4020;
		lamp.depth		= 4019;
	}
	
	// おつげブロックのタイプをランダムで取得
	// ただし、一つのおつげの中にバッド、グッドのおつげは表示させないようにする
	public BlockType GetRandomBlockType(BlockType[] types, bool isPlusBlock) {
		// プラスブロックか
		if (isPlusBlock) {
			// プラスブロックのおつげブロックを取得
			// 内容物の合計値を取得
			int totalValue = 0;
			// With the current weights, totalValue is 100.
			foreach (var item in this.destinyBlockSetInfoForPlusBlock) {
				totalValue += item.Value.rate;
			}

			// value runs from 1 to totalValue inclusive; for example, 55 passes the bound of 40
			// and stops at 70, giving CASE_PLUSBLOCK_2.
			var value = NGUITools.RandomRange(1, totalValue);
			int tmpTotalValue = 0;
			for (BlockType t = (BlockType.CASE_PLUSBLOCK_1); t <= (BlockType.CASE_PLUSBLOCK_MAX); ++t ) {
				var info = this.destinyBlockSetInfoForPlusBlock[t];
				tmpTotalValue += info.rate;

				if (value <= tmpTotalValue) {
					return t;
				}
			}

			// Returned only if no cumulative bound reaches value.
			return BlockType.CASE_PLUSBLOCK_1;
		} else {
			BlockCategory category;
			List<BlockCategory> hasCategories = new List<BlockCategory>();
			
			// カテゴリーを分ける
			foreach (BlockType t in types) {
				// Indexes the main table, so types may hold only CASE1 to CASE8; a plus-block type
				// here throws KeyNotFoundException.
				BlockCategory type = this.destinyBlockSetInfo[t].category;
				if (!hasCategories.Contains(type)) {
					hasCategories.Add(type);
				}
			}
			
			// 乱数値
			int randValue = NGUITools.RandomRange(1, 100);
			
			// 選択肢を決める
			int totalValue = 0;
			// && binds before ||. Any BAD in types picks BAD. With neither category present, BAD
			// is picked when randValue is 70 or less. Every other case picks GOOD.
			if (hasCategories.Contains(BlockCategory.BAD_BLOCK) || !hasCategories.Contains(BlockCategory.GOOD_BLOCK) && randValue <= 70) {
				category = BlockCategory.BAD_BLOCK;
			} else {
				category = BlockCategory.GOOD_BLOCK;
			}
			// ランダム
			randValue = NGUITools.RandomRange(1, 100);
			// A fresh roll picks within the chosen category by cumulative weight; for example,
			// GOOD with roll 45 skips CASE1 to CASE5, passes CASE6 at 30 and stops at CASE7 at 60.
			for (BlockType t = BlockType.CASE1; t <= BlockType.CASE8; t++) {
				// GOOD or BAD
				if (destinyBlockSetInfo[t].category != category) {
					continue;
				}
				totalValue += destinyBlockSetInfo[t].rate;
				if (totalValue >= randValue) {
					return t;
				}
			}
		}
		// Returned when the category's running total never reaches the roll.
		return BlockType.CASE5;
	}
	
	// おつげに対応するブロックの内容を取得
	public Dictionary<Blocks, int> GetCreateBlockSet() {
		// パターン探索
		var setInfo = this.GetDestinyBlockSetInfo();
		if (setInfo != null) {
			// プラスブロックは2~3
			if (this.IsPlubBlockType()) {
				// One count of 2 or 3 is drawn per call and given to every entry; for example,
				// CASE_PLUSBLOCK_2 with a draw of 3 yields QUESTION 3.
				tempPlusBlocks.Clear();
				int random = NGUITools.RandomRange(BlockDestiny.PlubBlockPairCountMin, BlockDestiny.PlusBlockPairCountMax);
				foreach ( var item in setInfo.createBlockSet) {
					tempPlusBlocks.Add(item.Key, random);
				}
				return tempPlusBlocks;
			}

			// The table's own dictionary is returned, so any change the caller makes alters this
			// instance's table.
			return setInfo.createBlockSet;
		}
		return null;
	}
	
	// スロットの表示物をセットする
	private void SetSpriteFillDirection(SlotAnimationStatus status) {
		// The pattern comes from the aniStatus field; OUT mirrors the slot sprite and shows the
		// second lamp.
		this.slot.spriteName = this.slotSpriteName[(int)this.aniStatus];
		this.slot.invert = !(this.aniDirection == SlotStatus.IN);
		this.lamp.spriteName = this.lampSpriteName[(int)this.aniDirection];
	}

	// update
	void Update() {
		// スロットアニメーション 
		if (aniEnabled && this.frameType != BlockFrameType.NO_FRAME) {
			// SROTを表示するため
			if (!backgroundFrame) {
				this.Initialize();
			}
			// Advances by aniSpeed per second and clamps at 1. On IN the fill rises from 0 to 1
			// while the slot moves from y 50 to 0, and on OUT the fill falls from 1 to 0 while it
			// moves from 0 to -50; at 0.4, IN gives fill 0.4 at y 30 and OUT gives fill 0.6 at y
			// -20.
			aniValue = Mathf.Clamp01(aniValue + Time.deltaTime * aniSpeed);
			if(this.aniDirection == SlotStatus.IN) {
				slot.fillAmount = aniValue;
				this.slot.transform.localPosition = new Vector3(0.0f, 50 * (1 - aniValue), 0.0f);
			} else {
				slot.fillAmount = 1.0f - aniValue;
				this.slot.transform.localPosition = new Vector3(0.0f, -50 * (aniValue), 0.0f);
			}
			// A full cycle is IN then OUT, and only after OUT does the pattern flip; the sprites
			// and lamp are then refreshed and the slide restarts at 0.
			if (aniValue >= 1.0)
			{
				if(aniDirection == SlotStatus.IN) {
					aniDirection = SlotStatus.OUT;
				} else {
					aniStatus = (SlotAnimationStatus)(((int)this.aniStatus + 1) % 2);
					aniDirection = SlotStatus.IN;
				}
				aniValue = 0;
				SetSpriteFillDirection(aniStatus);
			}
		}
	}
}
