/*
 * Draws one stage marker on a world map and keeps its look in step with the player's progress.
 * Awake resolves the sprites and number label, picking a map-variant child path. Init then fixes
 * an open state, either worked out from the user's active stage or passed in, and
 * UpdateInfo/SetGateImage redraw the icon, number, start arrow, Grand Prix record board and gift
 * sprite from it. An open gate repeats a double ripple every second until the next redraw.
 * Decorations such as the master, NPC, boss battle, gift, profiles and grades are built on first
 * demand via WorldItem.CreateStageObject and handed to GameObjectPool by Reset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.GrandPrix;

namespace Zenletia.World
{
	public class StageGate : MonoBehaviour
	{
		/// <summary>
		/// Shown on the gate label, used as the key into the gift, friend and grade dictionaries,
		/// and used as a 1-based index into the Grand Prix clear records.
		/// </summary>
		public int stageNum { get; set; }
		
		UISprite stageBgSprite;
		UISprite stageGateSprite;
		UILabel gateNum;
		GameObject recordBoard;
		UILabel recordBoardText;
		
		[HideInInspector]
		public GameObject stageMaster;
		[HideInInspector]
		public GameObject stageNpc;
		[HideInInspector]
		public GameObject stageBossBattle;
		[HideInInspector]
		public GameObject specialGift;
		[HideInInspector]
		public GameObject friendProfiles;
		[HideInInspector]
		public GameObject grades;
		[HideInInspector]
		public GameObject myProfile;
		[HideInInspector]
		public GameObject startArrow;
		
		/// <summary>
		/// Written only by the two Init overloads; read by SetGateImage, ShowStage and
		/// ShowSpecialGift, so those give stale results before Init runs.
		/// </summary>
		STAGE_OPEN_TYPE openType;

		GameObject rippleAnimaitonPrefab;
		GameObject stageOpenEffectPrefab;
		GameObject stageOpenObj;
		GameObject glowAnimationObject;

		/// <summary>
		/// Must match the PongTwice method name exactly, because InvokeRepeating, IsInvoking and
		/// CancelInvoke look the method up by this string; renaming the method would silently stop
		/// the ripples.
		/// </summary>
		const string pongTwiceMethodName = "PongTwice";

		void Awake() {
			this.SetRefObject();
		}

		void SetRefObject() {
			// Other modes keep the empty suffix, so Find looks up "Background" and "Gate"
			// directly; in quest world or Grand Prix a collabo map overrides Normal, giving
			// "Background/Collabo".
			var worldMapName = string.Empty;

			if(ZenleTiaUtils.IsQuestWorld() || ZenleTiaUtils.IsGrandPrix()) {
				worldMapName = "/Normal";

				if(ZenleTiaUtils.IsQuestWorldMapTypeCollabo()) {
					worldMapName = "/Collabo";
				}
			}

			// The prefab must contain these children, since Find returns null for a missing path
			// and GetComponent would then throw.
			stageBgSprite = this.transform.Find("Background" + worldMapName).GetComponent<UISprite>();
			stageGateSprite = this.transform.Find("Gate" + worldMapName).GetComponent<UISprite>();
			gateNum = this.transform.Find("Num").GetComponent<UILabel>();
			// The record board is optional and only looked up in Grand Prix; if it is absent both
			// fields stay null, and SetGateImage checks for that.
			if(ZenleTiaUtils.IsGrandPrix()) {
				var recordBoardTransform = this.transform.Find("Grade/RecordBoard");
				if(null != recordBoardTransform)
				{
					this.recordBoard = recordBoardTransform.gameObject;
					this.recordBoardText = recordBoardTransform.Find("Text").GetComponent<UILabel>();
				}
			}
		}

		/// <summary>
		/// Example with activeStage 5: stage 3 is CLEARED, stage 5 is OPEN (or CLEARED when
		/// lastStageInWorld is set), and stage 7 is CLOSED.
		/// </summary>
		public void Init(Stage stage) {
			stageNum = stage.num;
			this.gameObject.transform.localPosition = stage.position.GetPosition();

			var activeStage = SingletonGameobject<LocalInfo>.instance.User.activeStage;

			if(stage.num < activeStage){
				openType = STAGE_OPEN_TYPE.CLEARED;
			} else if(stage.num == activeStage && SingletonGameobject<LocalInfo>.instance.User.lastStageInWorld){
				openType = STAGE_OPEN_TYPE.CLEARED;
			}else if(stage.num == activeStage){
				openType = STAGE_OPEN_TYPE.OPEN;
			}else{
				openType = STAGE_OPEN_TYPE.CLOSED;
			}

			// While isOpenNextStage is set, the stage that would be open is drawn closed instead.
			if(STAGE_OPEN_TYPE.OPEN == openType && SharedData.instance.isOpenNextStage) {
				openType = STAGE_OPEN_TYPE.CLOSED;
			}

			// Clears any open-effect instance left from an earlier Init before redrawing; the
			// other overload skips this step.
			DestoryOpenEffect();
			UpdateInfo();
		}

		public void Init(STAGE_OPEN_TYPE openType, int stageNum){
			this.openType = openType;
			this.stageNum = stageNum;

			UpdateInfo();
		}

		void UpdateInfo() {
			gateNum.text = stageNum.ToString();
			// The balloon depth of 420 set in ShowMasterGift is above this value, so the balloon
			// draws over the number.
			gateNum.depth = 410;

			// Only stage 1 shows the start arrow; the arrow is optional, hence the null checks.
			if(stageNum == 1 && this.startArrow != null)
			{
				this.startArrow.SetActive(true);
			}else{
				if(this.startArrow != null)	this.startArrow.SetActive(false);
			}

			// Cancels any running repetition first, because OPEN calls InvokeRepeating again and a
			// second schedule would double the ripples.
			StopPongPong();
			this.SetGateImage();
		}

		void SetGateImage() {
			switch (openType){
				case STAGE_OPEN_TYPE.OPEN:
					stageBgSprite.spriteName = "wm_stage_icon02";

					// Sea and winter-island maps build map-specific sprite names from the map id
					// instead of the shared icons.
					if(ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland()){
						stageBgSprite.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_stage_icon02";
					}

					// Open gate: the overlay is hidden, the number is shown and the ripple loop
					// starts.
					stageGateSprite.gameObject.SetActive(false);
					gateNum.gameObject.SetActive(true);
					StartPongPong();
				break;
				case STAGE_OPEN_TYPE.CLEARED:
					stageBgSprite.spriteName = "wm_stage_icon01";
					stageGateSprite.spriteName = "wm_stage_icon01_open";

					if(ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland()) {
						stageBgSprite.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_stage_icon01";
						stageGateSprite.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_stage_icon01_open";
					}

					stageGateSprite.gameObject.SetActive(true);
					gateNum.gameObject.SetActive(true);
				break;
				case STAGE_OPEN_TYPE.CLOSED:
					stageBgSprite.spriteName = "wm_stage_icon01";
					stageGateSprite.spriteName = "wm_stage_icon01_close";

					if(ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland()){
						stageBgSprite.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_stage_icon01";
						stageGateSprite.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_stage_icon01_close";
					}

					stageGateSprite.gameObject.SetActive(true);
					gateNum.gameObject.SetActive(false);
				break;
				// Deactivates the whole gate; nothing in this class turns it back on.
				case STAGE_OPEN_TYPE.NOT_DRAW:
					this.gameObject.SetActive(false);
				break;
			}

			if(ZenleTiaUtils.IsGrandPrix() && null != this.recordBoard)
			{
				// The board is visible only for CLEARED gates.
				this.recordBoard.SetActive(STAGE_OPEN_TYPE.CLEARED.Equals(this.openType));
				if(null != this.recordBoardText && this.recordBoard.activeSelf)
				{
					List<GrandPrixClearRecord> records = null;
					UserGrandPrix userGrandPrix = GrandPrixManager.instance.userGrandPrix;
					if(null != userGrandPrix)
					{
						records = userGrandPrix.clearRecords;
					}
					// Stage 1 reads records[0]; stages beyond the list keep whatever text the
					// board had before.
					if(null != records && this.stageNum <= records.Count)
					{ 
						TimeSpan clearTimeSpan = TimeSpan.FromSeconds(records[this.stageNum - 1].clearSeconds);
						// Shown as minutes:seconds:hundredths, e.g. 83.456 s becomes 1 min 23 s
						// 456 ms and then "01:23:45" (456 × 0.1 floored). Hours are not shown, so
						// 3725 s renders "02:05:00".
						this.recordBoardText.text = string.Format("{0:D2}:{1:D2}:{2:D2}",clearTimeSpan.Minutes,clearTimeSpan.Seconds,Mathf.FloorToInt(clearTimeSpan.Milliseconds * 0.1f));
					}
				}
			}

			// Keeps the gift child's sprite in step with openType on every redraw, if a child with
			// that name and component exists.
			var giftTransform = this.transform.Find("SpecialGift");
			if(giftTransform != null && giftTransform.GetComponent<StageSpecialGiftItem>() != null){
				giftTransform.GetComponent<StageSpecialGiftItem>().UpdateGateSprite(openType);
			}
		}

		/// <summary>
		/// Changes only the label text; stageNum is untouched, so the next UpdateInfo writes
		/// stageNum back.
		/// </summary>
		public void SetGateNum(int num) {
			if(gateNum != null) {
				gateNum.text = num.ToString();
			}
		}
		
		/// <summary>
		/// Needs friendProfiles, which is created by ShowFriendProfile.
		/// </summary>
		void ShowFriendList(){
			friendProfiles.GetComponent<FriendProfileItem>().ShowFriendList();
		}

		public void HideFriendList(){
			friendProfiles.GetComponent<FriendProfileItem>().HideFriendList();
		}

		/// <summary>
		/// Moves the grade object to its parent's origin, then toggles its first three children.
		/// With clearCount 2, children 0 and 1 are on and child 2 is off; 0 or less hides all, and
		/// more than 3 shows all.
		/// </summary>
		public void SetGrade(int clearCount) {

			grades.transform.localPosition = new Vector3(0f, 0f, 0f);

			for(int i=1; i<=3; i++)
			{
				if(i <= clearCount){
					grades.transform.GetChild(i - 1).gameObject.SetActive(true);
				}else{
					grades.transform.GetChild(i - 1).gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// All four named children are hidden first so exactly one stays visible; ranks 1 to 3 show
		/// their own child, and any other value (0, 4, negative) shows "4".
		/// </summary>
		public void SetGradeForRank(int rank) {

			grades.transform.Find("1").gameObject.SetActive(false);
			grades.transform.Find("2").gameObject.SetActive(false);
			grades.transform.Find("3").gameObject.SetActive(false);
			grades.transform.Find("4").gameObject.SetActive(false);

			if(rank == 1){
				grades.transform.Find("1").gameObject.SetActive(true);
			}else if(rank == 2){
				grades.transform.Find("2").gameObject.SetActive(true);
			}else if(rank == 3){
				grades.transform.Find("3").gameObject.SetActive(true);
			}else{
				grades.transform.Find("4").gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Unlike SetGateNum there is no null check, so these only work after Awake has found the
		/// label.
		/// </summary>
		public void HideGateNum() {
			gateNum.gameObject.SetActive(false);
		}

		public void ShowGateNum() {
			gateNum.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Closed and undrawn gates ignore this. Otherwise the stage number is offset by a per-mode
		/// constant before the info layer opens.
		/// </summary>
		void ShowStage() {
			if(openType == STAGE_OPEN_TYPE.CLEARED || openType == STAGE_OPEN_TYPE.OPEN) {
				if(ZenleTiaUtils.IsQuestWorld()) {
					SharedData.instance.stage = stageNum + Constant.QUEST_STAGE_NUM;
				} else if(ZenleTiaUtils.IsGrandPrix()) {
					SharedData.instance.stage = stageNum + Constant.GRAND_PRIX_STAGE_NUM;
				} else {
					SharedData.instance.stage = stageNum;
				}
				SharedData.instance.OpenStageInfoLayer(openType, SceneManager.HidePrevLayerType.ONE);
			}
		}

		public STAGE_OPEN_TYPE GetOpenType(){
			return openType;
		}

		public void Initialize(){
		}

		/// <summary>
		/// Each decoration is returned to the pool and its field nulled, so the next Show call
		/// builds a fresh one.
		/// </summary>
		public void Reset() {
			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(stageMaster);
			stageMaster = null;
			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(stageNpc);
			stageNpc = null;
			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(stageBossBattle);
			stageBossBattle = null;
			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(specialGift);
			specialGift = null;
			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(friendProfiles);
			friendProfiles = null;

			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(myProfile);
			myProfile = null;

			SingletonGameobject<GameObjectPool>.instance.DestroyPoolObject(grades);
			grades = null;
		}
		
		/// <summary>
		/// The prefab is loaded once and cached, but each call adds a new instance, and
		/// stageOpenObj keeps only the latest. This must run before GlowOn/GlowOff, which use the
		/// Glow child it finds.
		/// </summary>
		public void InitOpenEffect() {
			if(null == stageOpenEffectPrefab){
				this.stageOpenEffectPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "StageOpenEffect", true);
			}
			this.stageOpenObj = NGUITools.AddChild(this.gameObject, this.stageOpenEffectPrefab);
			this.glowAnimationObject = this.stageOpenObj.transform.Find("Glow").gameObject;
		}
		
		public void DestoryOpenEffect() {
			if(this.stageOpenObj != null){
				NGUITools.Destroy(stageOpenObj);
				this.stageOpenObj = null;
			}
		}
		
		/// <summary>
		/// Both directions activate the glow object first; on is forward play and off is reverse
		/// play of the same tweeners.
		/// </summary>
		public void GlowOn(Action action) {
			glowAnimationObject.SetActive(true);
			SetTweenerEnable(glowAnimationObject, true, action);
		}
		
		public void GlowOff(Action action) {
			glowAnimationObject.SetActive(true);
			SetTweenerEnable(glowAnimationObject, false, action);
		}

		void SetTweenerEnable(GameObject go, bool enabled, Action action) {
			StartCoroutine(this.StartToSetTweenerEnable(go, enabled, action));
		}

		/// <summary>
		/// Waits one frame, then drives the tweeners on the object and its children. Rotation
		/// tweeners, and enabled tweeners whose style is not Once, are left running untouched. Only
		/// the first remaining tweener gets the callback; its onFinished is cleared first, so
		/// earlier callbacks are replaced. If none qualify, action never runs.
		/// </summary>
		IEnumerator StartToSetTweenerEnable(GameObject go, bool enabled, Action action) {
			yield return null;

			bool eventRegistered = false;
			var tweeners = go.GetComponentsInChildren<UITweener>(true);
			foreach(var tweener in tweeners) {
				if(tweener is TweenRotation || tweener is TweenRotation360) continue;
				if(tweener.enabled && tweener.style != UITweener.Style.Once) continue;
				if(eventRegistered == false) {
					eventRegistered = true;
					tweener.onFinished.Clear();
					tweener.onFinished.Add(new EventDelegate(() => {
						if(null != action) {
							action();
						}
					}));
				}
				if(enabled) {
					tweener.PlayForward();
				} else {
					tweener.PlayReverse();
				}
			}
		}
		
		/// <summary>
		/// Each call adds a new ripple child, and the finish of its first TweenAlpha destroys it; a
		/// ripple without a TweenAlpha is never removed here.
		/// </summary>
		public void Pong() {
			if(rippleAnimaitonPrefab == null) {
				rippleAnimaitonPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "StageRippleEffect", true);
			}
			var pong = NGUITools.AddChild(this.gameObject, rippleAnimaitonPrefab);
			var tweens = pong.GetComponentsInChildren<TweenAlpha>(true);
			if(tweens != null && tweens.Length > 0) {
				tweens[0].onFinished.Add(new EventDelegate(() => {
					Destroy(pong);
				}));
			}
			pong.SetActive(true);
		}
		
		public void PongTwice() {
			// StartCoroutine cannot start on an inactive object, so a hidden gate skips the
			// ripple.
			if(this.gameObject.activeInHierarchy == true) {
				StartCoroutine(this.PerformPongTwice());
			}
		}
		
		/// <summary>
		/// The first PongTwice runs at once and then every second; each run makes two ripples 0.25
		/// s apart.
		/// </summary>
		public void StartPongPong() {
			InvokeRepeating(pongTwiceMethodName, 0f, 1f);
		}
		
		public void StopPongPong() {
			if(this.IsInvoking(pongTwiceMethodName)) { 
				CancelInvoke(pongTwiceMethodName); 
			}
		}
		
		IEnumerator PerformPongTwice() {
			this.Pong();
			yield return new WaitForSeconds(0.25f);
			this.Pong();
		}
		
		public void ShowMasterGift(bool show,bool isActiveWorld) {
			if(show) {
				if(stageMaster == null) {
					stageMaster = WorldItem.CreateStageObject(WorldItem.STAGE_PREFAB_TYPE.STAGE_MASTER, this.transform);
				}
				// Only the active world raises the balloon to 420; otherwise its depth stays as it
				// was.
				stageMaster.SetActive(true);
				if(isActiveWorld){
					stageMaster.transform.Find("GiftBalloon").GetComponent<UISprite>().depth = 420;
				}
			} else {
				if(stageMaster != null) {
					stageMaster.SetActive(false);
				}
			}
		}
		
		public void ShowNpc(bool show) {
			if(show) {
				if(stageNpc == null) {
					stageNpc = WorldItem.CreateStageObject(WorldItem.STAGE_PREFAB_TYPE.STAGE_NPC, this.transform);
				}
				stageNpc.SetActive(true);
			} else {
				if(stageNpc != null) {
					stageNpc.SetActive(false);
				}
			}
		}
		
		public void ShowBossBattleStage(bool show, Action onAnimFinish = null) {
			if(show) {
				if(stageBossBattle == null) {
					stageBossBattle = WorldItem.CreateStageObject(WorldItem.STAGE_PREFAB_TYPE.STAGE_BOSS_BATTLE, this.transform);
				}
				stageBossBattle.SetActive(true);
				// Init runs on every show, not only on creation, so the callback is passed again
				// each time.
				stageBossBattle.GetComponent<StageBossBattleGameObj>().Init(this, onAnimFinish);
			} else {
				if(stageBossBattle != null) {
					stageBossBattle.SetActive(false);
				}
			}
		}

		public void ShowSpecialGift(Dictionary<int, StageSpecialGift> specialGiftDic, int worldNum) {
			if(specialGiftDic.ContainsKey(stageNum)) {
				if(specialGift == null) {
					specialGift = WorldItem.CreateStageObject(WorldItem.STAGE_PREFAB_TYPE.STAGE_GIFT, this.transform);
				}
				specialGift.SetActive(true);
				// Uses the current openType, so this should follow Init.
				specialGift.GetComponent<StageSpecialGiftItem>().Init(specialGiftDic[stageNum],GetOpenType(),worldNum);
			} else {
				if(specialGift != null) {
					specialGift.SetActive(false);
				}
			}
		}
		
		public void ShowFriendProfile(Dictionary<string, List<GameFriend>> friendLocationDic, bool isShowDefaultImage) {
			// This dictionary is keyed by the string form of stageNum, unlike the int keys used
			// for gifts and grades.
			if(friendLocationDic.ContainsKey(stageNum.ToString())) {
				if(friendProfiles == null) {
					friendProfiles = WorldItem.CreateStageObject(WorldItem.STAGE_PREFAB_TYPE.FRIEND_PROFILE, this.transform);
				}
				// Any open list is closed before the profile is initialised again.
				HideFriendList();
				friendProfiles.SetActive(true);
				friendProfiles.GetComponent<FriendProfileItem>().Init(friendLocationDic[stageNum.ToString()],stageNum);
				if (isShowDefaultImage) {
					friendProfiles.GetComponent<FriendProfileItem>().ShowDefaultImage();
				}else{
					friendProfiles.GetComponent<FriendProfileItem>().ShowFriendProfile();
				}
			} else {
				if(friendProfiles != null) {
					friendProfiles.SetActive(false);
				}
			}
		}
		
		public void ShowMyProfile(bool show) {
			if(show) {
				if(myProfile == null) {
					myProfile = WorldItem.CreateStageObject(WorldItem.STAGE_PREFAB_TYPE.MYPROFILE, this.transform);
				}
				myProfile.SetActive(true);
				myProfile.GetComponent<MyProfileItem>().Init();
			} else {
				if(myProfile != null) {
					myProfile.SetActive(false);
				}
			}
		}
		
		public void ShowClearedGrade(Dictionary<int, int> clearGradeDic) {
			if(clearGradeDic.ContainsKey(stageNum)) {
				// In Grand Prix the grade object is not created here, so grades must already be
				// assigned through its public field before a matching key arrives.
				if(!ZenleTiaUtils.IsGrandPrix() && grades == null) {
					grades = WorldItem.CreateStageObject(WorldItem.STAGE_PREFAB_TYPE.STAGE_GRADE, this.transform);
				}
				grades.SetActive(true);
				SetGrade(clearGradeDic[stageNum]);
			} else {
				if(grades != null) {
					grades.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Plain holder for per-stage values; it has no behaviour of its own.
	/// </summary>
	public class StageInfo
	{
		public int iStageIndex{ get; set;}
		public int iWorldNum{ get; set;}
		public Vector3 vt3Pos{ get; set;}
		public StageStatus Stagestatus{ get; set;}
		public int iClearGrade{ get; set;}
		/// <summary>
		/// Starts as three null slots, not loaded textures.
		/// </summary>
		public Texture2D[] m_Texs = new Texture2D[3];
		public List<GameFriend> m_FriendList = new List<GameFriend>();
		public StageSpecialGift specialGift{ get; set;}
	}
}
