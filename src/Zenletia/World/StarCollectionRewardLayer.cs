using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// World-map popup telling that the stars of the world just played have earned its star
	/// collection reward (the server sends it to the mailbox). It names the world; OK marks the
	/// world's reward as told and goes on with the next world popup.
	/// </summary>
	public class StarCollectionRewardLayer : WorldPopupLayer
	{
		private UILabel title;
		private UILabel message;

		private int worldNum;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			worldNum = 0;
			if (WorldInitializer.instance != null)
			{
				WorldInfo worldInfo = WorldInitializer.instance.FindWorldInfo(SharedData.instance.lastPlayedStage);
				if (worldInfo != null)
					worldNum = worldInfo.num;
			}

			title.text = string.Format(ScriptLocalization.Get("Text.StarCollection.Title"), worldNum);
			message.text = ScriptLocalization.Get("Text.StarCollection.Reward");
			Show();
		}

		protected override void GetRefObject()
		{
			title = transform.Find("Body/Title").GetComponent<UILabel>();
			message = transform.Find("Body/Message").GetComponent<UILabel>();
		}

		void OnClickOk()
		{
			if (SharedData.instance.rewardExistWorlds != null)
				SharedData.instance.rewardExistWorlds.Remove(worldNum);
			Close();
		}
	}
}
