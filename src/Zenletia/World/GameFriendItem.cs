using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// A row of GameFriendLayer: the friend's picture and name, and the button of the layer's request, which
	/// HeartManager asks about and sends through CFaceBook_Manager; once sent, the done mark in its place.
	/// </summary>
	public class GameFriendItem : MonoBehaviour
	{
		private GameFriend friend;
		private GameFriendLayer layer;
		private GameObject button;
		private GameObject done;

		public void Init(GameFriend friend, GameFriendLayer layer)
		{
			this.friend = friend;
			this.layer = layer;
			button = transform.Find("Button").gameObject;
			done = transform.Find("Done").gameObject;

			GetComponent<UserProfileUI>().Refresh(friend);
			SetDone(false);
		}

		private void SetDone(bool sent)
		{
			button.SetActive(!sent);
			done.SetActive(sent);
		}

		/// <summary>
		/// The close button stays off until one of the callbacks (sent, failed, cancelled) turns it on again; a
		/// friend the server does not know counts as done, as in the other heart requests.
		/// </summary>
		void Request()
		{
			SoundManager.instance.PlaySound("input_common");
			layer.DisableClose();

			string name = friend.displayName.Length > 8 ? friend.displayName.Substring(0, 8) + "..." : friend.displayName;
			Action sent = () =>
			{
				SetDone(true);
				layer.EnableClose();
			};
			Action<ApiErrorType> failed = apiErrorType =>
			{
				if (apiErrorType == ApiErrorType.NO_SUCH_USER)
				{
					SetDone(true);
				}
				layer.EnableClose();
			};

			switch (layer.Type)
			{
				case GAMEFRIENDLAYER_TYPE.REQUEST_KEY:
					HeartManager.instance.RequestKey(friend, string.Format(ScriptLocalization.Get("Text.Question.RequestKey"), name), sent, failed, layer.EnableClose);
					break;
				case GAMEFRIENDLAYER_TYPE.REQUEST_HEART:
					HeartManager.instance.RequestHeart(friend, string.Format(ScriptLocalization.Get("Text.Question.RequestHeart"), name), sent, failed, layer.EnableClose);
					break;
				case GAMEFRIENDLAYER_TYPE.SEND_HEART:
					SingletonGameobject<CFaceBook_Manager>.instance.SendFriend = friend;
					HeartManager.instance.SendHeart(friend, string.Format(ScriptLocalization.Get("Text.Question.SendHeart"), name), sent, failed, layer.EnableClose);
					break;
			}
		}
	}
}
