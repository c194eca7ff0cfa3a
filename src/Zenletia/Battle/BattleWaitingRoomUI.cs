/*
 * Drives the waiting-room panel: one pooled slot per player with the local user in slot 0, a
 * random loading tip, the VS animation with a screen shake through the manager, and the spade-use
 * effect before the game starts. SetConnectedUser receives the player list. When a full
 * four-player match includes AI players, it reveals the slots a few at a time on random delays. It
 * calls the manager's CheckStartBattle once every expected player is drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;
using Logger = Zenletia.Support.Logger;

namespace Zenletia.Battle
{
    public class BattleWaitingRoomUI : UnityEngine.MonoBehaviour
    {
		private BattleUIManager battleUIManager;
		private UILabel tipText;
		private GameObject goList;
        private GameObject battleMatchingUserInfoPrefab;
		private GameObject waitingCancel;
		private GameObject vsIcon;
		private GameObject vsTextPrefab;

		private GameObject spadeUseParent;
		private GameObject spadeUsePrefab;

		private const int DEFAULT_PLAYER_COUNT 	= 2;
		private const int MAX_PLAYER_COUNT 		= 4;

		/// <summary>
		/// Random.Range excludes its int maximum, so tip keys run from 101 to 106.
		/// </summary>
		private int startTipNum = 101;
		private int endTipNum = 107;

		/// <summary>
		/// Pooled slot objects; they are hidden on Hide, and destroyed only in OnDestroy.
		/// </summary>
		private List<GameObject> playerList = new List<GameObject>();
		private int playerCount = DEFAULT_PLAYER_COUNT;

		private MatchState matchState;

		#region next waiting player
		/// <summary>
		/// State for the staged reveal. SetConnectedUser and the cancel confirmation reset it to
		/// these starting values.
		/// </summary>
		private int nextDelayTime = 0;
		private int maxDelayTime = 10;
		private int currentMaxDelayTime = 0;

		private int nextDisplayCount = 0;
		private int aiCount = 0;
		#endregion

		void OnDestroy ()
        {
			battleUIManager = null;
			battleMatchingUserInfoPrefab = null;
			vsTextPrefab = null;
			spadeUsePrefab = null;

			foreach (var player in playerList) 
			{
				Destroy (player);
			}

			playerList.Clear ();
        }

		public void Init (BattleUIManager manager)
		{
			battleUIManager = manager;
			SetRefObject();
		}

		private void SetRefObject()
		{
			battleMatchingUserInfoPrefab = AssetBundleManager.instance.LoadFrom<GameObject> ("battle", "BattleMatchingUserInfo");

			goList = transform.Find ("List").gameObject;
			waitingCancel = transform.Find ("Title/Close").gameObject;
			tipText = transform.Find ("Tip/Message").GetComponent<UILabel>();
			vsIcon = transform.Find ("VSIcon").gameObject;
			vsTextPrefab = AssetBundleManager.instance.LoadFrom<GameObject> ("battle", "effect_vs_standby_text_fire");

			spadeUseParent = transform.Find ("SpadeUseEffect").gameObject;
			spadeUsePrefab = AssetBundleManager.instance.LoadFrom<GameObject> ("battle", "effect_vs_standby_spade_use");
		}

		/// <summary>
		/// The close button is active only for the inviter; the VS animation and a new tip start on
		/// each show.
		/// </summary>
		public void Show(bool isInviter)
		{
			waitingCancel.SetActive (isInviter);
			gameObject.SetActive (true);
			StartCoroutine ("StartVSAnimation");
			SetTip ();
		}

		private void SetTip()
		{
			tipText.text = ScriptLocalization.Get ("Text.Loading.Tip." + UnityEngine.Random.Range(startTipNum, endTipNum));
		}

		public void Hide ()
		{
			gameObject.SetActive (false);
			waitingCancel.SetActive (false);

			playerList.ForEach (go => {
				go.SetActive(false);
			});
		}

		/// <summary>
		/// Activates slots 0..playerCount-1, creating missing ones in order; slots beyond that
		/// count are left as they were.
		/// </summary>
		public void SetUserList(int playerCount)
		{
			this.playerCount = playerCount;
			for (int i=0; i<playerCount; i++) 
			{
				var go = GetGameObject (i);
                go.SetActive (true);
            }
		}

		/// <summary>
		/// At 0.8 s the VS frame starts; 0.5 s later the sound plays and the manager shakes the
		/// screen.
		/// </summary>
		private IEnumerator StartVSAnimation()
		{
			yield return new WaitForSeconds (0.8f);
			StartCoroutine ( ShowEffectFrameVSText() );
			yield return new WaitForSeconds (0.5f);
			
			SoundManager.instance.PlaySound ("se_battle_vs", false);
			battleUIManager.ShakeScreen ();
		}

		/// <summary>
		/// Cycles the sprite through frames 01 to 08 every 0.1 s. The loop runs until the sprite is
		/// gone or the coroutine stops, as it does when Hide deactivates the object.
		/// </summary>
		private IEnumerator ShowEffectFrameVSText()
		{
			vsIcon.SetActive (true);
			yield return new WaitForSeconds (0.3f);

			NGUITools.AddChild (vsIcon, vsTextPrefab);

			yield return new WaitForSeconds (0.3f);

			var vsSprite = vsIcon.GetComponent<UISprite> (); 
			int count = 1;
			while (vsSprite != null) 
			{
				vsSprite.spriteName = "vs_wait_text_vs_0"+count;
                if (++count > 8)
                {
                    count = 1;
                }
                yield return new WaitForSeconds (0.1f);
			}
		}

		/// <summary>
		/// With fewer than four players, the slots are drawn at once and the battle may start when
		/// the count matches the expected playerCount. With four, a mid containing "SYSTEM:" counts
		/// as AI. All-human matches draw and start at once; otherwise the reveal begins with the
		/// human count already shown.
		/// </summary>
		public void SetConnectedUser(MatchState matchState)
		{
			this.matchState = matchState;

			if (matchState.players.Count < MAX_PLAYER_COUNT) 
			{
				DrawAllUser (matchState, matchState.players.Count);
				if (matchState.players.Count == playerCount) 
				{
					battleUIManager.CheckStartBattle ();
				}
			} 
			else
			{
				StopCoroutine ("DrawWaitingPlayer");
				nextDelayTime = 0;
				maxDelayTime = 10;
				currentMaxDelayTime = 0;
				nextDisplayCount = 0;
				aiCount = 0;
				for (int i = 0; i < matchState.players.Count; i++) 
				{
					var matchInfo = JsonAliasMapper.ToObject<UserMatch> (matchState.players [i].userMatchJson);
					if (matchInfo == null || matchInfo.matchRanking.lineFriend == null) {
						continue;
					}
					if (matchInfo.matchRanking.lineFriend.mid.IndexOf ("SYSTEM:") != -1)
					{
						aiCount++;
					}
				}

				if (aiCount == 0) 
				{
					DrawAllUser (matchState, matchState.players.Count);
					battleUIManager.CheckStartBattle ();
				} 
				else 
				{
					nextDisplayCount = MAX_PLAYER_COUNT - aiCount;
					StartCoroutine ("DrawWaitingPlayer", 0);
				}
			}
		}

		/// <summary>
		/// Each step raises the shown count to Random.Range(n+1, 4), so it reaches 4 only from n =
		/// 3. Example with two AIs: n = 2 gives 3, and the delay is drawn below 10/2 = 5, say 3,
		/// leaving maxDelayTime 7. After 3 s, n = 3 gives 4: all slots are drawn and
		/// CheckStartBattle is called.
		/// </summary>
		IEnumerator DrawWaitingPlayer(int delayTime) 
		{
			yield return new WaitForSeconds (delayTime);

			nextDisplayCount = UnityEngine.Random.Range (nextDisplayCount + 1, MAX_PLAYER_COUNT);
			currentMaxDelayTime = (nextDisplayCount == MAX_PLAYER_COUNT) ? maxDelayTime : maxDelayTime / 2;

			nextDelayTime = UnityEngine.Random.Range (1, currentMaxDelayTime);
			maxDelayTime -= nextDelayTime;

			DrawAllUser (matchState, nextDisplayCount);

			if (nextDisplayCount == MAX_PLAYER_COUNT) 
			{
				battleUIManager.CheckStartBattle ();
			}
			else
			{
				StartCoroutine ("DrawWaitingPlayer", nextDelayTime);
			}
		}

		/// <summary>
		/// The local user, matched by mid, always goes to slot 0. Other players below drawIndex
		/// fill slots from 1 in list order. Example: [A, me, B, C] with drawIndex 3 puts me in 0, A
		/// in 1 and B in 2; C waits for drawIndex 4.
		/// </summary>
		private void DrawAllUser(MatchState matchState, int drawIndex) 
		{
			int myIndex = -1;
			for (int i = 0; i < matchState.players.Count; i++) 
			{
				var matchInfo = JsonAliasMapper.ToObject<UserMatch> (matchState.players [i].userMatchJson);
				if (matchInfo == null || matchInfo.matchRanking.lineFriend == null) {
					continue;
				} 

				if (matchInfo.matchRanking.lineFriend.mid == LocalInfo.instance.User.mid) 
				{
					DrawUser (0, matchInfo);
					myIndex = i;
					break;
				}
			}

			int yourIndex = 1;
			for (int i = 0; i < drawIndex; i++) {
				if (myIndex != i) 
				{
					if (i >= matchState.players.Count) {
						TLog.LogWarningFormat ("invalid index... index: {0}, count; {1}", i.ToString(), matchState.players.Count.ToString());
					} else {
						DrawUser (yourIndex++, JsonAliasMapper.ToObject<UserMatch> (matchState.players [i].userMatchJson));
					}
				}
			}
		}

		private void DrawUser(int index, UserMatch matchInfo) 
		{
			if (matchInfo == null) return;
			BattleMatchingUserInfo userInfo = GetGameObject (index).GetComponent<BattleMatchingUserInfo>();
			userInfo.SetUserInfo (matchInfo.matchRanking);
		}

		/// <summary>
		/// A missing slot is appended, so it lands at index only when index equals the current
		/// count; SetUserList and DrawAllUser request slots in ascending order.
		/// </summary>
		private GameObject GetGameObject(int index)
		{
			if (playerList.Count > index) 
			{
				return playerList [index];
			}
			var go = NGUITools.AddChild(goList, battleMatchingUserInfoPrefab);
			go.AddComponent<BattleMatchingUserInfo> ();
			go.GetComponent<BattleMatchingUserInfo> ().Init ();
			playerList.Add(go);

			return go;
		}

		/// <summary>
		/// Asks for confirmation; on yes the reveal state is reset before the manager hides this
		/// panel and re-initialises the lobby.
		/// </summary>
		private void CancelInvitationBattle()
		{
			Logger.Debug ("--------CancelInvitationBattle()");
			SceneManager.instance.ShowPopup (PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.ALL, ScriptLocalization.Get ("Text.Battle.Popup.CancelBattle"),
				UIWidget.Pivot.Center, () => 
				{/** YES Callback */
					nextDelayTime = 0;
					maxDelayTime = 10;
					currentMaxDelayTime = 0;
					nextDisplayCount = 0;
					aiCount = 0;
					battleUIManager.CancalInvitationBattle();
				}, 
				() => {/** No Callback */});
		}

		public void ShowEffectSpadeUse()
		{
			StartCoroutine ("ShowEffectSpadeUseCR");
		}

		/// <summary>
		/// The start sound follows 0.7 s after the effect spawns, inside the 2 s the manager waits
		/// before loading Ingame.
		/// </summary>
		private IEnumerator ShowEffectSpadeUseCR()
		{
			GameObject effSpadeUsePrefab = NGUITools.AddChild (spadeUseParent, spadeUsePrefab);

			yield return new WaitForSeconds (0.7f);

			SoundManager.instance.PlaySound ("game_start", false);
		}
    }
}
