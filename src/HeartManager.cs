/*
 * Starts friend requests for hearts and keys. Each public method stores the cancel callback on the
 * Facebook manager, then opens RequestItemPopupLayer with the friend, the message, a confirm
 * action and a cancel action. Confirming fills in the manager's receiver table and its success and
 * failure callbacks, then sends the app request of the matching type. When a request succeeds, the
 * manager calls the matching Complete method, which just runs the callback it is handed. The
 * static instance is set only between Start and OnDestroy.
 */
using System;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;

public class HeartManager : MonoBehaviour {
	/// <summary>
	/// Callers see null before Start runs and after the object is destroyed.
	/// </summary>
	public static HeartManager instance = null;

    void Start () {
		instance = this;
	}

	void OnDestroy() {
		instance = null;
	}

	public void RequestHeart(GameFriend mGameFriend, string msg, Action requestCallback, Action<ApiErrorType> errorCallback, Action cancelAction) {
		// 응답 외 취소에 대한 버튼설정
		SingletonGameobject<CFaceBook_Manager>.instance.RequestCancelled_ButtonSetting = cancelAction;

		// Positional parameters for the popup: friend, friend-picker flag, message, confirm
		// action, cancel action, item type.
		object[] param = {
			mGameFriend, false/*friendPickerFlag*/, msg,
			new Action(() =>
			{
                // The table is built only on confirm and carries the friend's mid as receiverMid.
                var RHt = new System.Collections.Hashtable();
                RHt.Add("receiverMid", mGameFriend.mid);
				SingletonGameobject<CFaceBook_Manager>.instance.m_RequestHeart_Ht = RHt;
				SingletonGameobject<CFaceBook_Manager>.instance.RequestSuccess_ButtonSetting = requestCallback;
				// All callbacks are set before FBAppRequest, so they are in place when the result
				// comes back.
				SingletonGameobject<CFaceBook_Manager>.instance.RequestSuccess = this.CompleteRequestHeart;
				SingletonGameobject<CFaceBook_Manager>.instance.RequestFailed = errorCallback;
				SingletonGameobject<CFaceBook_Manager>.instance.FBAppRequest(CFaceBook_Manager.REQUEST_TYPE.HEART_REQUEST);
			}),	// Active일 경우 action
			new Action(() => { if( cancelAction != null) cancelAction(); }), // deactive일 경우 action
			RequestItemPopupLayer.ItemType.HEART			
		};
		SceneManager.instance.ShowLayer("RequestItemPopupLayer", param: param);		
	}
	
	/// <summary>
	/// Ignores result and runs whatever callback the manager passes in.
	/// </summary>
	void CompleteRequestHeart(Action callbackMethod, Result result) {
		callbackMethod();	// listner 에 등록된 action 호출
	}

	public void SendHeart(GameFriend mGameFriend, string msg, Action sendCallback, Action<ApiErrorType> errorCallback, Action cancelAction) {
		// 응답 외 취소에 대한 버튼설정
		SingletonGameobject<CFaceBook_Manager>.instance.SendCancelled_ButtonSetting = cancelAction;

		// Same layout as RequestHeart, except the friend-picker flag is true.
		object[] param = {
			mGameFriend,
			true/*friendPickerFlag*/,
			msg,
			new Action(() =>
			{
				// Money data is saved before sending, which the request paths do not do.
				ClientEvents.SaveMoneyDataBeforeAction();
				var SHt = new System.Collections.Hashtable();
                    SHt.Add("receiverMid", mGameFriend.mid);
				SingletonGameobject<CFaceBook_Manager>.instance.m_SendHeart_Ht = SHt;
				SingletonGameobject<CFaceBook_Manager>.instance.SendSuccess_ButtonSetting = sendCallback;
				SingletonGameobject<CFaceBook_Manager>.instance.SendSuccess = this.CompleteSendHeart;
				SingletonGameobject<CFaceBook_Manager>.instance.SendFailed = errorCallback;
				SingletonGameobject<CFaceBook_Manager>.instance.FBAppRequest(CFaceBook_Manager.REQUEST_TYPE.HEART_SEND);
			}),	// Active일 경우 action
			new Action(() => { if( cancelAction != null) cancelAction(); }), // deactive일 경우 action
			RequestItemPopupLayer.ItemType.HEART			
		};
		SceneManager.instance.ShowLayer("RequestItemPopupLayer", param: param);		
	}

	void CompleteSendHeart(Action callbackMethod, Result result) {
		callbackMethod();	// listner 에 등록된 action 호출
	}

    /// <summary>
    /// Key variant of RequestHeart, with its own manager fields and the REQUEST_KEY type; the popup
    /// shows the KEY item.
    /// </summary>
    public void RequestKey(GameFriend mGameFriend, string msg, Action sendCallback, Action<ApiErrorType> errorCallback, Action cancelAction)
    {
        // 응답 외 취소에 대한 버튼설정
        SingletonGameobject<CFaceBook_Manager>.instance.Request_Key_Cancelled_ButtonSetting = cancelAction;

        object[] param = {
            mGameFriend,
            false/*friendPickerFlag*/, msg,      
            new Action(() =>
            {
                var SHt = new System.Collections.Hashtable();
                SHt.Add("receiverMid", mGameFriend.mid);
                SingletonGameobject<CFaceBook_Manager>.instance.m_Request_Key_Ht = SHt;
                SingletonGameobject<CFaceBook_Manager>.instance.Request_Key_Success_ButtonSetting = sendCallback;
                SingletonGameobject<CFaceBook_Manager>.instance.Request_Key_Success = this.CompleteSendKey;
                SingletonGameobject<CFaceBook_Manager>.instance.Request_Key_Failed = errorCallback;
                SingletonGameobject<CFaceBook_Manager>.instance.FBAppRequest(CFaceBook_Manager.REQUEST_TYPE.REQUEST_KEY);
            }),	// Active일 경우 action
            new Action(() => { if( cancelAction != null) cancelAction(); }), // deactive일 경우 action
            RequestItemPopupLayer.ItemType.KEY
        };
        SceneManager.instance.ShowLayer("RequestItemPopupLayer", param: param);
    }

    /// <summary>
    /// Also ignores result.
    /// </summary>
    void CompleteSendKey(Action callbackMethod, Result result)
    {
        callbackMethod();	// listner 에 등록된 action 호출
    }
}
