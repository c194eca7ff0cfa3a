/*
 * Stubs out the native SNS flow while keeping SNSLine's setup. Initialize still creates the bridge
 * object and sends "addListener", but InitLine answers onEnd with "KR" and "kr" without sending an
 * init request. Login reports success at once and leaves SnsState and UserInfo untouched.
 * LeadToLogin and both terms screens do nothing.
 */
using System;

namespace Zenletia.Support.SNS_
{
	public class SNSLineEditor : SNSLine
	{
		public SNSLineEditor()
		{
		}

		public override void Initialize(ISNSEvent snsEvent, UnityEngine.GameObject snsObj, Action<bool, string, string> onEnd)
		{
			TLog.Logger.Log(new string[]
			{
				"initialize SNS : FaceBook"
			});
			this.AddLineObject(snsObj);

			// Unlike the base Initialize, this one does not reset SnsState.
			this.snsEvent = snsEvent;
			this.AddEventListener(delegate
			{
				this.InitLine(onEnd);
			});
		}

		public override void Login(bool autoLogin, Action<bool> onResult)
		{
			if (onResult != null)
			{
				onResult(true);
			}
		}

		public override void LeadToLogin()
		{
		}

		public override void ShowSNSHelp()
		{
			SingletonGameobject<WebView_Manager>.instance.SettingCS("https://cs.example/htmls/help/11/4/help.html?co=4&pr=11&u=" + SingletonGameobject<CFaceBook_Manager>.instance.m_UserId + "&ts=" + SingletonGameobject<CHeartBeat_Manager>.instance.m_HBRequestItem.api_key);
		}

		public override void ShowSNSNotice()
		{
			SingletonGameobject<WebView_Manager>.instance.SettingCS("https://cs.example/htmls/notice/list.html?pr=11&co=4");
		}

		public override void ShowSNSJagumTerms()
		{
		}

		public override void ShowSNSTeukjungTerms()
		{
		}

		public override void ShowSNSGachaProbabilityTable()
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> ShowSNSGachaProbability!!!"
			});
		}

		public override void VerifyLine()
		{
			this.RequestAggregatedInfo();
		}

		protected override void InitLine(Action<bool, string, string> onEnd)
		{
			onEnd(true, "KR", "kr");
		}

		/// <summary>
		/// Fires the aggregated-info event on the SNS singleton directly, with no job clearing and
		/// no query.
		/// </summary>
		protected override void RequestAggregatedInfo()
		{
			SingletonGameobject<SNS>.instance.snsEvent.CallResponseReverseCallbackFromCore();
		}

		private bool isLogout;
	}
}
