using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The mission stamp event (SharedData.lineStickerEvent): the player's progress toward the LINE
	/// sticker, which the server answers when the layer opens (UserLineSticker): the stages cleared of
	/// the goal's, the official account to follow (its button opens followUrl) until it is followed,
	/// and once the goal is reached the sticker, whose button opens stickerUrl.
	/// </summary>
	public class MissionStampLayer : LayerManager
	{
		private UILabel stage;
		private GameObject follow;
		private GameObject followed;
		private GameObject complete;

		private UserLineSticker lineSticker;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			ApiRequest.LineSticker().Call((result) =>
			{
				lineSticker = result.userLineSticker;
				Show();
			}, (errorType) =>
			{
				Zenletia.Support.Logger.Debug("MissionStamp Api Error : " + errorType);
			});
		}

		protected override void GetRefObject()
		{
			stage = transform.Find("Mission/Stage").GetComponent<UILabel>();
			follow = transform.Find("Mission/Follow").gameObject;
			followed = transform.Find("Mission/Followed").gameObject;
			complete = transform.Find("Complete").gameObject;
		}

		protected override void SetActiveStatus()
		{
			follow.SetActive(false);
			followed.SetActive(false);
			complete.SetActive(false);
		}

		private void Show()
		{
			stage.text = string.Format("{0}/{1}", lineSticker.currentStageNum, lineSticker.maxClearStageNum);
			follow.SetActive(!lineSticker.isFollowed);
			followed.SetActive(lineSticker.isFollowed);
			complete.SetActive(lineSticker.isComplete);
			Show(null, null);
		}

		void OnClickFollow()
		{
			Application.OpenURL(lineSticker.followUrl);
		}

		void OnClickSticker()
		{
			Application.OpenURL(lineSticker.stickerUrl);
		}

		void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
