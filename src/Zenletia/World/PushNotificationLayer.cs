using System.Collections;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The push notification switches that SettingLayer's push button opens, each shown as the settings' switches
	/// are (its On and Off labels, its knob at x 45 or -45): the push messages (the user's recievePushMsg, sent with
	/// /api/user/config as the LINE message switch is, and the device's push registered or unregistered), and the
	/// local notifications of hearts and explores (PlayerPrefs PUSH_HEART and PUSH_EXPLORE, "true" or "false", which
	/// LocalPushManager reads; none kept counts as on).
	/// </summary>
	public class PushNotificationLayer : LayerManager
	{
		private Vector3 onPosition = new Vector3(45, 0, 0);
		private Vector3 offPosition = new Vector3(-45, 0, 0);

		private bool pushMessageEnable;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			pushMessageEnable = LocalInfo.instance.User.recievePushMsg;
			ShowSwitch("Body/Push", pushMessageEnable);
			ShowSwitch("Body/Heart", LocalPushManager.IsOnNotification(LocalPushManager.PUSH_HEART_KEY));
			ShowSwitch("Body/Explore", LocalPushManager.IsOnNotification(LocalPushManager.PUSH_EXPLORE_KEY));
			Show(null, null);
		}

		private void ShowSwitch(string path, bool on)
		{
			transform.Find(path + "/TogggleButton/On").gameObject.SetActive(on);
			transform.Find(path + "/TogggleButton/Off").gameObject.SetActive(!on);
			transform.Find(path + "/TogggleButton/Button").localPosition = on ? onPosition : offPosition;
		}

		private void TogglePush()
		{
			pushMessageEnable = !pushMessageEnable;
			ShowSwitch("Body/Push", pushMessageEnable);
			if (pushMessageEnable)
			{
				PushService.instance.RegisterPush(null);
			}
			else
			{
				PushService.instance.UnregisterPush(null);
			}

			var nameValues = new Hashtable();
			nameValues.Add("receivePushMsg", pushMessageEnable);
			ApiRequest.SaveConfig(nameValues).Call();
		}

		private void ToggleHeart()
		{
			Toggle("Body/Heart", LocalPushManager.PUSH_HEART_KEY);
		}

		private void ToggleExplore()
		{
			Toggle("Body/Explore", LocalPushManager.PUSH_EXPLORE_KEY);
		}

		private void Toggle(string path, string key)
		{
			bool on = !LocalPushManager.IsOnNotification(key);
			PlayerPrefs.SetString(key, on ? "true" : "false");
			PlayerPrefs.Save();
			ShowSwitch(path, on);
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
