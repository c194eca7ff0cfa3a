using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// One row of the LINE friend list (a pooled row that LineFriendLayer moves while scrolling):
	/// the friend's picture and name, and the invite button or, once invited, the invited mark.
	/// The invite button sends the invitation and opens the invite popup; the list's close button
	/// stays off until that popup (or a cancelled invitation) hands back through EnableClosedButton.
	/// </summary>
	public class LineFriendItem : ListReuseItem
	{
		private LineUser lineUser;
		private LineFriendLayer lineFriendLayer;

		private UserProfileUI profileUi;
		private GameObject inviteButton;
		private GameObject invitedMark;

		public int index
		{
			get;
			private set;
		}

		/// <summary>
		/// Rows in list order, so the pool's first item is the top row.
		/// </summary>
		public static int Order(LineFriendItem a, LineFriendItem b)
		{
			return a.index.CompareTo(b.index);
		}

		public void Init(LineUser lineUser, int index, LineFriendLayer lineFriendLayer)
		{
			this.lineFriendLayer = lineFriendLayer;
			profileUi = GetComponent<UserProfileUI>();
			inviteButton = transform.Find("Invite").gameObject;
			invitedMark = transform.Find("Invited").gameObject;

			gameObject.SetActive(true);
			Reposition(index, lineUser);
		}

		public override void Reposition(int index, object data)
		{
			this.index = index;
			lineUser = (LineUser)data;
			gameObject.name = index.ToString();
			UpdateInfo();
		}

		public override void UpdateInfo()
		{
			if (lineUser == null)
			{
				gameObject.SetActive(false);
				return;
			}

			profileUi.Refresh(lineUser);
			profileUrl = lineUser.pictureUrl;

			inviteButton.SetActive(!lineUser.invited);
			invitedMark.SetActive(lineUser.invited);
		}

		void Invite()
		{
			if (lineUser == null || lineUser.invited)
				return;

			SoundManager.instance.PlaySound("input_common");
			lineFriendLayer.DisableClosedButton();

			// The invitation goes to the friend as an app request, as the game's other requests to friends do, and is
			// claimed on the game server, whose reply's user carries the invite count. The friend then counts as
			// invited, and the popup gets the invitation's reward.
			CFaceBook_Manager manager = SingletonGameobject<CFaceBook_Manager>.instance;
			manager.m_Invite_Friend = lineUser;
			manager.Invite_Success = result =>
			{
				lineUser.invited = true;
				UpdateInfo();
				lineFriendLayer.UpdateInvitationStatus();
				SceneManager.instance.ShowLayer("RewardHeartPopup_Layer", SceneManager.HidePrevLayerType.NONE, new object[] { this, result.inviteReward });
			};
			manager.Invite_Cancelled = EnableClosedButton;
			manager.FBAppRequest(CFaceBook_Manager.REQUEST_TYPE.INVITE);
		}

		public void EnableClosedButton()
		{
			lineFriendLayer.EnableClosedButton();
		}
	}
}
