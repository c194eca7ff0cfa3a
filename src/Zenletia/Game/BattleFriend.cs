using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using static Zenletia.Game.GameLogic;

namespace Zenletia.Game
{
	/// <summary>
	/// A player of the battle as the local player sees it during play: a mark on the time bar that
	/// moves toward the goal with the player's progress, the player's rank and its change, online
	/// or not, the debuffs it suffers and the win at the end.
	/// </summary>
	public class BattleFriend : MonoBehaviour
	{
		public enum DebuffType
		{
			None,
			BLIND,
			BOMB,
			NINJA,
			PLUSB_LOCK,
			NoBlankSpace
		}

		public enum PlayerStatus
		{
			NORMAL,
			FORWARD,
			BACKWARD,
			WIN
		}

		/// <summary>
		/// Length of the time bar, from start to goal, that the mark travels.
		/// </summary>
		private const float BAR_LENGTH = 344f;

		public string mid;
		public MatchPlayer playerInfo;

		/// <summary>
		/// Blocks the player got from each sender; BattleFriendForInfiniteBlocks resets it at Init.
		/// </summary>
		protected Dictionary<string, int> blockCreationCount;

		private int removableBlocks;
		private float startX;

		public virtual void Init(MatchPlayer player, int blocks)
		{
			mid = player.mid;
			playerInfo = player;
			removableBlocks = blocks;
			startX = transform.localPosition.x;

			if (player.userMatch != null && player.userMatch.matchRanking != null)
			{
				transform.Find("Profile").GetComponent<UserProfileUI>().Refresh(player.userMatch.matchRanking.lineFriend);
			}
			transform.Find("Me").gameObject.SetActive(ZenleTiaUtils.IsMyMid(mid));
			transform.Find("Win").gameObject.SetActive(false);
			transform.Find("Blind").gameObject.SetActive(false);
			ShowStatus(PlayerStatus.NORMAL);
			Move(0);
		}

		public virtual void Clear()
		{
			CancelInvoke();
		}

		/// <summary>
		/// Shows the player's progress (blocks removed less blocks added, of the match's removable
		/// blocks), rank and the change of rank; WIN marks the winner at the end.
		/// </summary>
		public virtual void ShowPlayer(MatchPlayer player, PlayerStatus status, int rank, int totalGeneratedBlocks)
		{
			playerInfo = player;
			ShowOnOffLine(player.online);

			if (status == PlayerStatus.WIN)
			{
				transform.Find("Win").gameObject.SetActive(true);
				return;
			}

			if (rank > 0)
			{
				transform.Find("Rank").GetComponent<UISprite>().spriteName = "vs_ingame_rank_" + rank;
			}
			ShowStatus(status);

			int progress = player.removedBlocks - player.addedBlocks;
			Move(removableBlocks > 0 ? Mathf.Clamp01((float)progress / removableBlocks) : 0);
		}

		public virtual void ShowOnOffLine(bool isOnLine)
		{
			transform.Find("Offline").gameObject.SetActive(!isOnLine);
		}

		/// <summary>
		/// The local player's attack lands on this player: a blind covers its mark for the blind's
		/// time.
		/// </summary>
		public virtual void DebuffPlayer(DebuffType type)
		{
			if (type == DebuffType.BLIND)
			{
				transform.Find("Blind").gameObject.SetActive(true);
				CancelInvoke("HideBlind");
				Invoke("HideBlind", BattleGameManager.debuffBlindTime);
			}
		}

		public virtual void SetBlockCountChanged(int removedBlockCount, int addedBlockCount, int remainBlockCount)
		{
		}

		public virtual void SetInfiniteBlockCreated(List<BlockCreationInfo> blockCreationInfos, int remainBlockCount)
		{
		}

		private void HideBlind()
		{
			transform.Find("Blind").gameObject.SetActive(false);
		}

		private void ShowStatus(PlayerStatus status)
		{
			transform.Find("Forward").gameObject.SetActive(status == PlayerStatus.FORWARD);
			transform.Find("Backward").gameObject.SetActive(status == PlayerStatus.BACKWARD);
		}

		private void Move(float progress)
		{
			Vector3 position = transform.localPosition;
			position.x = startX + BAR_LENGTH * progress;
			transform.localPosition = position;
		}
	}
}
