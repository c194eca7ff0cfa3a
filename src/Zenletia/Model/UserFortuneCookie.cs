/*
 * Holds an int user mileage and a list of received-reward flags.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class UserFortuneCookie
	{
		public int userMileage;

		public List<bool> receivedReward;
	}
}
