/*
 * Lays out one world on the map screen: two background textures, one gate per stage, the world
 * gate, an optional start area, last-world decorations, and drifting clouds over worlds the player
 * has not reached. Init and the UpdateInfo overloads store the WorldInfo, load the backgrounds,
 * then fill the stage gates either in one pass or spread over several frames by a coroutine. Both
 * fill paths read player progress from LocalInfo and SharedData. Per-stage dictionaries come from
 * WorldInitializer unless the caller passes them in. Pooled last-world objects are kept between
 * updates and released by Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
	// ワールドの表示に必要な要素（プレハブもっている）
	public class WorldItem : MonoBehaviour
	{
		public UITexture bgTexture1;
		public UITexture bgTexture2;
		public WorldGate gate;

		public GameObject cloudObj;
		public GameObject[] clouds;
		public GameObject stageObj;

		/// <summary>
		/// Fixed set of gate slots where slot i shows worldInfo.stages[i], so it must hold at least
		/// as many slots as the longest stage list; slots past the stage count are hidden.
		/// </summary>
		public StageGate[] stageGates;

		public WorldInfo worldInfo;

		public GameObject startWorld;

		/// <summary>
		/// Taken from the pool the first time ShowLastWorld needs them and reused on later updates;
		/// Reset returns them to the pool.
		/// </summary>
		private GameObject lastWorld = null;
		private GameObject lastWorldBg = null;

		/// <summary>
		/// Start position for each cloud, matched to clouds by index, so it needs at least as many
		/// entries as clouds.
		/// </summary>
		private Vector3[] cloudPositions = new Vector3[] {
			new Vector3(236, -430, 0),
			new Vector3(-29, -393, 0),
			new Vector3(199, -148, 0),
			new Vector3(-295, -28, 0),
			new Vector3(200, 205, 0),
			new Vector3(-134, 527, 0),
			new Vector3(-289, 550, 0),
			new Vector3(-310, 174, 0),
			new Vector3(-306, -207, 0),
			new Vector3(-349, -398, 0),
			new Vector3(305, 516, 0),
		};

		/// <summary>
		/// Scale for each cloud, matched to cloudPositions by index.
		/// </summary>
		private Vector3[] cloudScales = new Vector3[] {
			new Vector3(2, 2, 0),
			new Vector3(1.5f, 1.5f, 0),
			new Vector3(2, 2, 0),
			new Vector3(2, 2, 0),
			new Vector3(3, 3, 0),
			new Vector3(2, 2, 0),
			new Vector3(1.5f, 1.5f, 0),
			new Vector3(1, 1, 0),
			new Vector3(1.5f, 1.5f, 0),
			new Vector3(1.5f, 1.5f, 0),
			new Vector3(1, 1, 0),
		};

		/// <summary>
		/// Selects the prefab name that CreateStageObject asks the "world" pool for.
		/// </summary>
		public enum STAGE_PREFAB_TYPE
		{
			FRIEND_PROFILE,
			MYPROFILE,
			STAGE_GRADE,
			STAGE_MASTER,
			STAGE_NPC,
			STAGE_BOSS_BATTLE,
			STAGE_GIFT,
			LAST_WORLD,
			LAST_WORLD_BG
		}

		/// <summary>
		/// Turns on the stage container and runs a full synchronous update with background loading,
		/// using the shared data held by WorldInitializer.instance.
		/// </summary>
		public void Init(WorldInfo worldInfo, bool directLoading)
		{
			this.worldInfo = worldInfo;
			stageObj.SetActive(true);
			this.UpdateInfo(
				worldInfo,
				WorldInitializer.instance.masterGiftStageNum,
				WorldInitializer.instance.stageSpecialGiftDic,
				WorldInitializer.instance.stageClearGradeDic,
				WorldInitializer.instance.friendsLocationDic,
				WorldInitializer.instance.npcStageNum,
				true,
				true,
				directLoading
			);
		}

		/// <summary>
		/// Returns both pooled last-world objects and nulls the fields so the next ShowLastWorld
		/// creates fresh ones, then clears the textures and every gate slot so the item can show
		/// another world.
		/// </summary>
		public void Reset()
		{
			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(lastWorldBg);
			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(lastWorld);
			lastWorldBg = null;
			lastWorld = null;
			bgTexture1.mainTexture = null;
			bgTexture2.mainTexture = null;
			for (int i = 0; i < stageGates.Length; i++)
			{
				stageGates[i].Reset();
			}
		}

		// ワールド情報の更新処理
		public void UpdateInfo(WorldInfo worldInfo, bool isInit, bool isLoadBgImage, bool directLoading)
		{
			// Pulls every per-stage dictionary and number from WorldInitializer.instance and
			// forwards them to the full overload.
			UpdateInfo(worldInfo,
				WorldInitializer.instance.masterGiftStageNum,
				WorldInitializer.instance.stageSpecialGiftDic,
				WorldInitializer.instance.stageClearGradeDic,
				WorldInitializer.instance.friendsLocationDic,
				WorldInitializer.instance.npcStageNum,
				isInit,
				isLoadBgImage,
				directLoading
			);
		}

		// ワールド情報の更新処理
		public void UpdateInfo(
			WorldInfo worldInfo,
			int masterGiftStageNum,
			Dictionary<int, StageSpecialGift> specialGiftDic,
			Dictionary<int, int> clearGradeDic,
			Dictionary<string, List<GameFriend>> friendLocationDic,
			int npcStageNum,
			bool isInit,
			bool isLoadBgImage,
			bool directLoading
		)
		{
			// Must be set first, because the background loading and detail updates below read this
			// field.
			this.worldInfo = worldInfo;
			// ワールドの画像読み込み
			if (isLoadBgImage)
			{
				LoadBgImage(directLoading);
			}

			// ステージ、
			if (isInit)
			{
				UpdateDetailInfo(masterGiftStageNum, specialGiftDic, clearGradeDic, friendLocationDic, npcStageNum);
			}
			else
			{
				// The update is spread over frames, so this method returns before the gates are
				// filled.
				StartCoroutine(UpdateDetailInfoByCoroutine(masterGiftStageNum, specialGiftDic, clearGradeDic, friendLocationDic, npcStageNum));
			}
		}

		// 背景画像の読み込み
		public void LoadBgImage(bool directLoading)
		{
			// Both layers load synchronously from the "worldbg" bundle, at the positions stored in
			// worldInfo.
			LoadBgImageDirect(bgTexture1, worldInfo.textureName1, worldInfo.position1.GetPosition());
			LoadBgImageDirect(bgTexture2, worldInfo.textureName2, worldInfo.position2.GetPosition());
		}

		void LoadBgImageByAsync(UITexture textureUI, string textureName, Vector3 pos)
		{
			// Removes any queued async load of the same file before queuing a new one; the
			// callback then applies the same layout as LoadBgImageDirect.
			AssetBundleManager.instance.RemoveAsyncLoadFile("worldbg", textureName);
			AssetBundleManager.instance.LoadFileAsync<Texture>("worldbg", textureName, (Texture tex) =>
			{
				textureUI.mainTexture = tex;
				textureUI.MakePixelPerfect();
				textureUI.depth = -2 * worldInfo.positionOrder;
				textureUI.transform.localPosition = pos;
				textureUI.transform.localScale = new Vector3(1.40625f, 1.40625f, 0);
			});
		}

		public void LoadBgImageDirect(UITexture textureUI, string textureName, Vector3 pos)
		{
			textureUI.mainTexture = AssetBundleManager.instance.LoadFrom<Texture>("worldbg", textureName, true);
			textureUI.MakePixelPerfect();
			// Depth comes from positionOrder, e.g. order 3 gives depth -6, so a world with a
			// higher order is drawn further back.
			textureUI.depth = -2 * worldInfo.positionOrder;
			textureUI.transform.localPosition = pos;
			textureUI.transform.localScale = new Vector3(1.40625f, 1.40625f, 0);
		}

		/// <summary>
		/// ワールドの状態の更新
		/// </summary>
		public void UpdateDetailInfo(
			int masterGiftStageNum,
			Dictionary<int, StageSpecialGift> specialGiftDic,
			Dictionary<int, int> clearGradeDic,
			Dictionary<string, List<GameFriend>> friendLocationDic,
			int npcStageNum
		)
		{
			// Always true, so the profile test below compares lastStageInWorld with true.
			bool showBossBattle = true;

			ShowLastWorld();
			ShowStartWorld();

			for (var i = 0; i < this.worldInfo.stages.Count; i++)
			{
				var stage = this.worldInfo.stages[i];
				// Gate slots are indexed by stage index, so a world with more stages than slots
				// would throw here.
				var stageGate = this.stageGates[i];
				stageGate.gameObject.SetActive(true);
				stageGate.Init(stage);

				// The player's marker shows on the active stage when no next stage is opening, or
				// when one is opening and the active stage is the last in its world.
				var stageNumber = stageGate.stageNum;

				// 最後のステージの場合、クリアステージへ
				bool showMyProfile = (
					(LocalInfo.instance.User.activeStage == stageNumber)
					&& (
						!SharedData.instance.isOpenNextStage
						|| (SharedData.instance.isOpenNextStage && LocalInfo.instance.User.lastStageInWorld == showBossBattle)
					)
				);

				// 友達情報
				stageGate.ShowFriendProfile(friendLocationDic, false);
				// クリアランク
				stageGate.ShowClearedGrade(clearGradeDic);
				// 自分
				stageGate.ShowMyProfile(showMyProfile);
				// スペシャルギフト
				stageGate.ShowSpecialGift(specialGiftDic, this.worldInfo.num);
				// マスター
				stageGate.ShowMasterGift(
					stageNumber == masterGiftStageNum,
					worldInfo.num == LocalInfo.instance.User.activeWorld
				);
				// NPC
				stageGate.ShowNpc(stageNumber == npcStageNum);
				// ボススカル
				stageGate.ShowBossBattleStage(
					SharedData.instance.bossStages != null && SharedData.instance.bossStages.ContainsKey(stageNumber.ToString()),
					null
				);
			}

			// ステージの表示しないところは表示をやめて、ステージナンバーを-999に設定
			for (var i = this.worldInfo.stages.Count; i < this.stageGates.Length; i++)
			{
				// Hiding unused slots keeps gates left over from a previously shown world off
				// screen.
				this.stageGates[i].stageNum = -999;
				this.stageGates[i].gameObject.SetActive(false);
			}


            // ゲートの状態を更新。ゲート以外がnullの場合は、ゲートを表示しない
            if (worldInfo.HasGate())
			{
				this.gate.gameObject.SetActive(true);
				this.gate.Init(worldInfo);
			}
			else
			{
				this.gate.gameObject.SetActive(false);
			}

			// Clouds are updated last, after the gate state is settled.
			this.ShowCloud();
		}

		/// <summary>
		/// ワールドの状態の更新
		/// </summary>
		public IEnumerator UpdateDetailInfoByCoroutine(
			int masterGiftStageNum,
			Dictionary<int, StageSpecialGift> specialGiftDic,
			Dictionary<int, int> clearGradeDic,
			Dictionary<string, List<GameFriend>> friendLocationDic,
			int npcStageNum
		)
		{
			bool showBossBattle = true;

			ShowLastWorld();
			ShowStartWorld();

			// This first wait lets the last-world and start-world objects appear before any gate
			// work begins.
			yield return new WaitForEndOfFrame();
			var drawCount = 0;
			for (var i = 0; i < this.worldInfo.stages.Count; i++)
			{
				var stage = this.worldInfo.stages[i];
				var stageGate = this.stageGates[i];
				stageGate.gameObject.SetActive(true);
				stageGate.Init(stage);

				var stageNumber = stageGate.stageNum;

				// 最後のステージの場合、クリアステージへ
				bool showMyProfile = (
					(LocalInfo.instance.User.activeStage == stageNumber)
					&& (
						!SharedData.instance.isOpenNextStage
						|| (SharedData.instance.isOpenNextStage && LocalInfo.instance.User.lastStageInWorld == showBossBattle)
					)
				);

				// 友達情報
				stageGate.ShowFriendProfile(friendLocationDic, false);
				// クリアランク
				stageGate.ShowClearedGrade(clearGradeDic);
				// 自分
				stageGate.ShowMyProfile(showMyProfile);
				// スペシャルギフト
				stageGate.ShowSpecialGift(specialGiftDic, this.worldInfo.num);
				// マスター
				stageGate.ShowMasterGift(
					stageNumber == masterGiftStageNum,
					worldInfo.num == LocalInfo.instance.User.activeWorld
				);
				// NPC
				stageGate.ShowNpc(stageNumber == npcStageNum);
				// ボススカル
				stageGate.ShowBossBattleStage(
					SharedData.instance.bossStages != null && SharedData.instance.bossStages.ContainsKey(stageNumber.ToString()),
					null
				);

				// Waits a frame after every fourth gate: drawCount goes 0, 1, 2, 3, and on the
				// next gate 3 > 2 triggers the wait and reset, so 10 stages wait after gates 4 and
				// 8.
				if (drawCount > 2)
				{
					yield return new WaitForEndOfFrame();
					drawCount = 0;
				}
				else
				{
					drawCount++;
				}
			}

			yield return new WaitForEndOfFrame();
			// ステージの表示しないところは表示をやめて、ステージナンバーを-999に設定
			for (var i = this.worldInfo.stages.Count; i < this.stageGates.Length; i++)
			{
				this.stageGates[i].stageNum = -999;
				this.stageGates[i].gameObject.SetActive(false);
			}

			yield return new WaitForEndOfFrame();
			// ゲートの状態を更新。ゲート以外がnullの場合は、ゲートを表示しない
			if (worldInfo.HasGate())
			{
				this.gate.gameObject.SetActive(true);
				this.gate.Init(worldInfo);
			}
			else
			{
				this.gate.gameObject.SetActive(false);
			}

			yield return new WaitForEndOfFrame();
			this.ShowCloud();
		}

		void ShowLastWorld()
		{
			// The background is created once and placed 158 above the gate position; the block
			// below may move and stretch it.
			if (worldInfo.IsLastWorld())
			{
				if (this.lastWorldBg == null)
				{
					lastWorldBg = CreateStageObject(STAGE_PREFAB_TYPE.LAST_WORLD_BG, transform);
					lastWorldBg.transform.localPosition = new Vector3(0, worldInfo.gatePosition.y + 158, 0);
					lastWorldBg.transform.localScale = new Vector3(1, 1, 1);
				}
				lastWorldBg.SetActive(true);
			}
			else if (this.lastWorldBg != null)
			{
				lastWorldBg.SetActive(false);
			}

			if (worldInfo.IsLastWorld() && worldInfo.HasGate() && LocalInfo.instance.User.activeWorld == worldInfo.num)
			{
				if (this.lastWorld == null)
				{
					lastWorld = CreateStageObject(STAGE_PREFAB_TYPE.LAST_WORLD, transform);
					// Button clicks on the last-stage object are sent to WorldInitializer's game
					// object.
					lastWorld.transform.Find("LastStage/Button").GetComponent<UIButtonMessage>().target = WorldInitializer.instance.gameObject;
				}
				// Placed 360 above the gate on every update, since gatePosition can differ between
				// worlds.
				lastWorld.transform.localPosition = new Vector3(0, worldInfo.gatePosition.y + 360, 0);
				lastWorld.SetActive(true);

				// lastWorldBg is already set, because this branch also requires IsLastWorld; it
				// moves to 247 above the gate and is stretched to double height.
				lastWorldBg.transform.localPosition = new Vector3(0, worldInfo.gatePosition.y + 247, 0);
				lastWorldBg.transform.localScale = new Vector3(1, 2, 1);
			}
			else if (this.lastWorld != null)
			{
				lastWorld.SetActive(false);
			}

		}

		void ShowStartWorld()
		{
			if (worldInfo.IsFirstWorld())
			{
				startWorld.SetActive(true);
			}
			else
			{
				startWorld.SetActive(false);
			}
		}

		void ShowCloud()
		{
			// Clouds cover only worlds beyond the player's active world.
			if (SingletonGameobject<LocalInfo>.instance.User.activeWorld < worldInfo.num)
			{
				this.cloudObj.SetActive(true);
				for (var i = 0; i < this.clouds.Length; i++)
				{
					// Slot 2 is skipped, so it keeps whatever state it already had.
					if (i == 2) continue;
					Transform c = this.clouds[i].transform;

					c.localPosition = cloudPositions[i];
					c.localScale = cloudScales[i];

					c.gameObject.SetActive(true);

					var tweenPosition = c.GetComponent<TweenPosition>();
					// Next(8, 15) returns an integer from 8 to 14, used as the tween duration.
					tweenPosition.duration = new System.Random().Next(8, 15);

					// Moves the cloud 200 units to each side of its preset x, e.g. slot 0 at x 236
					// travels between 36 and 436.
					tweenPosition.from = new Vector3(c.localPosition.x - 200, c.localPosition.y, 0);
					tweenPosition.to = new Vector3(c.localPosition.x + 200, c.localPosition.y, 0);
					tweenPosition.PlayForward();
				}
			}
			else
			{
				this.cloudObj.SetActive(false);
			}
		}

		/// <summary>
		/// Refreshes friend markers on every slot, hidden ones included, waiting one frame per
		/// slot.
		/// </summary>
		public IEnumerator LoadFriendProfileImage(Dictionary<string, List<GameFriend>> friendLocationDic)
		{
			for (var i = 0; i < this.stageGates.Length; i++)
			{
				this.stageGates[i].ShowFriendProfile(friendLocationDic, false);
				yield return new WaitForEndOfFrame();
			}
		}

		// ステージのオブジェクトを作成する
		public static GameObject CreateStageObject(STAGE_PREFAB_TYPE type, Transform parentTm)
		{
			// Every enum value has a case below.
			string objName = string.Empty;
			switch (type)
			{
				case STAGE_PREFAB_TYPE.FRIEND_PROFILE:
					objName = "FriendProfile";
					break;
				case STAGE_PREFAB_TYPE.MYPROFILE:
					objName = "MyProfile";
				break;
				case STAGE_PREFAB_TYPE.STAGE_GIFT:
					objName = "StageSpecialGift";
				break;
				case STAGE_PREFAB_TYPE.STAGE_GRADE:
					objName = "StageGrade";
				break;
				case STAGE_PREFAB_TYPE.STAGE_MASTER:
					objName = "StageMaster";
				break;
				case STAGE_PREFAB_TYPE.STAGE_NPC:
					objName = "StageNpc";
				break;
				case STAGE_PREFAB_TYPE.STAGE_BOSS_BATTLE:
					objName = "StageBossBattle";
				break;
				case STAGE_PREFAB_TYPE.LAST_WORLD:
					objName = "LastWorld";
				break;
				case STAGE_PREFAB_TYPE.LAST_WORLD_BG:
					objName = "LastWorldBg";
				break;
			}

			// The object is taken from the "world" pool and parented to parentTm.
			return SingletonGameobject<GameObjectPool>.instance.CreatePoolObject(
				"world",
				objName,
				parentTm,
				true
			);
		}

		/// <summary>
		/// Comparison that sorts items by positionOrder in descending order, e.g. orders 5 and 2
		/// return -1, so the item with 5 comes first.
		/// </summary>
		public static int Order(WorldItem item1, WorldItem item2)
		{
			if (item1.worldInfo.positionOrder > item2.worldInfo.positionOrder)
			{
				return -1;
			}
			else if (item1.worldInfo.positionOrder == item2.worldInfo.positionOrder)
			{
				return 0;
			}

			return 1;
		}

		public IEnumerator OpenGate()
		{
			// Waits for the gate's open-mode coroutine to finish, then marks the last stage's slot
			// as cleared; this needs at least one stage in worldInfo.
			yield return StartCoroutine(gate.ChangeGateMode(GATE_MODE.OPEN, this.gate.gameObject));
			stageGates[worldInfo.stages.Count - 1].Init(STAGE_OPEN_TYPE.CLEARED, worldInfo.stages[worldInfo.stages.Count - 1].num);
		}

		public IEnumerator EnableGate()
		{
			// Waits until the gate's switch to the LOCK_ENABLE mode has finished.
			yield return StartCoroutine(gate.ChangeGateMode(GATE_MODE.LOCK_ENABLE, this.gate.gameObject));
		}

		public void HideCloud()
		{
			// Hides only the container; cloud positions and tweens set by ShowCloud are left as
			// they are.
			this.cloudObj.SetActive(false);
		}
	}
}
