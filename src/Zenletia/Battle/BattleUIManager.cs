/*
 * Runs the battle lobby scene: it loads the rank and waiting-room panels, decides at Start whether
 * to matchmake again, rematch or show the rank panel, and listens to MatchLobby for invitation and
 * match events. Match settings from OnMatchStateChange are cached in fields and SharedData.
 * OnMatchEstablish calls the start API and loads the map, building a random one in infinite block
 * mode, then schedules StartBattle. StartBattle waits until the waiting room calls
 * CheckStartBattle, plays the spade effect and loads the Ingame scene. Failure, cancel and deny
 * events return to the rank panel and call MatchLobby.Init(true).
 */
using Zenletia.Common;
using Zenletia.Game;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Tutorial;
using Zenletia.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logger = Zenletia.Support.Logger;

namespace Zenletia.Battle
{
    public class BattleUIManager : MonoBehaviour, IMatchLobbyListener
    {
        private BattleRankUI battleRankUI;
        private BattleWaitingRoomUI battleWaitingRoomUI;

        /// <summary>
        /// Starts as EASY and no code here assigns it again, so every matchmaking and invitation
        /// call passes EASY.
        /// </summary>
        private MatchDifficulty difficulty = MatchDifficulty.EASY;
        private BattleOptionUI _battleOptionUI;
        /// <summary>
        /// Friend chosen in PlayFriendBattle, read later by StartFriendBattleGame when the
        /// invitation is sent.
        /// </summary>
        private string opponentMid;
        /// <summary>
        /// Set by OnMatchStateChange or an arriving invitation, and sent as "matchKey" in the
        /// start-game request from OnMatchEstablish.
        /// </summary>
        private string matchKey;
        /// <summary>
        /// Set only by CheckStartBattle; the StartBattle coroutine spins on it before it counts
        /// down.
        /// </summary>
        private bool isCheckStartBattle;
        private int infiniteBattleTimeLimit;
        private int infiniteBattleRemovableBlockCount;
        private bool existMapBorderOfInfiniteMode;
        /// <summary>
        /// Guards OnMatchEstablish so a repeated establish event starts the game request only once
        /// per scene.
        /// </summary>
        private bool isMatchEstablish;

        /// <summary>
        /// Points at the live instance from Start until Destroy clears it.
        /// </summary>
        public static BattleUIManager self;

        public static Dictionary<int, string> medalSpriteNameDic = new Dictionary<int, string>()
        {
            { 1, "vs_rank_gold" },
            { 2, "vs_rank_silver" },
            { 3, "vs_rank_bronze" },
            { 4, "vs_rank_wood" }
        };

        public enum MatchType
        {
            NONE, RANDOM, FRIEND
        }


        /// <summary>
        /// LoadUIAsset must run first, because SetRefObject looks up the BattleRankUI and
        /// BattleWaitingRoomUI children it creates.
        /// </summary>
        private void Awake()
        {
            LoadUIAsset();
            SetRefObject();
        }


        /// <summary>
        /// Resets stage, free-item and ingame state left from earlier scenes before any panel is
        /// set up, then picks one of three entry paths.
        /// </summary>
        private void Start()
        {
            SharedData.instance.SetBeforeSceneName();
            SharedData.instance.freeItemGoodsType = GoodsType.NONE;
            SharedData.instance.stage = 0;
            ZenleTiaUtils.ResetIngameMode();
            ZenleTiaUtils.ResetIngameInfo();

            transform.Find("Header").gameObject.AddComponent<Header>();
            battleRankUI.Init(this);
            battleWaitingRoomUI.Init(this);

            // Replay path: the flag is cleared at once so later entries into the scene do not
            // matchmake again; matchmaking starts with the saved player count and the waiting room
            // opens without its cancel button.
            if (SharedData.instance.isPlayAgainANewMatch)
            {
                MatchLobby.instance.AddListener(this);
                MatchLobby.instance.Init(false);
                SharedData.instance.isPlayAgainANewMatch = false;
                MatchLobby.instance.MatchMaking(difficulty, SharedData.instance.matchNumUser);

                battleWaitingRoomUI.SetUserList(SharedData.instance.matchNumUser);
                battleWaitingRoomUI.Show(false);
            }
            else if (SharedData.instance.rematchKey != null && !SharedData.instance.rematchKey.Equals(string.Empty))
            {
                MatchLobby.instance.AddListener(this);
                MatchLobby.instance.Init(false);
                SharedData.instance.rematchKey = null;
                MatchLobby.instance.Rematch();

                battleWaitingRoomUI.SetUserList(SharedData.instance.matchNumUser);
                battleWaitingRoomUI.Show(false);
            }
            else
            {
                // Normal entry: the tutorial, if due, runs first; the rank panel then shows, and
                // only in its callback does the manager register as listener and call Init(true).
                ShowTutorial(() =>
                {
                    battleRankUI.Show(() =>
                    {
                        MatchLobby.instance.AddListener(this);
                        MatchLobby.instance.Init(true);
                    });
                });
            }

            // Assigned only after the entry-path branches, so code those branches run
            // synchronously does not see this instance through self yet.
            self = this;

            StartCoroutine("StartBGM");
            isMatchEstablish = false;
        }

        /// <summary>
        /// Calls onDone at once unless the scene was reached from the world map. In that case the
        /// flag is cleared, so the check runs once per visit, and the tutorial for the current mode
        /// is shown only if it was never shown. onDone then runs 0.22 s after the pages close.
        /// </summary>
        private void ShowTutorial(Action onDone)
        {
            var doneTuto = SharedData.instance.movedFromWorldToBattle;
            if (false == doneTuto)
            {
                onDone();
                return;
            }

            SharedData.instance.movedFromWorldToBattle = false;

            var tutoType = SharedData.instance.matchModeType == Zenletia.Model.MatchMode.INFINITE ? TutorialPagesLayer.TutorialType.BATTLE_INFINITE : TutorialPagesLayer.TutorialType.BATTLE_CLASSIC;
            if (false == TutorialPagesLayer.DidShowTutorial(tutoType))
            {
                ZenleTiaUtils.ShowTutorialPagesLayer(tutoType,
                    () => { UtilFunc.CallAfterTime(this, 0.22f, onDone); }, false);

                StartCoroutine("StartTutorialBGM");
            }
            else
            {
                onDone();
            }
        }

        private void LoadUIAsset()
        {
            NGUITools.AddChild(gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("battle", "BattleRankUI"));
            NGUITools.AddChild(gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("battle", "BattleWaitingRoomUI"));
        }

        private void SetRefObject()
        {
            battleRankUI = transform.Find("BattleRankUI").GetComponent<BattleRankUI>();
            battleWaitingRoomUI = transform.Find("BattleWaitingRoomUI").GetComponent<BattleWaitingRoomUI>();
        }


        /// <summary>
        /// The 0.1 s wait gives way before the lobby track replaces whatever was playing, and the
        /// play history is cleared.
        /// </summary>
        IEnumerator StartBGM()
        {
            yield return new WaitForSeconds(0.1f);
            SoundManager.instance.StopBgmWithRemoveHistory();
            SoundManager.instance.PlayBGM("bgm_battle_lobby");
        }

        /// <summary>
        /// Delayed 1.5 s so the tutorial track starts after the tutorial pages appear.
        /// </summary>
        IEnumerator StartTutorialBGM()
        {
            yield return new WaitForSeconds(1.5f);
            SoundManager.instance.PlayBGM("tutorial_bgm");
        }

        private void OnDestroy()
        {
            Destroy();
        }

        /// <summary>
        /// Unregisters from the MatchLobby singleton so no lobby events reach this object after it
        /// is destroyed.
        /// </summary>
        private void Destroy()
        {
            MatchLobby.instance.RemoveListener(this);
            self = null;

            battleRankUI = null;
            _battleOptionUI = null;
            battleWaitingRoomUI = null;
        }

		/// <summary>
		/// The option layer is built on first use and reused afterwards; see
		/// _GenerateBattleReadyLayer.
		/// </summary>
		public void PlayRandomBattle()
		{
			_GenerateBattleReadyLayer();

			_battleOptionUI.ShowRandomOption();
			SharedData.instance.isMatchWithFriend = false;
		}

		public void PlayFriendBattle(string mid)
		{
			_GenerateBattleReadyLayer();

			opponentMid = mid;
			_battleOptionUI.ShowFriendOption();
			SharedData.instance.isMatchWithFriend = true;
		}

		/// <summary>
		/// The CreateSpade request runs first and the local spade total is checked only in its
		/// success callback. With at least one spade, a two-slot waiting room is prepared and the
		/// invitation goes to opponentMid; otherwise a popup is shown whose OK button opens the
		/// shop on the spade product group.
		/// </summary>
		public void StartFriendBattleGame()
		{
			ApiRequest.CreateSpade().Call(
				(Result result) =>
				{
					if (LocalInfo.instance.User.totalSpade > 0) {
						battleWaitingRoomUI.SetUserList (2);
						MatchLobby.instance.Invite (difficulty, opponentMid);
					} 
					else 
					{
						SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, ScriptLocalization.Get ("Text.Battle.EmptySpade"),
							UIWidget.Pivot.Center, () => {
								SceneManager.instance.ShowLayer ("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[]{ ProductGroup.SPADE}, null);
							}, null);
					}
				},
				(ApiErrorType apiErrorType) =>
				{
				});
		}

		/// <summary>
		/// Same spade check as the friend case. On success, matchmaking starts for maxPlayer users
		/// and the waiting room opens with that many slots. On failure the current layer is hidden
		/// first, then the empty-spade popup is shown.
		/// </summary>
		public void StartRandomBattleGame (int maxPlayer)
		{
			ApiRequest.CreateSpade().Call(
				(Result result) =>
				{
					if (LocalInfo.instance.User.totalSpade > 0) 
					{
						MatchLobby.instance.MatchMaking (difficulty, maxPlayer);
						_battleOptionUI.Hide ();
						battleWaitingRoomUI.SetUserList (maxPlayer);
						battleWaitingRoomUI.Show (false);
					} 
					else 
					{
						SceneManager.instance.HideLayer (() => 
						{
							SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, ScriptLocalization.Get ("Text.Battle.EmptySpade"),
								UIWidget.Pivot.Center, () => {
									SceneManager.instance.ShowLayer ("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[]{ ProductGroup.SPADE}, null);
								}, null);
						});
					}
				},
				(ApiErrorType apiErrorType) =>
				{
				});
		}

		public void CancalInvitationBattle()
		{
			battleWaitingRoomUI.Hide();
			MatchLobby.instance.Init(true);
		}

		/// <summary>
		/// The inviter sees the waiting room with its cancel button, unlike an invitee or random
		/// matcher.
		/// </summary>
		public void OnInvitationSuccess (string matchKey, Result result)
		{
			Logger.Debug ("-----------OnInvitationSuccess >> ");
			_battleOptionUI.Hide ();
			battleWaitingRoomUI.Show(true);
		}

		public void OnInvitationError(string matchKey, ApiErrorType errorType)
		{
			Logger.Debug ("-----------OnInvitationError >> ");
			MatchLobby.instance.Init(true);
			_battleOptionUI.Hide ();
		}

		public void OnModeChange()
		{
			Logger.Debug ("-----------OnModeChange >> ");
		}

		/// <summary>
		/// Match settings are cached only when the event carries a match; the infinite-mode time,
		/// block count and border flag are later read by CreateRandomBattleMap. The waiting room is
		/// refreshed only when a player list is present.
		/// </summary>
		public void OnMatchStateChange (MatchMode matchMode)
		{
			Logger.Debug ("-----------OnMatchStateChange >> ");

			if (matchMode.match != null) 
			{
			    matchKey = matchMode.match.matchKey;
                infiniteBattleTimeLimit = matchMode.match.timeLimit;
			    infiniteBattleRemovableBlockCount = matchMode.match.removableBlocks;
			    existMapBorderOfInfiniteMode = matchMode.match.existMapBorderOfInfiniteMode;

                SharedData.instance.matchModeType = matchMode.match.matchMode;
                SharedData.instance.matchModeMaxBlocks = matchMode.match.maxBlocks;
                SharedData.instance.blockGenerations = matchMode.match.blockGenerations;

            }

            if (matchMode.matchState != null && matchMode.matchState.players != null) 
			{
				battleWaitingRoomUI.SetConnectedUser (matchMode.matchState);
			}
		}

		/// <summary>
		/// Records the time before the request so the countdown can make the establish-to-ingame
		/// pause at least 5 seconds. A failed request reloads the Battle scene with the intro
		/// skipped.
		/// </summary>
		public void OnMatchEstablish()
		{
			Logger.Debug ("-----------OnMatchEstablish >> ");

		    if (isMatchEstablish)
		        return;

		    isMatchEstablish = true;
			ClientEvents.SaveMoneyDataBeforeAction();

			float now = Time.realtimeSinceStartup;
			Hashtable ht = new Hashtable();
			ht.Add("matchKey", matchKey);
			ApiRequest.BattleStartGame(ht).Call (
				(Result result) => 
				{
                    SharedData.instance.matchMode = result.matchStartResult.matchMode;

                    var mapData = result.matchStartResult.stagesInfo;
                    // Infinite block mode ignores the server stage list and plays a locally
                    // generated map.
                    if (ZenleTiaUtils.IsInfiniteBlockMode())
                    {
                        mapData = CreateRandomBattleMap(existMapBorderOfInfiniteMode);
                    }

                    MapData.instance.LoadMapDataForBattle(mapData);
					SharedData.instance.missionRankingMissions = result.missionRankingMissions;
					MatchLobby.instance.PrepareForIngame ();

					// Example: the reply arrives after 1.2 s, so StartBattle gets 3.8 s; a reply
					// after 6 s gives 0 and the scene changes as soon as the spade effect has had
					// its 2 s.
					float elapsed = Time.realtimeSinceStartup - now;
					if (elapsed < 5.0f) 
					{
						StartCoroutine("StartBattle", 5.0f - elapsed);
					} 
					else 
					{
						StartCoroutine("StartBattle", 0.0f);
					}

					ClientEvents.MoneyLog(GrowthyCode.MONEY_TAG.AP2, GrowthyCode.MONEY_CODE.U_BATTLE_PLAY, string.Empty);
				},
				(ApiErrorType apiErrorType) => {
					Logger.Debug ("##### BattleRank StartGame Api Error : " + apiErrorType);
					SharedData.instance.skipIntroAnimation = true;
					SceneManager.instance.GoToScene ("Battle");
				});
		}

		/// <summary>
		/// Called by the waiting room once the expected players are drawn; StartBattle cannot
		/// proceed before this.
		/// </summary>
		public void CheckStartBattle() 
		{
			isCheckStartBattle = true;
		}

		/// <summary>
		/// The final 2 s of delayTime belong to the spade effect. With delayTime 3.8 it waits 1.8
		/// s, shows the effect, waits 2 s and loads Ingame; a delay under 2 s is clamped so that
		/// only the 2 s effect wait remains.
		/// </summary>
		private IEnumerator StartBattle(float delayTime = 0.0f) 
		{
			while (!isCheckStartBattle) 
			{
				yield return null;
			}

			float remainDelayTime = delayTime - 2.0f;
			if (remainDelayTime < 0)
				remainDelayTime = 0;

			yield return new WaitForSeconds(remainDelayTime);

			battleWaitingRoomUI.ShowEffectSpadeUse ();

			yield return new WaitForSeconds(2.0f);
			SceneManager.instance.GoToScene("Ingame");

		}

		/// <summary>
		/// Shows the cancelled popup and goes back to the rank panel with a fresh lobby Init(true).
		/// </summary>
		public void OnMatchCancel()
		{
			Logger.Debug ("-----------OnMatchCancel >> ");
			SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, ScriptLocalization.Get ("Text.Battle.Popup.CanceledBattle"),
				UIWidget.Pivot.Center, () => {/** OK Callback */}, null);
			battleWaitingRoomUI.Hide ();
			battleRankUI.Show(() => { /** Show Callback */});
			MatchLobby.instance.Init(true);
		}

		/// <summary>
		/// Any tutorial on screen is closed before the request popup is shown. The popup receives
		/// the inviter, false, the message and two actions. Accept joins a two-slot waiting room
		/// without the cancel button and marks the match as a friend match; deny clears matchKey
		/// and sends Deny.
		/// </summary>
		public void OnInvitationArrive (MatchInvitation invitation)
		{
			Logger.Debug ("-----------OnInvitationArrive >> ");
            ZenleTiaUtils.StopTutorialPagesLayer();

			matchKey = invitation.matchKey;

            GameFriend player = new GameFriend();
            player.displayName = invitation.inviterDisplayName;
            player.pictureUrl = invitation.inviterPictureUrl;

            SceneManager.instance.ShowLayer (
                "RequestBattlePopupLayer", 
                SceneManager.HidePrevLayerType.ALL, 
                new object[] { 
                    player,
                    false,
                    string.Format(ScriptLocalization.Get("Text.Battle.Popup.InviteBattle"), invitation.inviterDisplayName), 
                    new Action(() => 
                        { 
                            battleRankUI.Hide();
                            MatchLobby.instance.Accept();
                            battleWaitingRoomUI.SetUserList(2);
                            battleWaitingRoomUI.Show(false);
                            SharedData.instance.isMatchWithFriend = true;
                        }),
                    new Action(() => 
                        { 
                            matchKey = string.Empty;
                            MatchLobby.instance.Deny();
                            SharedData.instance.isMatchWithFriend = false;
                        })
                }, 
                null
                );
        }

        /// <summary>
        /// A null invitation still produces the popup, with an empty inviter name in the message.
        /// </summary>
        public void OnInvitationDeny (MatchInvitation invitation)
		{
			Logger.Debug ("-----------OnInvitationDeny >> ");
			string inviterName;
			if (invitation != null) 
			{
				inviterName = invitation.inviterDisplayName;
				Logger.Debug ("--- invitation : " + inviterName);
			} 
			else 
			{
				Logger.Debug ("--- invitation is null");
				inviterName = string.Empty;
			}

			SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, string.Format(ScriptLocalization.Get ("Text.Battle.Popup.RejectBattle"), inviterName),
				UIWidget.Pivot.Center, () => { /** OK Callback */}, null);
			battleWaitingRoomUI.Hide ();
			battleRankUI.Show(() => { /** Show Callback */});
			MatchLobby.instance.Init(true);
		}

		/// <summary>
		/// Unlike a cancelled match, this path hides only the waiting room and re-initialises the
		/// lobby without showing the rank panel again.
		/// </summary>
		public void OnInvitationCancel (string matchKey)
		{
			Logger.Debug ("-----------OnInvitationCancel >> ");
            SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, ScriptLocalization.Get ("Text.Battle.Popup.CanceledBattle"),
                UIWidget.Pivot.Center, () => { /** OK Callback */}, null);
            battleWaitingRoomUI.Hide ();
			MatchLobby.instance.Init(true);
		}

		/// <summary>
		/// Shows a fixed English message and leaves the UI and lobby state as they are.
		/// </summary>
		public void OnDuplicatedUser()
		{
			Logger.Debug ("-----------OnDuplicatedUser >> ");
            SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, "Duplicate Connection Error. Retry login.",
                UIWidget.Pivot.Center, () => { /** OK Callback */}, null);
        }

		/// <summary>
		/// The option layer exists only after a battle was chosen, hence the null check before
		/// hiding it.
		/// </summary>
		public void OnError (int code)
		{
			Logger.Debug ("-----------OnError >> ");
            SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, ScriptLocalization.Get ("Text.ApiError.Unreachable"),
                UIWidget.Pivot.Center, () => { /** OK Callback */}, null);
            if (_battleOptionUI != null) {
				_battleOptionUI.Hide ();
			}
			battleWaitingRoomUI.Hide ();
			battleRankUI.Show(() => { /** Show Callback */});
			MatchLobby.instance.Init(true);
		}

        /// <summary>
        /// Public overload that picks the tutorial from the current ingame mode rather than from
        /// SharedData.matchModeType, and shows it without the once-only check.
        /// </summary>
        public void ShowTutorial()
        {
            var tutType = ZenleTiaUtils.IsInfiniteBlockMode()
                ? TutorialPagesLayer.TutorialType.BATTLE_INFINITE
                : TutorialPagesLayer.TutorialType.BATTLE_CLASSIC;

            ZenleTiaUtils.ShowTutorialPagesLayer(tutType, () => { }, true);
        }

		public void SetInviteStatus (bool isStatus)
		{
			MatchLobby.instance.isReady = isStatus;
		}

		public void ShakeScreen ()
		{
			StartCoroutine ("ShakeCamera");
		}

		/// <summary>
		/// Ping-pongs the UI camera between x = -10 and +10 in 0.05 s legs, about eight legs in the
		/// 0.4 s window. The tween is then removed and the camera put back at the origin.
		/// </summary>
		IEnumerator ShakeCamera ()
		{
			UnityEngine.GameObject camera = UnityEngine.GameObject.Find ("UI Root/Camera");

			TweenPosition tp = camera.AddComponent<TweenPosition> ();
			tp.from = new Vector3 (-10.0f, 0.0f, 0.0f);
			tp.to = new Vector3 (10.0f, 0.0f, 0.0f);
			tp.style = UITweener.Style.PingPong;
			tp.duration = 0.05f;
			tp.PlayForward ();

			yield return new WaitForSeconds (0.4f);
			Destroy (tp);
			camera.transform.localPosition = Vector3.zero;
		}

		#region Pavate UI method

		/// <summary>
		/// Creates the BattleReadyLayer once and keeps it in _battleOptionUI, so later random or
		/// friend selections reuse it.
		/// </summary>
		private void _GenerateBattleReadyLayer()
		{
			if (null == _battleOptionUI)
			{
				_battleOptionUI = SceneManager.instance.ShowLayer("BattleReadyLayer", SceneManager.HidePrevLayerType.NONE).GetComponent<BattleOptionUI> ();
				_battleOptionUI.Init(this);
			}
		}

		#endregion

        /// <summary>
        /// Builds one battle stage: a time limit (the match value, or 5*60 when it is not
        /// positive), 3 or 4 pairs, a removable-block count (the match value, or 10), and blocks 32
        /// to 39. The grid has 13 rows of 12 columns, with that many interior cells set to 1. With
        /// mapBorder, every edge cell becomes 9002; the positions are drawn only from the interior,
        /// so no cell set to 1 is overwritten.
        /// </summary>
        private List<PlayMapBattle> CreateRandomBattleMap(bool mapBorder)
        {
            var battleMap = new PlayMapBattle();

            battleMap.time = (infiniteBattleTimeLimit > 0) ? infiniteBattleTimeLimit : 5*60;
            
            battleMap.pairs = UnityEngine.Random.Range(3, 4 + 1);   // int max 는 포함하지 않음.
            battleMap.matchRemovableBlocks = (infiniteBattleRemovableBlockCount > 0) ? infiniteBattleRemovableBlockCount : 10;

            var intBlocks = new List<int>();
            for (var i = 0; i < 8; i++)
            {
                intBlocks.Add(32 + i);
            }
            battleMap.blocks = intBlocks.ToArray();

            var map = new int[13][];
            for (var i = 0; i < 13; i++)
            {
                map[i] = new int[12];
            }

            var randomPos = GetRandomMapPositions(12, 13, battleMap.matchRemovableBlocks);
            foreach (var pos in randomPos)
            {
                // Decodes the y*100+x packing; 507 gives x = 7, y = 5 and sets map[5][7].
                var x = pos % 100;
                var y = Mathf.FloorToInt(pos / 100f);
                map[y][x] = 1;
            }

            // 맵 테두리 세팅
            if (mapBorder)
            {
                for (var i = 0; i < map.Length; i++)
                {
                    for (var j = 0; j < map[0].Length; j++)
                    {
                        if (i == 0 || i == map.Length - 1 || j == 0 || j == map[0].Length - 1)
                        {
                            map[i][j] = 9002;
                        }
                    }
                }
            }

            battleMap.map = map;

            return new List<PlayMapBattle>() { battleMap };
        }

        /// <summary>
        /// Draws distinct interior cells, x in 1..mapSizeX-2 and y in 1..mapSizeY-2, packed as
        /// y*100+x, and redraws any duplicate. The loop exits only after positioinCount distinct
        /// cells, so the count must not exceed the (12-2)*(13-2) = 110 interior cells, and x must
        /// stay below 100 for the packing to decode.
        /// </summary>
        private List<int> GetRandomMapPositions(int mapSizeX, int mapSizeY, int positioinCount)
        {
            var result = new List<int>();

            while (result.Count != positioinCount)
            {
                var x = UnityEngine.Random.Range(1, mapSizeX - 1);
                var y = UnityEngine.Random.Range(1, mapSizeY - 1);
                var z = y*100 + x;

                if (!result.Contains(z))
                {
                    result.Add(z);
                }
            }

            return result;
        }
    }
}
