/*
 * Shows a popup of replayable tutorials in three collapsible sections: item tutorials, game-mode
 * tutorials, and trick tutorials, which sit inside the game-mode contents. Initialize runs Show,
 * which rebuilds each section. It resets tween start states, picks visible entries from
 * SharedData's replay tutorial list against the last stage reached, and sizes backgrounds and
 * tweens from the visible count. The three Scroll methods open or close a section by playing its
 * tweens forward or in reverse, swapping the arrow sprites, and enabling entry colliders only
 * while open. Entry handlers either set SharedData and load the Tutorial scene, or spawn an
 * in-game tutorial layer under the Layer child.
 */
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

using UnityEngine;

namespace Zenletia.Tutorial {
	public class TutorialListLayer : WorldPopupLayer {
		#region Value
		/// <summary>
		/// Its sorting layer name is copied onto each spawned tutorial layer so the overlay renders
		/// in the same sorting layer as this popup.
		/// </summary>
		private UIPanel					rootPanel;
		
		private GameObject				itemTutorialContents;
		private GameObject				itemTutorialContentsBg;
		private GameObject				itemTutorialContentsGrid;
		/// <summary>
		/// Filled by InitItemList during Show and toggled by ScrollItemList, so Show must run
		/// before any scroll call or the loop reads a null array.
		/// </summary>
		private BoxCollider[]			itemTutorialContentsGridBoxColliders;
		private GameObject				itemTutorialScrollHelper;
		
		private GameObject				gameModeTutorial;
		private GameObject				gameModeTutorialContents;
		private UISprite				gameModeTutorialContentsBg;
		private UIGrid					gameModeTutorialContentsGrid;
		private BoxCollider[]			gameModeTutorialContentsGridBoxColliders;

		private GameObject				gameModeTutorialScrollHelper;

		private GameObject				trickTutorial;
		private GameObject				trickTutorialContents;
		private UISprite				trickTutorialContentsBg;
		private UIGrid					trickTutorialContentsTrickList;
		private UIGrid					trickTutorialContentsGrid;
		private BoxCollider[]			trickTutorialContentsGridBoxColliders;

		private GameObject				trickTutorialScrollHelper;

		private GameObject				layerParent;

		/// <summary>
		/// All start false, which matches the open arrows that SetActiveStatus shows; each Scroll
		/// method reads its flag and then inverts it.
		/// </summary>
		private bool					isShowItemList;
		private bool					isShowGameModeList;
		private bool					isShowTrickList;
		#endregion
		
		#region Initialize Method
		public override void Initialize(object[] param) {
			base.Initialize(param);
			Show();
		}

		/// <summary>
		/// Every Find path must exist in the prefab, since the result is dereferenced at once.
		/// </summary>
		protected override void GetRefObject() {
			Transform						root = transform;
			
			rootPanel						= GetComponent<UIPanel>();
			itemTutorialContents			= root.Find("TutorialList/ItemTutorial/Contents").gameObject;
			itemTutorialContentsBg			= root.Find("TutorialList/ItemTutorial/Contents/Background").gameObject;
			itemTutorialContentsGrid		= root.Find("TutorialList/ItemTutorial/Contents/Grid").gameObject;
			itemTutorialScrollHelper		= root.Find("TutorialList/ItemTutorial/ScrollHelper").gameObject;
			
			gameModeTutorial				= root.Find("TutorialList/GameModeTutorial").gameObject;
			gameModeTutorialContents		= root.Find("TutorialList/GameModeTutorial/Contents").gameObject;
			gameModeTutorialContentsBg		= root.Find("TutorialList/GameModeTutorial/Contents/Background").GetComponent<UISprite>();
			gameModeTutorialContentsGrid	= root.Find("TutorialList/GameModeTutorial/Contents/Grid").GetComponent<UIGrid>();
			
			gameModeTutorialScrollHelper	= root.Find("TutorialList/GameModeTutorial/ScrollHelper").gameObject;

			// The trick section is nested under the game-mode contents, so it moves whenever the
			// game-mode contents tween.
			trickTutorial					= root.Find("TutorialList/GameModeTutorial/Contents/TrickTutorial").gameObject;
			trickTutorialContents			= root.Find("TutorialList/GameModeTutorial/Contents/TrickTutorial/Panel/Contents").gameObject;
			trickTutorialContentsBg			= root.Find("TutorialList/GameModeTutorial/Contents/TrickTutorial/Panel/Contents/Background").GetComponent<UISprite>();
			trickTutorialContentsTrickList	= root.Find("TutorialList/GameModeTutorial/Contents/TrickTutorial/Panel/Contents/TrickList").GetComponent<UIGrid>();
			trickTutorialContentsGrid		= root.Find("TutorialList/GameModeTutorial/Contents/TrickTutorial/Panel/Contents/Grid").GetComponent<UIGrid>();

			trickTutorialScrollHelper		= root.Find("TutorialList/GameModeTutorial/Contents/TrickTutorial/ScrollHelper").gameObject;

			layerParent						= root.Find("Layer").gameObject;
		}
		
		/// <summary>
		/// Starting arrow state for all three sections: ArrowOpen visible, ArrowClose hidden,
		/// matching the false show flags.
		/// </summary>
		protected override void SetActiveStatus() {
			itemTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(true);
			itemTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(false);
			
			gameModeTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(true);
			gameModeTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(false);
			
			trickTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(true);
			trickTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(false);
		}
		#endregion

		#region Show Method
		/// <summary>
		/// InitTrickList reads gameModeTutorialContentsBg.height, which InitGameModeList sets, so
		/// the game-mode list must be built first.
		/// </summary>
		protected override void Show() {
			InitItemList();
			InitGameModeList();
			InitTrickList();
			base.Show();
		}

		private void InitItemList() {
			TweenPosition				itemTutorialTweenPosition = itemTutorialContents.GetComponent<TweenPosition>();
			// Puts the contents at the tween's from y, with x and z zeroed, so the section starts
			// in the state that PlayForward begins from.
			itemTutorialContents.transform.localPosition = new Vector3(0f, itemTutorialTweenPosition.from.y, 0f);

			TweenScale					itemTutorialScrollHelperTweenScale = itemTutorialScrollHelper.GetComponent<TweenScale>();
			itemTutorialScrollHelper.transform.localScale = new Vector3(1f, itemTutorialScrollHelperTweenScale.from.y, 1f);

			// Entry colliders are turned off so the entries cannot be tapped while the section is
			// collapsed.
			itemTutorialContentsGridBoxColliders = itemTutorialContentsGrid.GetComponentsInChildren<BoxCollider>();
			
			for (int i = 0; i < itemTutorialContentsGridBoxColliders.Length; i++) {
				itemTutorialContentsGridBoxColliders[i].enabled = false;
			}
		}

		private void InitGameModeList() {
			var									gameModeList = gameModeTutorialContentsGrid.GetChildList();

			int									showCount = 0;
			
			// Each child is hidden first. BOSS_STAGE is always shown. Any other entry is shown
			// only when a replay tutorial with the same type name exists and its stage is at most
			// lastStageNum.
			for (int i = 0; i < gameModeList.Count; i++) {
				gameModeList[i].gameObject.SetActive(false);
				if (gameModeList[i].gameObject.name != TutorialType.BOSS_STAGE.ToString()) {
					var								replayTutorial = SharedData.instance.replayTutorials.Find(l => l.tutorialType.ToString() == gameModeList[i].gameObject.name);
					if (replayTutorial != null && replayTutorial.stage <= SharedData.instance.lastStageNum) {
						showCount++;
						gameModeList[i].gameObject.SetActive(true);
					}
				}
				else {
					showCount++;
					gameModeList[i].gameObject.SetActive(true);
				}
			}

			TweenPosition					gameModeTutorialTweenPosition = gameModeTutorial.GetComponent<TweenPosition>();
			gameModeTutorial.transform.localPosition = new Vector3(0f, gameModeTutorialTweenPosition.from.y, 0f);

			// Entries are laid out two per row: (showCount - 1) / 2 + 1 gives the row count, and
			// each row is 95 units. With 3 entries there are 2 rows, so the value is 95 * 2 + 8 =
			// 198. With 0 entries, C# integer division turns -1 / 2 into 0, so it still counts one
			// row.
			float							frameOpenY = 95 * ((showCount - 1) / 2 + 1) + 8;
			// This subtracts exactly what was added above, so frameCloseY is 0 for any count; for
			// example, 198 - 190 - 8 = 0.
			float							frameCloseY = frameOpenY - 95 * ((showCount - 1) / 2 + 1) - 8;
			
			TweenPosition					gameModeTweenPosition = gameModeTutorialContents.GetComponent<TweenPosition>();
			// The contents start raised by their own height, and the forward tween brings them
			// down to y 0.
			gameModeTutorialContents.transform.localPosition = new Vector3(0f, frameOpenY, 0f);
			gameModeTweenPosition.from = new Vector3(0f, frameOpenY, 0f);
			gameModeTweenPosition.to = new Vector3(0f, frameCloseY, 0f);

			TweenScale						scrollHelperTweenScale = gameModeTutorialScrollHelper.GetComponent<TweenScale>();
			gameModeTutorialScrollHelper.transform.localScale = new Vector3(1f, scrollHelperTweenScale.from.y, 1f);

			// The background is 20 units plus 95 per row; 3 entries give 20 + 190 = 210.
			gameModeTutorialContentsBg.height = 20 + 95 * ((showCount - 1) / 2 + 1);
			
			gameModeTutorialContentsGridBoxColliders = gameModeTutorialContentsGrid.GetComponentsInChildren<BoxCollider>();
			
			for (int i = 0; i < gameModeTutorialContentsGridBoxColliders.Length; i++) {
				gameModeTutorialContentsGridBoxColliders[i].enabled = false;
			}
		}

		private void InitTrickList() {
			var							trickList = trickTutorialContentsTrickList.GetChildList();

			int							showCount = 0;
			
			// The TrickList grid holds templates and stays hidden. Visible entries are copies
			// added to the Grid below.
			trickTutorialContentsTrickList.gameObject.SetActive(false);
			
			// For every unlocked replay tutorial, from last to first, the first template with a
			// matching name (searching from the end) is copied into the Grid and removed from
			// trickList. The removal keeps a repeated tutorial type from adding a second copy.
			for (int j = SharedData.instance.replayTutorials.Count - 1; j >= 0; j--) {
				if (SharedData.instance.replayTutorials[j].stage <= SharedData.instance.lastStageNum) {
					for (int i = trickList.Count - 1; i >= 0; i--) {
						if (trickList[i].gameObject.name == SharedData.instance.replayTutorials[j].tutorialType.ToString()) {
							// FIRE_CRACKER_BLOCK is never copied. The continue only moves the
							// search on to the next template.
							if (trickList[i].gameObject.name == "FIRE_CRACKER_BLOCK") {
								continue;
							}
							showCount++;
							NGUITools.AddChild(trickTutorialContentsGrid.gameObject, trickList[i].gameObject);
							trickList.RemoveAt(i);
							break;
						}
					}
				}
			}

			// Lays out the newly added copies inside the grid.
			trickTutorialContentsGrid.Reposition();
			
			// Places the trick section 75 units below the bottom of the game-mode background. A
			// background height of 210 gives y = -285.
			float							frameY = -(gameModeTutorialContentsBg.height + 75);
			trickTutorial.transform.localPosition = new Vector3(0f, frameY, 0f);

			// Same row formula as the game-mode list with a 6-unit margin. With 0 tricks there is
			// one row, so the value is 101, and frameCloseY again works out to 0.
			float							frameOpenY = 95 * ((showCount - 1) / 2 + 1) + 6;
			float							frameCloseY = frameOpenY - 95 * ((showCount - 1) / 2 + 1) - 6;
			
			TweenPosition					trickTweenPosition = trickTutorialContents.GetComponent<TweenPosition>();
			trickTutorialContents.transform.localPosition = new Vector3(0f, frameOpenY, 0f);
			trickTweenPosition.from = new Vector3(0f, frameOpenY, 0f);
			trickTweenPosition.to = new Vector3(0f, frameCloseY, 0f);

			// Background height is 20 plus 95 per row, so it is at least 115 even when no trick is
			// shown.
			trickTutorialContentsBg.height = 20 + 95 * ((showCount - 1) / 2 + 1);
			trickTutorialContentsGridBoxColliders = trickTutorialContentsGrid.GetComponentsInChildren<BoxCollider>();
			
			for (int i = 0; i < trickTutorialContentsGridBoxColliders.Length; i++) {
				trickTutorialContentsGridBoxColliders[i].enabled = false;
			}
		}

		/// <summary>
		/// Loads the Tutorial scene with type NONE and leaves tutorialReplay untouched, unlike
		/// GotoTutorialScene.
		/// </summary>
		private void ShowBaseBasic() {
			SharedData.instance.tutorialType = TutorialType.NONE;
			SceneManager.instance.GoToScene("Tutorial");
		}

		/// <summary>
		/// Opens the page-style tutorial for this mode through ZenleTiaUtils, passing null as the
		/// second argument, as do the other page-tutorial handlers.
		/// </summary>
		private void ShowBaseBattleMode() {
			ZenleTiaUtils.ShowTutorialPagesLayer(TutorialPagesLayer.TutorialType.BATTLE, null);
		}

		private void ShowBaseInfiniteBattleMode() {
			ZenleTiaUtils.ShowTutorialPagesLayer(TutorialPagesLayer.TutorialType.INFINITE_BATTLE, null);
		}

		private void ShowBaseTreasure() {
			ZenleTiaUtils.ShowTutorialPagesLayer(TutorialPagesLayer.TutorialType.TREASURE, null);
		}
		
		private void ShowBaseSpirit() {
			ZenleTiaUtils.ShowTutorialPagesLayer(TutorialPagesLayer.TutorialType.SPIRIT, null);
		}
		
		/// <summary>
		/// Besides its own contents and scroll helper, this also tweens the whole game-mode
		/// section, which carries the nested trick section with it, so both slide when the item
		/// list opens or closes.
		/// </summary>
		private void ScrollItemList() {
			TweenPosition			itemTweenPosition = itemTutorialContents.GetComponent<TweenPosition>();
			TweenScale				scrollHelperTweenScale = itemTutorialScrollHelper.GetComponent<TweenScale>();
			TweenPosition			gameModeTweenPosition = gameModeTutorial.GetComponent<TweenPosition>();
			
			if (!isShowItemList) {
				itemTweenPosition.PlayForward();
				scrollHelperTweenScale.PlayForward();
				gameModeTweenPosition.PlayForward();
				
				itemTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(false);
				itemTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(true);
				for (int i = 0; i < itemTutorialContentsGridBoxColliders.Length; i++) {
					itemTutorialContentsGridBoxColliders[i].enabled = true;
				}
			}
			else {
				itemTweenPosition.PlayReverse();
				scrollHelperTweenScale.PlayReverse();
				gameModeTweenPosition.PlayReverse();
				
				itemTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(true);
				itemTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(false);
				for (int i = 0; i < itemTutorialContentsGridBoxColliders.Length; i++) {
					itemTutorialContentsGridBoxColliders[i].enabled = false;
				}
			}

			isShowItemList = !isShowItemList;
		}
		
		private void ShowItemHint() {
			GotoTutorialScene(TutorialType.HINT);
		}
		
		private void ShowItemShuffle() {
			GotoTutorialScene(TutorialType.SHUFFLE);
		}
		
		private void ShowItemHammer() {
			GotoTutorialScene(TutorialType.HAMMER);
		}

		/// <summary>
		/// Only the contents and helper are tweened here. The trick section is a child of the
		/// contents, so it follows without a tween of its own.
		/// </summary>
		private void ScrollGameModeList() {
			TweenPosition			gameModeTweenPosition = gameModeTutorialContents.GetComponent<TweenPosition>();
			TweenScale				scrollHelperTweenScale = gameModeTutorialScrollHelper.GetComponent<TweenScale>();
		
			if (!isShowGameModeList) {
				gameModeTweenPosition.PlayForward();
				scrollHelperTweenScale.PlayForward();

				gameModeTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(false);
				gameModeTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(true);
				for (int i = 0; i < gameModeTutorialContentsGridBoxColliders.Length; i++) {
					gameModeTutorialContentsGridBoxColliders[i].enabled = true;
				}
			}
			else {
				gameModeTweenPosition.PlayReverse();
				scrollHelperTweenScale.PlayReverse();

				gameModeTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(true);
				gameModeTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(false);
				for (int i = 0; i < gameModeTutorialContentsGridBoxColliders.Length; i++) {
					gameModeTutorialContentsGridBoxColliders[i].enabled = false;
				}
			}
			
			isShowGameModeList = !isShowGameModeList;
		}
		
		private void ShowGameModeBossStage() {
			AttachAttachTutorialLayer(TutorialType.BOSS_STAGE);
		}
		
		private void ShowGameModeMissionBlockStage() {
			AttachAttachTutorialLayer(TutorialType.MISSION_BLOCK);
		}
		
		private void ShowGameModePhasesStage() {
			AttachAttachTutorialLayer(TutorialType.PHASES_STAGE);
		}
		
		/// <summary>
		/// Unlike the other two sections, this one tweens only its contents, with no scroll-helper
		/// scale.
		/// </summary>
		private void ScrollTrickList() {
			TweenPosition		trickTweenPosition = trickTutorialContents.GetComponent<TweenPosition>();
			
			if (!isShowTrickList) {
				trickTweenPosition.PlayForward();

				trickTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(false);
				trickTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(true);
				for (int i = 0; i < trickTutorialContentsGridBoxColliders.Length; i++) {
					trickTutorialContentsGridBoxColliders[i].enabled = true;
				}
			}
			else {
				trickTweenPosition.PlayReverse();

				trickTutorialContentsBg.transform.Find("Frame/ArrowOpen").gameObject.SetActive(true);
				trickTutorialContentsBg.transform.Find("Frame/ArrowClose").gameObject.SetActive(false);
				for (int i = 0; i < trickTutorialContentsGridBoxColliders.Length; i++) {
					trickTutorialContentsGridBoxColliders[i].enabled = false;
				}
			}
			
			isShowTrickList = !isShowTrickList;
		}
		
		private void ShowTrickKeyBlock() {
			GotoTutorialScene(TutorialType.KEY_BLOCK);
		}
		
		private void ShowTrickQuestionBlock() {
			GotoTutorialScene(TutorialType.QUESTION_BLOCK);
		}
		
		private void ShowTrickStoneTrap() {
			GotoTutorialScene(TutorialType.STONE_TRAP);
		}
		
		private void ShowTrickNumberBlock() {
			GotoTutorialScene(TutorialType.NUMBER_BLOCK);
		}
		
		private void ShowTrickBlinkingBlock() {
			GotoTutorialScene(TutorialType.BLINKING_BLOCK);
		}
		
		private void ShowTrickTuTuBlock() {
			AttachAttachTutorialLayer(TutorialType.TUTU_BLOCK);
		}
		
		private void ShowTrickOctopusBlock() {
			AttachAttachTutorialLayer(TutorialType.OCTOPUS_BLOCK);
		}
		
		private void ShowTrickDestinyBlock() {
			AttachAttachTutorialLayer(TutorialType.DESTINY_BLOCK);
		}
		
		private void ShowTrickMoleBlock() {
			AttachAttachTutorialLayer(TutorialType.MOLE_BLOCK);
		}

		private void ShowTrickFireCrackerBlock() {
			AttachAttachTutorialLayer(TutorialType.FIRE_CRACKER_BLOCK);
		}
		
		private void ShowTrickRunawayTutuBlock() {
			AttachAttachTutorialLayer(TutorialType.RUNAWAY_TUTU_BLOCK);
		}
		
		private void ShowTrickJellyBlock() {
			AttachAttachTutorialLayer(TutorialType.JELLY_BLOCK);
		}
		
		private void ShowTrickGearBlock() {
			AttachAttachTutorialLayer(TutorialType.GEAR_BLOCK);
		}
		
		private void ShowTrickExclamationMarkBlock() {
			AttachAttachTutorialLayer(TutorialType.EXCLAMATION_MARK_BLOCK);
		}
		
		private void ShowTrickStopBlock() {
			AttachAttachTutorialLayer(TutorialType.STOP_BLOCK);
		}
		#endregion

		#region Tutorial Method
		/// <summary>
		/// Both fields are written before the scene change so the Tutorial scene can read which
		/// tutorial to replay.
		/// </summary>
		private void GotoTutorialScene(TutorialType tutorialType) {
			SharedData.instance.tutorialType = tutorialType;
			SharedData.instance.tutorialReplay = true;
			SceneManager.instance.GoToScene("Tutorial");
		}
		
		/// <summary>
		/// Loads the TutorialLayer prefab from the "ingame" bundle, adds a copy under layerParent,
		/// and matches its sorting layer to this popup. It sets the Dim sprite fully opaque, then
		/// starts the given tutorial with a null second argument.
		/// </summary>
		private void AttachAttachTutorialLayer(TutorialType tutorialType) {
			GameObject			prefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "TutorialLayer");
			Game.TutorialLayer	instance = NGUITools.AddChild(layerParent, prefab).GetComponent<Game.TutorialLayer>();
			
			instance.GetComponent<UIPanel>().sortingLayerName = rootPanel.sortingLayerName;
			instance.transform.Find("Dim").GetComponent<UISprite>().alpha = 1f;
			instance.ShowTutorial(tutorialType, null);
		}
		#endregion
		
		/// <summary>
		/// Adds nothing to the base close behaviour.
		/// </summary>
		protected override void Close() {
			base.Close();
		}
	}
}
