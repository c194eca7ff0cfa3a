/*
 * Popup layer asking the player to confirm a battle request. Initialize takes positional
 * parameters: an object at index 0 used both as label text and as the GameFriend, a flag at 1
 * choosing which OK button face stays visible, message text at 2, and OK and cancel actions at 3
 * and 4. It then fills the label and profile picture and shows the layer. Ok and Cancel hide the
 * layer through SceneManager, passing the stored action when there is one.
 */
using UnityEngine;
using Zenletia.Model;
using System.Text;
using System;
using Zenletia.Support;
using Logger = Zenletia.Support.Logger;

namespace Zenletia.World
{
	public class RequestBattlePopupLayer : LayerManager
	{
		private Action _actionOk;
		private Action _actionCancel;

		/* --- objects ---- */
		private UILabel _label_msg;

		/* --- variables ---- */
		private string _str_msg;
		private GameFriend _m_game_friend;
		private UserProfileUI profileUi;

		public void Start()
		{
			// Panel depth 300 draws the popup above panels with lower depth.
			GetComponent<UIPanel>().depth = 300;
		}

		public void OnDestroy()
		{
			_m_game_friend = null;
			_actionOk = null;
			_actionCancel = null;
		}

		#region behaviour implementation

		protected override Vector3 GetInitPosition()
		{
			return new Vector3(0f, 250f, 0f);
		}

		/// <summary>
		/// Each optional slot is read only when present and non-null. The label is first set from
		/// param[0]'s text, then _show overwrites it with param[2]'s string.
		/// </summary>
		public override void Initialize(object[] param)
		{
			_link_instances();

			if (param [0] != null) {
				string str = param [0].ToString ();
				try{
					_label_msg.text = str;
				}catch(ArgumentException error) {
					Logger.Debug (error.Message);
					// If setting the label throws ArgumentException, the text is re-encoded from
					// UTF-32 bytes to UTF-8 and set again.
					var unicode = Encoding.UTF32;
					var utf8 = Encoding.UTF8;
					var bytes = Encoding.Convert(unicode, utf8, unicode.GetBytes(str));
					_label_msg.text = utf8.GetString(bytes);
				}
			}

			if (param.Length > 0 && param [0] != null) {
				_m_game_friend = (GameFriend)param [0];
			}

			if (param.Length > 1 && param [1] != null) {
				// True hides the Normal face and leaves WithCoin; false does the reverse.
				if ((bool)param [1]) {
					this.transform.Find ("BtnOk").Find ("Normal").gameObject.SetActive (false);
				} else {
					this.transform.Find ("BtnOk").Find ("WithCoin").gameObject.SetActive (false);
				}
			}

			if (param.Length > 2 && param [2] != null) {
				_str_msg = (string)param [2];
			}

			if (param.Length > 3 && param [3] != null) {
				_actionOk = (Action)param [3];
			}

			if (param.Length > 4 && param [4] != null) {
				_actionCancel = (Action)param [4];
			}

			this._show();		// 一部表示が変更出来ないのが反映されない時がある事から再表示
			base.Show(null, null);
		}

		#endregion

		#region private method

		private void _link_instances()
		{
			_label_msg = this.transform.Find("LabelMsg").GetComponent<UILabel>();
			profileUi = transform.Find("Picture").GetComponent<UserProfileUI>();
		}

		private void _show()
		{
			_label_msg.text = _str_msg;
			profileUi.Refresh (_m_game_friend);
		}

		#endregion

		#region callbacks

		/// <summary>
		/// Without a stored OK action, the layer is hidden with no callback.
		/// </summary>
		public void Ok()
		{
			if (_actionOk != null) {
				SceneManager.instance.HideLayer (_actionOk);
			} else {
				this._close();
			}
		}

		public void Cancel()
		{
			if (_actionCancel != null) {
				SceneManager.instance.HideLayer (_actionCancel);
			} else {
				SceneManager.instance.HideLayer (null);
			}
		}

		private void _close()
		{
			SceneManager.instance.HideLayer (null);
		}

		#endregion
	}
}
