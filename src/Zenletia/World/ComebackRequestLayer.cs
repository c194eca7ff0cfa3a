/*
 * Displays a comeback request for the friend held in SharedData.comebackRequest. It shows the
 * friend's photo and name, the reward icon and amount, and a localized letter.
 * RequestComebackToFriend loads the CFaceBook_Manager singleton with a request hashtable, the
 * friend profile, a message, and this layer's Close as the success callback, then starts the
 * comeback app request.
 */
namespace Zenletia.World
{
	using System.Collections;
	using Zenletia.Support;
	using Zenletia.Model;
	using UnityEngine;
	using System;

	public class ComebackRequestLayer : WorldPopupLayer
	{
		private ComebackRequest comebackRequest;
		private UITexture userPic;
		private UILabel userName;
		private UISprite rewardIcon;
		private UILabel rewardAmount;
		private UILabel desc;


		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// The request is read once at initialization. Show dereferences its friendProfile and
			// reward, so SharedData.comebackRequest must be set before this layer opens.
			this.comebackRequest = SharedData.instance.comebackRequest;

			this.SetRefObject();
			this.Show();
		}


		private void SetRefObject()
		{
			this.userPic = this.transform.Find("Body/Post/Paper/User/Pic").GetComponent<UITexture>();
			this.userName = this.transform.Find("Body/Post/Paper/User/Name").GetComponent<UILabel>();
			this.rewardIcon = this.transform.Find("Body/Button/Goods").GetComponent<UISprite>();
			this.rewardAmount = this.transform.Find("Body/Button/Amount").GetComponent<UILabel>();
			this.desc = this.transform.Find("Body/Post/Paper/Letter/Text").GetComponent<UILabel>();
		}

		protected override void Show()
		{
			ProfilePhotoManager.instance.LoadPhoto(this.comebackRequest.friendProfile.pictureUrl, this.userPic);
			ZenleTiaUtils.DisplayName(this.userName, this.comebackRequest.friendProfile.displayName);
			ItemManager.SetItemIcon(this.rewardIcon, this.comebackRequest.reward.goodsType);
			this.rewardAmount.text = "x" + this.comebackRequest.reward.amount;
			// Format arguments, in order: {0} is the friend's display name, {1} is the reward item
			// name, and {2} is the amount.
			this.desc.text = String.Format(ScriptLocalization.Get("Text.Comeback.Request.Desc"), comebackRequest.friendProfile.displayName, ItemManager.GetItemName(this.comebackRequest.reward.goodsType), this.comebackRequest.reward.amount);
			base.Show();
		}

		private void RequestComebackToFriend()     // 초대장 전송
		{
			var msg = String.Format(ScriptLocalization.Get("Text.Item.Received"), ItemManager.GetItemName(this.comebackRequest.reward.goodsType), this.comebackRequest.reward.amount);
			var ht = new Hashtable();
			// The hashtable carries only the friend's mid.
			ht.Add("friendMid", comebackRequest.friendProfile.mid);
			SingletonGameobject<CFaceBook_Manager>.instance.m_Request_Comeback_Ht = ht;
			SingletonGameobject<CFaceBook_Manager>.instance.m_Request_Comeback_Friend = comebackRequest.friendProfile;
			SingletonGameobject<CFaceBook_Manager>.instance.Request_Comeback_Msg = msg;
			// All manager state is assigned before FBAppRequest is invoked, and Close is
			// registered as the success handler.
			SingletonGameobject<CFaceBook_Manager>.instance.Request_Comeback_Success = Close;
			SingletonGameobject<CFaceBook_Manager>.instance.FBAppRequest(CFaceBook_Manager.REQUEST_TYPE.COMEBACK_TOFRIEND);
		}


		protected override void Close()
		{
			base.Close();
		}
	}
}
