using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.Game
{
	/// <summary>
	/// The attacks between the players' slots of the infinite-blocks battle: the local player's
	/// attacks land on the others' slots, an attack from another player lands on the local slot, and
	/// the local player's pet skill shows on its slot.
	/// </summary>
	public class BattleFriendEffect : MonoBehaviour
	{
		private readonly List<BattleFriendForInfiniteBlocks> slots = new List<BattleFriendForInfiniteBlocks>();

		public void Initialize(GameObject[] battleFriends)
		{
			slots.Clear();
			foreach (GameObject go in battleFriends)
			{
				BattleFriendForInfiniteBlocks slot = go == null ? null : go.GetComponent<BattleFriendForInfiniteBlocks>();
				if (slot != null)
				{
					slots.Add(slot);
				}
			}
		}

		public void Clear()
		{
			slots.Clear();
		}

		/// <summary>
		/// The local player attacks the player of toMid, or every other player when it is null.
		/// </summary>
		public void AttackPlayers(BattleFriend.DebuffType debuffType, string toMid = null)
		{
			foreach (BattleFriendForInfiniteBlocks slot in slots)
			{
				if (!slot.IsSlotOpen || slot.IsLocalUser)
				{
					continue;
				}
				if (toMid == null || slot.mid == toMid)
				{
					slot.AttackBy(debuffType);
				}
			}
		}

		/// <summary>
		/// The player of fromMid attacked the local player.
		/// </summary>
		public void AttackedByOtherPlayer(string fromMid, BattleFriend.DebuffType debuffType)
		{
			BattleFriendForInfiniteBlocks me = slots.Find(s => s.IsLocalUser);
			if (me != null)
			{
				me.AttackBy(debuffType);
			}
		}

		public void LocalUserPetSkillCast(int petNumber)
		{
			BattleFriendForInfiniteBlocks me = slots.Find(s => s.IsLocalUser);
			if (me != null)
			{
				me.PetSkillCast(petNumber);
			}
		}
	}
}
