/*
 * Declares the social-network service contract. It exposes SnsState and UserInfo, and Initialize
 * takes an ISNSEvent sink and a GameObject and reports a bool and two strings. Login, logout and
 * unregister report bool outcomes, and there are several parameterless Show methods.
 */
using System;
using LitJson;
using UnityEngine;

namespace Zenletia.Support.SNS_
{
	public interface ISNS
	{
		SnsState SnsState { get; }

		UserInfo UserInfo { get; }

		void Initialize(ISNSEvent snsEvent, GameObject snsObj, Action<bool, string, string> onEnd);

		void Login(bool autoLogin, Action<bool> onResult);

		void Logout(Action<bool> onResult);

		void Unregister(Action<bool> onResult);

		void LeadToLogin();

		void ShowSNSHelp();

		void ShowSNSNotice();

		void ShowSNSJagumTerms();

		void ShowSNSTeukjungTerms();

		void ShowSNSGachaProbabilityTable();

		void VerifyLine();
	}
}
