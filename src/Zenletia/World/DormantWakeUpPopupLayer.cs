/*
 * Shows a wake-up popup in one of two modes, request or response, which differ only in the button
 * shown. Initialize reads the mode, the two texts and an OK callback from param. SetActiveStatus
 * hides the panel and both buttons, and Show then reveals the panel plus the button for the chosen
 * mode.
 */
using UnityEngine;
using System;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Support.SNS_;
using LitJson;

namespace Zenletia.World
{
	public class DormantWakeUpPopupLayer : LayerManager 
	{
		[HideInInspector()]
		public enum PopupType
		{
			REQUEST_WAKE_UP,
			RESPONSE_WAKE_UP,
		}

		GameObject _wakeUp;
		UILabel _wakeUpDescription;
		UILabel _wakeUpMessageCount;
		GameObject _wakeUpButtonRequest;
		GameObject _wakeUpButtonResponse;
		PopupType _popupType;
		string _description;
		string _messageCount;

		Action OnOk;



		/// <summary>
		/// The order is mode, description, message count, OK callback. A missing mode keeps the
		/// default REQUEST_WAKE_UP, the first enum member.
		/// </summary>
		public override void Initialize (object[] param)
		{
			base.Initialize (param);
			if (param != null && 0 < param.Length) {
				_popupType = (PopupType)param [0];
			}
			if (param != null && 1 < param.Length) {
				_description = (string)param [1];
			}
			if (param != null && 2 < param.Length) {
				_messageCount = (string)param [2];
			}
			if (param != null && 3 < param.Length) {
				OnOk = (Action)param [3];
			}

			Show ();
		}

		protected override void GetRefObject ()
		{
			Transform t = transform;
			_wakeUp = t.Find ("WakeUp").gameObject;
			_wakeUpDescription = t.Find ("WakeUp/Content/Description").GetComponent<UILabel> ();
			_wakeUpMessageCount = t.Find ("WakeUp/Content/MessageCount").GetComponent<UILabel> ();
			_wakeUpButtonRequest = t.Find ("WakeUp/Button/Request").gameObject;
			_wakeUpButtonResponse = t.Find ("WakeUp/Button/Response").gameObject;
		}

		protected override void SetActiveStatus ()
		{
			_wakeUp.SetActive (false);
			_wakeUpButtonRequest.SetActive (false);
			_wakeUpButtonResponse.SetActive (false);
		}

		private void Show()
		{
			// Any value other than REQUEST_WAKE_UP takes the response branch; both branches fill
			// the same two labels.
			if (_popupType == PopupType.REQUEST_WAKE_UP) {
				_wakeUp.SetActive (true);
				_wakeUpButtonRequest.SetActive (true);
				_wakeUpDescription.text = _description;
				_wakeUpMessageCount.text = _messageCount;
			} else {
				_wakeUp.SetActive (true);
				_wakeUpButtonResponse.SetActive (true);
				_wakeUpDescription.text = _description;
				_wakeUpMessageCount.text = _messageCount;
			}
			Show (null, null);
		}

		private void RequestWakeUpOk()
		{
			// The OK callback is handed to HideLayer instead of being run here, and it is skipped
			// when null.
			SceneManager.instance.HideLayer (() => {
				if (OnOk != null) {
					OnOk();
				}
			});
		}

		private void RequestWakeUpCancel()
		{
			Close ();
		}

		private void Close()
		{
			SceneManager.instance.HideLayer ();
		}
	}
}
