using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.World
{
	/// <summary>
	/// The friends' marker on a stage gate of the world map: the first friend at that stage
	/// (or the default picture), the number of friends there, and on a tap the list of all of
	/// them, which a second tap or HideFriendList folds again.
	/// </summary>
	public class FriendProfileItem : MonoBehaviour
	{
		private List<GameFriend> friends;

		private UserProfileUI profileUi;
		private GameObject defaultImage;
		private UILabel countLabel;
		private GameObject friendList;
		private UIGrid friendListGrid;
		private GameObject friendListItem;

		public void Init(List<GameFriend> friends, int stageNum)
		{
			this.friends = friends;

			profileUi = transform.Find("Profile").GetComponent<UserProfileUI>();
			defaultImage = transform.Find("Default").gameObject;
			countLabel = transform.Find("Count").GetComponent<UILabel>();
			friendList = transform.Find("List").gameObject;
			friendListGrid = transform.Find("List/Grid").GetComponent<UIGrid>();
			friendListItem = transform.Find("List/Item").gameObject;
			friendListItem.SetActive(false);

			countLabel.gameObject.SetActive(friends.Count > 1);
			countLabel.text = friends.Count.ToString();
		}

		/// <summary>
		/// The default picture in place of the friend's own (while pictures are not to be loaded).
		/// </summary>
		public void ShowDefaultImage()
		{
			defaultImage.SetActive(true);
			profileUi.SetActive(false);
		}

		public void ShowFriendProfile()
		{
			defaultImage.SetActive(false);
			profileUi.SetActive(true);
			profileUi.Refresh(friends.Count > 0 ? friends[0] : null);
		}

		public void ShowFriendList()
		{
			if (friendList.activeSelf)
			{
				HideFriendList();
				return;
			}

			NGUITools.DestroyChildren(friendListGrid.transform);
			foreach (GameFriend friend in friends)
			{
				GameObject item = NGUITools.AddChild(friendListGrid.gameObject, friendListItem);
				item.SetActive(true);
				item.GetComponent<UserProfileUI>().Refresh(friend);
			}
			friendListGrid.Reposition();
			friendList.SetActive(true);
		}

		public void HideFriendList()
		{
			if (friendList != null)
			{
				friendList.SetActive(false);
			}
		}
	}
}
