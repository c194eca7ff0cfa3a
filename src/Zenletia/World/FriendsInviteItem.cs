using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The "invite friends" row of a friend list: its button takes a guest through sign-in and
	/// then opens the LINE friend list to invite from.
	/// </summary>
	public class FriendsInviteItem : MonoBehaviour
	{
		void InviteFriend()
		{
			SoundManager.instance.PlaySound("input_common");
			SingletonGameobject<SNS>.instance.SwitchToLoginUserIfGuest(() =>
			{
				SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE);
			});
		}
	}
}
