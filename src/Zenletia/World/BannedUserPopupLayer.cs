using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The World's first popup for a user the server has banned (banUserInfo of /api/world): it tells the player
	/// so, and its OK ends the app, as the quit prompt does, so the queue's other popups and the World never go on.
	/// </summary>
	public class BannedUserPopupLayer : WorldPopupLayer
	{
		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			transform.Find("Message").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.BannedUser.Message");
			Show();
		}

		void OnClickOk()
		{
			Application.Quit();
		}
	}
}
