using System;
using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// The user's explore slots (which pets are out exploring, and until when), kept in
	/// SharedData once the server has sent them.
	/// </summary>
	public class ExploreInfo
	{
		public UserExplore userExplore;

		/// <summary>
		/// The explore slot number the pet is out in, or 0 if it is not exploring.
		/// </summary>
		public int FindExploreSlotNumber(int petCode)
		{
			if (userExplore == null || userExplore.userExplorePet == null)
			{
				return 0;
			}
			UserExplorePet explorePet = userExplore.userExplorePet.Find(p => p.pet == petCode);
			return explorePet != null ? explorePet.no : 0;
		}

		public void RemovePetSlot(Pet pet)
		{
			if (userExplore != null && userExplore.userExplorePet != null)
			{
				userExplore.userExplorePet.RemoveAll(p => p.pet == pet.num);
			}
		}

		/// <summary>
		/// The end time (Java timestamp) of the explore that finishes last.
		/// </summary>
		public long GetLatestExploreTime()
		{
			if (userExplore == null)
			{
				return 0;
			}
			return Math.Max(userExplore.goldEndTime, Math.Max(userExplore.silverEndTime, userExplore.bronzeEndTime));
		}
	}
}
