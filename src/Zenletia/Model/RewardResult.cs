/*
 * Groups reward lists of goods, pets and costumes, each of which may be null independently.
 */
using System.Collections.Generic;
namespace Zenletia.Model
{
	public class RewardResult
	{
		public List<Goods> goodsList;
		public List<UserPet> petList;
		public List<UserCostume> costumeList;
	}
}
