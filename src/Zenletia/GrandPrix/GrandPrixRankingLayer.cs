/*
 * Shows a Grand Prix ranking screen in one of two modes, per-stage or time record, with three tabs
 * (Single, World, Friends). Each tab's data is fetched from the server on its first visit and
 * cached for the rest of the layer's life. Initialize picks the mode and Show sets the header and
 * opens the Single tab. Each SelectTab* call flips the tab art and goes through a GetRanking*
 * method, which either requests data or reuses the cached list, then hands off to the matching
 * SetRanking* method to build rows cloned from two template children. Any failed request closes
 * the layer.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Model;
using Logger = Zenletia.Support.Logger;

namespace Zenletia.GrandPrix {
	public class GrandPrixRankingLayer : LayerManager {
		/// <summary>
		/// Chosen by the first Initialize parameter; STAGE switches the header, the request
		/// endpoints and the "my ranking" description text to per-stage variants.
		/// </summary>
		public enum RankingType {
			STAGE,
			TIME_RECORD,
		}

		private enum TabIndex {
			SINGLE,
			WORLD,
			FRIENDS,
		}


		// Object
		UIPanel _rootPanel;
		GameObject _stageRankingTop;
		UILabel _stageRankingStage;
		GameObject _timeRecordRankingTop;
		UISprite _timeRecordRankingTopDeco;
		/// <summary>
		/// Each tab has an Active and a Deactive object, and one of each pair is shown at a time;
		/// the SelectTab* methods and SetActiveStatus keep them paired.
		/// </summary>
		GameObject _rankingTabSingleActive;
		GameObject _rankingTabSingleDeactive;
		GameObject _rankingTabWorldActive;
		GameObject _rankingTabWorldDeactive;
		GameObject _rankingTabFriendsActive;
		GameObject _rankingTabFriendsDeactive;
		/// <summary>
		/// Content panels for the three tabs; each SetRanking* method shows its own panel and hides
		/// the other two.
		/// </summary>
		GameObject _rankingSingle;
		GameObject _rankingWorld;
		GameObject _rankingFriends;
		/// <summary>
		/// Empty-state panel shared by all tabs, so every SetRanking* call has to set it either
		/// way.
		/// </summary>
		GameObject _rankingNone;


		// Prefab
		GameObject _rankingListItem;
		/// <summary>
		/// Together with _rankingListItem, an inactive template that rows are cloned from; each
		/// clone is activated explicitly after AddChild.
		/// </summary>
		GameObject _rankingTop3Item;


		// Data
		RankingType _rankingType = RankingType.TIME_RECORD;

		/// <summary>
		/// Server results per tab, null until the matching request succeeds; World and Friends also
		/// keep the player's own entry apart from the list.
		/// </summary>
		List<GrandPrixSingleRanking> _grandPrixSingleRankings;
		List<GrandPrixRanking> _grandPrixWorldRankings;
		GrandPrixRanking _grandPrixWorldMyRanking;
		List<GrandPrixRanking> _grandPrixFriendsRankings;
		GrandPrixRanking _grandPrixFriendsMyRanking;

		/// <summary>
		/// Set only in the success callbacks; once true, the tab reuses its cached list and makes
		/// no new request.
		/// </summary>
		bool _initSingleRankings;
		bool _initWorldRankings;
		bool _initFriendsRankings;

		/// <summary>
		/// Reads the ranking type from param[0] when it is present and non-null; otherwise the
		/// TIME_RECORD default stays. The cast expects a boxed RankingType in that slot.
		/// </summary>
		public override void Initialize (object[] param)
		{
			base.Initialize (param);

			if (param != null && param.Length > 0 && param [0] != null) {
				_rankingType = (RankingType)param [0];
			}
			Show ();
		}

		/// <summary>
		/// Caches references by hierarchy path; if a child is renamed, Find returns null and the
		/// .gameObject access throws.
		/// </summary>
		protected override void GetRefObject ()
		{
			Transform t = this.transform;

			_rootPanel = t.GetComponent<UIPanel> ();
			_stageRankingTop = t.Find ("Top/StageRanking").gameObject;
			_stageRankingStage = t.Find ("Top/StageRanking/Stage").GetComponent<UILabel> ();

			_timeRecordRankingTop = t.Find ("Top/TimeRecordRanking").gameObject;
			_timeRecordRankingTopDeco = t.Find ("Top/TimeRecordRanking/Image").GetComponent<UISprite> ();

			_rankingTabSingleActive = t.Find ("Tab/Single/Active").gameObject;
			_rankingTabSingleDeactive = t.Find ("Tab/Single/Deactive").gameObject;

			_rankingTabWorldActive = t.Find ("Tab/World/Active").gameObject;
			_rankingTabWorldDeactive = t.Find ("Tab/World/Deactive").gameObject;

			_rankingTabFriendsActive = t.Find ("Tab/Friends/Active").gameObject;
			_rankingTabFriendsDeactive = t.Find ("Tab/Friends/Deactive").gameObject;

			_rankingSingle = t.Find ("Single").gameObject;
			_rankingWorld = t.Find ("World").gameObject;
			_rankingFriends = t.Find ("Friends").gameObject;
			_rankingNone = t.Find ("None").gameObject;

			_rankingListItem = t.Find ("RankingListItem").gameObject;
			_rankingTop3Item = t.Find ("RankingTop3Item").gameObject;
		}

		/// <summary>
		/// Starting visual state: both headers hidden, the Single tab drawn as selected, all
		/// content panels and the empty panel hidden, and both row templates inactive.
		/// </summary>
		protected override void SetActiveStatus ()
		{
			_stageRankingTop.SetActive (false);
			_timeRecordRankingTop.SetActive (false);

			_rankingTabSingleActive.SetActive (true);
			_rankingTabSingleDeactive.SetActive (false);

			_rankingTabWorldActive.SetActive (false);
			_rankingTabWorldDeactive.SetActive (true);

			_rankingTabFriendsActive.SetActive (false);
			_rankingTabFriendsDeactive.SetActive (true);

			_rankingSingle.SetActive (false);
			_rankingWorld.SetActive (false);
			_rankingFriends.SetActive (false);
			_rankingNone.SetActive (false);

			_rankingListItem.SetActive (false);
			_rankingTop3Item.SetActive (false);
		}

		/// <summary>
		/// Header setup runs first, which also starts the Single tab request, before the base
		/// Show(null, null) call.
		/// </summary>
		void Show ()
		{
			if(_rankingType == RankingType.STAGE) {
				SetStageRanking ();
			} else {
				SetTimeRecordRanking ();
			}

			Show (null, null);
		}

		void SetStageRanking ()
		{
			_stageRankingTop.SetActive (true);
			// Shows the stage relative to the Grand Prix range, e.g. a stage of 1005 minus a
			// constant of 1000 shows 5; the server requests send the raw stage instead.
			_stageRankingStage.text = (SharedData.instance.stage - Constant.GRAND_PRIX_STAGE_NUM).ToString ();

			SelectTabRankingSingle ();
		}

		void SetTimeRecordRanking ()
		{
			_timeRecordRankingTop.SetActive (true);
			// The crown coroutine never exits by itself; it ends only when Unity stops coroutines
			// on this object, such as on deactivation or destruction.
			StartCoroutine (StartTimeRecordRankingTopDecoAnim ());

			SelectTabRankingSingle ();
		}

		/// <summary>
		/// Cycles crown sprites 1 to 6: after showing frame n, index becomes n % 6 + 1. Frames 1 to
		/// 5 are each followed by a 0.1 s wait, while frame 6 wraps index back to 1 and is held for
		/// 1 s before the cycle restarts.
		/// </summary>
		IEnumerator StartTimeRecordRankingTopDecoAnim ()
		{
			int index = 1;

			while (true) {
				_timeRecordRankingTopDeco.spriteName = string.Format ("ranking_title_crown{0}", index);
				index = index % 6 + 1;
				if (index <= 1) {
					yield return new WaitForSeconds (1.0f);
				} else {
					yield return new WaitForSeconds (0.1f);
				}
			}
		}

		/// <summary>
		/// Requests the Single tab data once; later calls go straight to SetRankingSingle with the
		/// cached list.
		/// </summary>
		void GetRankingSingle ()
		{
			if (!_initSingleRankings) {
				if (_rankingType == RankingType.STAGE) {
					Hashtable param = new Hashtable ();
					// Stage mode sends the raw stage number under "stageNum"; time record mode
					// calls the parameterless endpoint.
					param.Add ("stageNum", SharedData.instance.stage);

					ApiRequest.GrandPrixStageRankingSingle (param).Call (
						(Result result) => {
							_grandPrixSingleRankings = result.grandPrixSingleRankings;
							_initSingleRankings = true;
							SetRankingSingle ();
						}, 
						(ApiErrorType errorType) => {
							// On failure the error is only logged and the whole layer closes, so
							// the init flag stays false.
							Logger.Debug (errorType.ToString ());
							Close ();
						}, 
						null);
				} else {
					ApiRequest.GrandPrixRankingSingle ().Call (
						(Result result) => {
							_grandPrixSingleRankings = result.grandPrixSingleRankings;
							_initSingleRankings = true;
							SetRankingSingle ();
						}, 
						(ApiErrorType errorType) => {
							Logger.Debug (errorType.ToString ());
							Close ();
						}, 
						null);
				}
			} else {
				SetRankingSingle ();
			}
		}

		/// <summary>
		/// Same fetch-once pattern as GetRankingSingle, but the response also carries the player's
		/// own entry, which is stored apart from the list.
		/// </summary>
		void GetRankingWorld ()
		{
			if (!_initWorldRankings) {
				if (_rankingType == RankingType.STAGE) {
					Hashtable param = new Hashtable ();
					param.Add ("stageNum", SharedData.instance.stage);

					ApiRequest.GrandPrixStageRankingWorld (param).Call (
						(Result result) => {
							_grandPrixWorldMyRanking = result.grandPrixMyRanking;
							_grandPrixWorldRankings = result.grandPrixRankings;
							_initWorldRankings = true;
							SetRankingWorld ();
						}, 
						(ApiErrorType errorType) => {
							Logger.Debug (errorType.ToString ());
							Close ();
						}, 
						null);
				} else {
					ApiRequest.GrandPrixRankingWorld ().Call (
						(Result result) => {
							_grandPrixWorldMyRanking = result.grandPrixMyRanking;
							_grandPrixWorldRankings = result.grandPrixRankings;
							_initWorldRankings = true;
							SetRankingWorld ();
						}, 
						(ApiErrorType errorType) => {
							Logger.Debug (errorType.ToString ());
							Close ();
						}, 
						null);
				}
			} else {
				SetRankingWorld ();
			}
		}

		/// <summary>
		/// Friends counterpart of GetRankingWorld, with the same caching and close-on-error
		/// behaviour.
		/// </summary>
		void GetRankingFriends ()
		{
			if (!_initFriendsRankings) {
				if (_rankingType == RankingType.STAGE) {
					Hashtable param = new Hashtable ();
					param.Add ("stageNum", SharedData.instance.stage);

					ApiRequest.GrandPrixStageRankingFriends (param).Call (
						(Result result) => {
							_grandPrixFriendsMyRanking = result.grandPrixMyRanking;
							_grandPrixFriendsRankings = result.grandPrixRankings;
							_initFriendsRankings = true;
							SetRankingFriends ();
						}, 
						(ApiErrorType errorType) => {
							Logger.Debug (errorType.ToString ());
							Close ();
						}, 
						null);
				} else {
					ApiRequest.GrandPrixRankingFriends ().Call (
						(Result result) => {
							_grandPrixFriendsMyRanking = result.grandPrixMyRanking;
							_grandPrixFriendsRankings = result.grandPrixRankings;
							_initFriendsRankings = true;
							SetRankingFriends ();
						}, 
						(ApiErrorType errorType) => {
							Logger.Debug (errorType.ToString ());
							Close ();
						}, 
						null);
				}
			} else {
				SetRankingFriends ();
			}
		}

		/// <summary>
		/// Tab art is flipped before the fetch, so the tab already looks selected while its request
		/// is pending.
		/// </summary>
		void SelectTabRankingSingle ()
		{
			_rankingTabSingleActive.SetActive (true);
			_rankingTabSingleDeactive.SetActive (false);

			_rankingTabWorldActive.SetActive (false);
			_rankingTabWorldDeactive.SetActive (true);

			_rankingTabFriendsActive.SetActive (false);
			_rankingTabFriendsDeactive.SetActive (true);

			GetRankingSingle ();
		}

		/// <summary>
		/// Adds the click sound before selecting; the SelectTab* methods themselves are silent, and
		/// those are what Show and the automatic switch in SetRankingSingle call.
		/// </summary>
		void ShowRankingSingle ()
		{
			// Sound
			SoundManager.instance.PlaySound ("input_common", false);

			SelectTabRankingSingle ();
		}

		void SelectTabRankingWorld ()
		{
			_rankingTabSingleActive.SetActive (false);
			_rankingTabSingleDeactive.SetActive (true);

			_rankingTabWorldActive.SetActive (true);
			_rankingTabWorldDeactive.SetActive (false);

			_rankingTabFriendsActive.SetActive (false);
			_rankingTabFriendsDeactive.SetActive (true);

			GetRankingWorld ();
		}

		void ShowRankingWorld ()
		{
			// Sound
			SoundManager.instance.PlaySound ("input_common", false);

			SelectTabRankingWorld ();
		}

		void SelectTabRankingFriends ()
		{
			_rankingTabSingleActive.SetActive (false);
			_rankingTabSingleDeactive.SetActive (true);

			_rankingTabWorldActive.SetActive (false);
			_rankingTabWorldDeactive.SetActive (true);

			_rankingTabFriendsActive.SetActive (true);
			_rankingTabFriendsDeactive.SetActive (false);

			GetRankingFriends ();
		}

		void ShowRankingFriends ()
		{
			// Sound
			SoundManager.instance.PlaySound ("input_common", false);

			SelectTabRankingFriends ();
		}

		/// <summary>
		/// Builds the Single tab. Entries ranked 3 or better also get a podium item, every entry
		/// gets a list row, and the user's entry is added a second time under MyRanking.
		/// </summary>
		void SetRankingSingle ()
		{
			_rankingSingle.SetActive (true);
			_rankingWorld.SetActive (false);
			_rankingFriends.SetActive (false);

			GameObject top3 = _rankingSingle.transform.Find ("Top3").gameObject;
			GameObject top3Gold = _rankingSingle.transform.Find ("Top3/Gold").gameObject;
			GameObject top3Silver = _rankingSingle.transform.Find ("Top3/Silver").gameObject;
			GameObject top3Bronze = _rankingSingle.transform.Find ("Top3/Bronze").gameObject;
			GameObject ranking = _rankingSingle.transform.Find ("Ranking").gameObject;
			GameObject rankingList = _rankingSingle.transform.Find ("Ranking/List").gameObject;
			GameObject myRanking = _rankingSingle.transform.Find ("MyRanking").gameObject;

			if (_grandPrixSingleRankings != null && _grandPrixSingleRankings.Count > 0) {
				top3.SetActive (true);
				ranking.SetActive (true);
				_rankingNone.SetActive (false);

				// Rows are built only while the list has no children, so returning to this tab
				// reuses the rows made the first time.
				if (rankingList.transform.childCount == 0) {
					bool isMine = false;

					for (int i = 0; i < _grandPrixSingleRankings.Count; i++) {
						// Top3
						if (_grandPrixSingleRankings [i].rank <= 3) {
							// Gold is the fallback, so an entry with a rank of 3 or lower that is
							// not 1, 2 or 3, such as 0, is placed under Gold.
							GameObject parentObject = top3Gold;

							if (_grandPrixSingleRankings [i].rank == 1) {
								parentObject = top3Gold;
							} else if (_grandPrixSingleRankings [i].rank == 2) {
								parentObject = top3Silver;
							} else if (_grandPrixSingleRankings [i].rank == 3) {
								parentObject = top3Bronze;
							}

							GameObject top3Object = NGUITools.AddChild (parentObject, _rankingTop3Item);
							top3Object.SetActive (true);
							GrandPrixRankingTop3Item rankingTop3Item = top3Object.GetComponent<GrandPrixRankingTop3Item> ();
							// Only the Single tab passes the root panel to its podium items.
							rankingTop3Item.Init (_grandPrixSingleRankings [i], _rootPanel);
						}

						// Ranking List
						GameObject rankingListObject = NGUITools.AddChild (rankingList, _rankingListItem);
						rankingListObject.SetActive (true);
						GrandPrixRankingListItem rankingListItem = rankingListObject.GetComponent<GrandPrixRankingListItem> ();
						// The list index i marks a real list row; the MyRanking copy below passes
						// -1, so that copy never draws the highlight frame.
						rankingListItem.Init (i, _grandPrixSingleRankings [i]);

						// My List
						if (_grandPrixSingleRankings [i].racerType == GrandPrixRacerType.USER) {
							GameObject myListObject = NGUITools.AddChild (myRanking, _rankingListItem);
							myListObject.SetActive (true);
							GrandPrixRankingListItem myListItem = myListObject.GetComponent<GrandPrixRankingListItem> ();
							myListItem.Init (-1, _grandPrixSingleRankings [i]);
							// Recomputed for each user entry, so the last one decides; true only
							// when that entry's rank is exactly 1.
							isMine = 1.Equals (_grandPrixSingleRankings [i].rank);
						}
					}
					// The grid is laid out before the scroll view is reset, so the reset works on
					// the final row positions.
					rankingList.GetComponent<UIGrid> ().Reposition ();
					rankingList.GetComponent<UIScrollView> ().ResetPosition ();

					// A first-placed user is moved to the World tab right after the first build;
					// later visits skip the build block and stay on Single.
					if (isMine) {
						SelectTabRankingWorld ();
					}
				}
			} else {
				// No data: podium and list are hidden and the shared empty panel is shown;
				// MyRanking is left untouched.
				top3.SetActive (false);
				ranking.SetActive (false);
				_rankingNone.SetActive (true);
			}
		}

		/// <summary>
		/// Same build as the Single tab, but rows get isWorldRanking true. The player's row comes
		/// from the separate _grandPrixWorldMyRanking and is added only when the server returned
		/// one.
		/// </summary>
		void SetRankingWorld ()
		{
			_rankingSingle.SetActive (false);
			_rankingWorld.SetActive (true);
			_rankingFriends.SetActive (false);

			GameObject top3 = _rankingWorld.transform.Find ("Top3").gameObject;
			GameObject top3Gold = _rankingWorld.transform.Find ("Top3/Gold").gameObject;
			GameObject top3Silver = _rankingWorld.transform.Find ("Top3/Silver").gameObject;
			GameObject top3Bronze = _rankingWorld.transform.Find ("Top3/Bronze").gameObject;
			GameObject ranking = _rankingWorld.transform.Find ("Ranking").gameObject;
			GameObject rankingList = _rankingWorld.transform.Find ("Ranking/List").gameObject;
			GameObject myRanking = _rankingWorld.transform.Find ("MyRanking").gameObject;
			UILabel myRankingNoneLabel = _rankingWorld.transform.Find ("MyRanking/Desc").GetComponent<UILabel> ();

			if (_grandPrixWorldRankings != null && _grandPrixWorldRankings.Count > 0) {
				top3.SetActive (true);
				ranking.SetActive (true);
				_rankingNone.SetActive (false);

				if (rankingList.transform.childCount == 0) {
					for (int i = 0; i < _grandPrixWorldRankings.Count; i++) {
						// Top3
						if (_grandPrixWorldRankings [i].rank <= 3) {
							GameObject parentObject = top3Gold;

							if (_grandPrixWorldRankings [i].rank == 1) {
								parentObject = top3Gold;
							} else if (_grandPrixWorldRankings [i].rank == 2) {
								parentObject = top3Silver;
							} else if (_grandPrixWorldRankings [i].rank == 3) {
								parentObject = top3Bronze;
							}

							GameObject top3Object = NGUITools.AddChild (parentObject, _rankingTop3Item);
							top3Object.SetActive (true);
							GrandPrixRankingTop3Item rankingTop3Item = top3Object.GetComponent<GrandPrixRankingTop3Item> ();
							// World podium items are initialised without the root panel.
							rankingTop3Item.Init (_grandPrixWorldRankings [i]);
						}

						// Ranking List
						GameObject rankingListObject = NGUITools.AddChild (rankingList, _rankingListItem);
						rankingListObject.SetActive (true);
						GrandPrixRankingListItem rankingListItem = rankingListObject.GetComponent<GrandPrixRankingListItem> ();
						rankingListItem.Init (i, _grandPrixWorldRankings [i], true);
					}

					// My List
					if (_grandPrixWorldMyRanking != null) {
						GameObject myListObject = NGUITools.AddChild (myRanking, _rankingListItem);
						myListObject.SetActive (true);
						GrandPrixRankingListItem myListItem = myListObject.GetComponent<GrandPrixRankingListItem> ();
						myListItem.Init (-1, _grandPrixWorldMyRanking, true);
					}

					rankingList.GetComponent<UIGrid> ().Reposition ();
					rankingList.GetComponent<UIScrollView> ().ResetPosition ();
				}
			} else {
				top3.SetActive (false);
				ranking.SetActive (false);
				_rankingNone.SetActive (true);
			}

			// Ranking None Description
			if (_rankingType == RankingType.STAGE) {
				// The description text is set on every call, even when the list is empty; stage
				// mode uses the general key and time record mode the World-specific one.
				myRankingNoneLabel.text = ScriptLocalization.Get ("Text.GrandPrix.Ranking.MyRanking.None");
			} else {
				myRankingNoneLabel.text = ScriptLocalization.Get ("Text.GrandPrix.Ranking.World.MyRanking.None");
			}
		}

		/// <summary>
		/// Friends tab build, the same as SetRankingWorld except that the list is sorted before
		/// rows are made; it also uses the same description keys.
		/// </summary>
		void SetRankingFriends ()
		{
			_rankingSingle.SetActive (false);
			_rankingWorld.SetActive (false);
			_rankingFriends.SetActive (true);

			GameObject top3 = _rankingFriends.transform.Find ("Top3").gameObject;
			GameObject top3Gold = _rankingFriends.transform.Find ("Top3/Gold").gameObject;
			GameObject top3Silver = _rankingFriends.transform.Find ("Top3/Silver").gameObject;
			GameObject top3Bronze = _rankingFriends.transform.Find ("Top3/Bronze").gameObject;
			GameObject ranking = _rankingFriends.transform.Find ("Ranking").gameObject;
			GameObject rankingList = _rankingFriends.transform.Find ("Ranking/List").gameObject;
			GameObject myRanking = _rankingFriends.transform.Find ("MyRanking").gameObject;
			UILabel myRankingNoneLabel = _rankingFriends.transform.Find ("MyRanking/Desc").GetComponent<UILabel> ();

			if (_grandPrixFriendsRankings != null && _grandPrixFriendsRankings.Count > 0) {
				top3.SetActive (true);
				ranking.SetActive (true);
				_rankingNone.SetActive (false);

				// Sorts ascending by rank through subtraction: for ranks 5 and 2 the comparer
				// returns 5 - 2 = 3, so 2 comes first. This runs on every call, even when the rows
				// already exist.
				_grandPrixFriendsRankings.Sort ((GrandPrixRanking rank_alpha, GrandPrixRanking rank_beta) => {
					return rank_alpha.rank - rank_beta.rank;
				});

				if (rankingList.transform.childCount == 0) {
					for (int i = 0; i < _grandPrixFriendsRankings.Count; i++) {
						// Top3
						if (_grandPrixFriendsRankings [i].rank <= 3) {
							GameObject parentObject = top3Gold;

							if (_grandPrixFriendsRankings [i].rank == 1) {
								parentObject = top3Gold;
							} else if (_grandPrixFriendsRankings [i].rank == 2) {
								parentObject = top3Silver;
							} else if (_grandPrixFriendsRankings [i].rank == 3) {
								parentObject = top3Bronze;
							}

							GameObject top3Object = NGUITools.AddChild (parentObject, _rankingTop3Item);
							top3Object.SetActive (true);
							GrandPrixRankingTop3Item rankingTop3Item = top3Object.GetComponent<GrandPrixRankingTop3Item> ();
							rankingTop3Item.Init (_grandPrixFriendsRankings [i]);
						}

						// Ranking List
						GameObject rankingListObject = NGUITools.AddChild (rankingList, _rankingListItem);
						rankingListObject.SetActive (true);
						GrandPrixRankingListItem rankingListItem = rankingListObject.GetComponent<GrandPrixRankingListItem> ();
						rankingListItem.Init (i, _grandPrixFriendsRankings [i], true);
					}

					// My List
					if (_grandPrixFriendsMyRanking != null) {
						GameObject myListObject = NGUITools.AddChild (myRanking, _rankingListItem);
						myListObject.SetActive (true);
						GrandPrixRankingListItem myListItem = myListObject.GetComponent<GrandPrixRankingListItem> ();
						myListItem.Init (-1, _grandPrixFriendsMyRanking, true);
					}

					rankingList.GetComponent<UIGrid> ().Reposition ();
					rankingList.GetComponent<UIScrollView> ().ResetPosition ();
				}
			} else {
				top3.SetActive (false);
				ranking.SetActive (false);
				_rankingNone.SetActive (true);
			}

			// Ranking None Description
			if (_rankingType == RankingType.STAGE) {
				myRankingNoneLabel.text = ScriptLocalization.Get ("Text.GrandPrix.Ranking.MyRanking.None");
			} else {
				myRankingNoneLabel.text = ScriptLocalization.Get ("Text.GrandPrix.Ranking.World.MyRanking.None");
			}
		}

		/// <summary>
		/// Every request failure ends here, hiding the layer through the scene manager.
		/// </summary>
		void Close ()
		{
			SceneManager.instance.HideLayer ();
		}
	}
}
