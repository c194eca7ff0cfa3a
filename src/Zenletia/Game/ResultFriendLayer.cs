/*
 * Runs the result screen for meeting a companion. Initialize reads the result, adds all tweens in
 * a disabled state, and passes a Show callback that fills the share reward and both profiles
 * before running the timed ShowAnim sequence. OnEnable starts a firecracker loop that reschedules
 * itself. ShareFriendMessage asks for confirmation, hands request data and a success callback to
 * the social manager, and ShareFriendMessageSuccess shows the reward popup, whose buttons both
 * lead to Close. Close clears the companion and moves to the next result step.
 */
using UnityEngine;
using Zenletia.Support;
using System.Collections;
using Zenletia.Model;
using Zenletia.Common;
using System;

namespace Zenletia.Game
{ 
    public class ResultFriendLayer : LayerManager
	{		
		public GameObject gameManager;
		public GameObject[] user;
		public UILabel diamond;
		public GameObject title;
		public GameObject shareBtn;
		
		private GameResult result;
		/// <summary>
		/// tp[0] slides user 0 right, tp[1] slides user 1, tp[2] bobs user 1's profile, and tp[3]
		/// moves user 1 onto user 0's start.
		/// </summary>
		private TweenPosition[] tp = new TweenPosition[4];
		/// <summary>
		/// ta[0] fades out the exclamation mark and ta[1] fades in the title.
		/// </summary>
		private TweenAlpha[] ta = new TweenAlpha[2];
		/// <summary>
		/// ts2 scales both users to 1.3, and ts shrinks the title from 4 to 1.
		/// </summary>
		private TweenScale[] ts2 = new TweenScale[2];
		private TweenScale ts;

        public GameObject firecracker;

	
		protected override Vector3 GetInitPosition()
		{
			return new Vector3(0f, 350f, 0f);
		}
		
		public override void Initialize (object[] param)
		{
			gameManager = GameObject.Find("GameManager").gameObject;
			result = gameManager.GetComponent<ResultManager>().result;
			base.Initialize(param);
			
			InitAnim();
			Show(() => {
				ShowFriendInfo();
				
			}, null);
		}
		
		void OnEnable()
		{
			Invoke("ShootFirecracker", 0.5f);
		}

		private void ShowFriendInfo()
		{			
			ItemManager.SetItemIcon(shareBtn.transform.Find("Icon").GetComponent<UISprite>(), result.companionShareReward.goodsType);
			shareBtn.transform.Find("Amount").GetComponent<UILabel>().text = result.companionShareReward.amount.ToString();

            user[0].GetComponent<UserProfileUI>().Refresh(result.companion);
            user[1].GetComponent<UserProfileUI>().Refresh(SingletonGameobject<LocalInfo>.instance.User);
			
			StartCoroutine(ShowAnim());
		}
		
		/// <summary>
		/// Every tween is created disabled, so nothing moves until ShowAnim calls PlayForward. Each
		/// Initialize call adds new components.
		/// </summary>
		private void InitAnim()
		{
			Vector3[] originPosition = new Vector3[2];

			originPosition[0] = user[0].transform.localPosition;
			tp[0] = user[0].AddComponent<TweenPosition>();
			tp[0].from = originPosition[0];
			// Slides user 0 from its start position 70 units to the right over 0.5 seconds.
			tp[0].to = new Vector3(originPosition[0].x+70, originPosition[0].y, originPosition[0].z);
			tp[0].duration = 0.5f;
			tp[0].enabled = false;

			tp[1] = user[1].AddComponent<TweenPosition>();
			originPosition[1] = user[1].transform.localPosition;
			tp[1].from = originPosition[0];
			tp[1].to = new Vector3(originPosition[0].x-70, originPosition[0].y, originPosition[1].z);
			tp[1].duration = 0.5f;
			tp[1].enabled = false;

			ts2[0] = user[0].AddComponent<TweenScale>();
			ts2[0].from = new Vector3(1f, 1f, 1f);
			ts2[0].to = new Vector3(1.3f, 1.3f, 1f);
			ts2[0].duration = 0.5f;
			ts2[0].enabled = false;

			ts2[1] = user[1].AddComponent<TweenScale>();
			ts2[1].from = new Vector3(1f, 1f, 1f);
			ts2[1].to = new Vector3(1.3f, 1.3f, 1f);
			ts2[1].duration = 0.5f;
			ts2[1].enabled = false;

			tp[2] =  user[1].transform.Find("Profile").gameObject.AddComponent<TweenPosition>();
			tp[2].from = new Vector3(0f, 0f, 0f);
			tp[2].to = new Vector3(0f, 10f, 0f);
			tp[2].duration = 0.1f;
			// PingPong keeps the profile bobbing between 0 and 10 on y until ShowAnim disables it.
			tp[2].style = UITweener.Style.PingPong;
			tp[2].enabled = false;

			tp[3] = user[1].AddComponent<TweenPosition>();
			originPosition[1] = user[1].transform.localPosition;
			tp[3].from = originPosition[1];
			// Moves user 1 over one second from its current spot onto user 0's starting position.
			tp[3].to = new Vector3(originPosition[0].x, originPosition[0].y, originPosition[0].z);
			tp[3].duration = 1f;
			tp[3].enabled = false;
				
			ta[0] = user[0].transform.Find("Exclamation").gameObject.AddComponent<TweenAlpha>();
			ta[0].from = 1f;
			ta[0].to = 0f;
			ta[0].duration = 0.5f;
			ta[0].enabled = false;
			
			ts = title.AddComponent<TweenScale>();
			ts.from = new Vector3(4f, 4f, 0f);
			ts.to = new Vector3(1f, 1f, 0f);
			ts.duration = 0.5f;
			ts.method = UITweener.Method.EaseIn;
			ts.enabled = false;
			
			ta[1] = title.AddComponent<TweenAlpha>();
			ta[1].from = 0f;
			ta[1].to = 1f;
			ta[1].duration = 0.5f;	
			ta[1].method = UITweener.Method.EaseIn;
			ta[1].enabled = false;
		}
		
		/// <summary>
		/// Timeline: at 0 seconds the profile bob and the move start. At 0.2 seconds the
		/// exclamation appears. At 1.2 seconds the dust is hidden and the bob stops. At 2.2 seconds
		/// the sound plays, the exclamation fades, the title appears, and the names, slides and
		/// scale-ups start.
		/// </summary>
		IEnumerator ShowAnim()
		{
			tp[2].PlayForward();
			tp[3].PlayForward();

			yield return new WaitForSeconds(0.2f);
			user[0].transform.Find("Exclamation").gameObject.SetActive(true);
			yield return new WaitForSeconds(1f);
			user[1].transform.Find("Dust").gameObject.SetActive(false);
			// Disabling the ping-pong tween leaves the profile wherever it stopped, so it is put
			// back to zero first.
			user[1].transform.Find("Profile").localPosition =Vector3.zero;
			tp[2].enabled = false;
			yield return new WaitForSeconds(1f);
			SoundManager.instance.PlaySound("result_friend_together", false);
			ta[0].PlayForward();
			title.SetActive(true);

			ta[1].PlayForward();
			ts.PlayForward();
			tp[0].PlayForward();
			tp[1].PlayForward();
			ShowFriendName();
			ts2[0].PlayForward();
			ts2[1].PlayForward();
		}
		
		private void ShowFriendName()
		{
			user[0].transform.Find("Name").gameObject.SetActive(true);
			user[1].transform.Find("Name").gameObject.SetActive(true);
		}
		
		private void ShareFriendMessage()
		{
			// The confirmation popup is built inside the callback passed to
			// SwitchToLoginUserIfGuest.
			SingletonGameobject<SNS>.instance.SwitchToLoginUserIfGuest (() => {
				string question = string.Format(ScriptLocalization.Get("Text.ShareCompanion.Question"), result.companion.GetDisplayName(false, false), result.companionShareReward.amount.ToString());
				SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, question, UIWidget.Pivot.Left, ()=> {
					// On confirm, the companion name, a hash with the stage number and the success
					// callback are stored on the social manager before the request is sent.
					ClientEvents.SaveMoneyDataBeforeAction();
					SingletonGameobject<CFaceBook_Manager>.instance.m_Caught_Friends_Name = result.companion.displayName;
					var hash = new Hashtable();
					hash.Add("stageNum", SharedData.instance.stage);
					SingletonGameobject<CFaceBook_Manager>.instance.m_Caught_Request_Ht = hash;
					SingletonGameobject<CFaceBook_Manager>.instance.Caught_Friends = ShareFriendMessageSuccess;
					SingletonGameobject<CFaceBook_Manager>.instance.FBAppRequest(CFaceBook_Manager.REQUEST_TYPE.CATCH_FRIEND);
				}, null);
			});
		}
		
		private void ShareFriendMessageSuccess()
		{
			string message = string.Format(ScriptLocalization.Get("Text.ShareCompanion.Success"), result.companionShareReward.amount.ToString());
			// Both popup callbacks close the layer. SendGrowthyData runs right after the popup is
			// shown, not after it closes.
			SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Left, ()=>{
				Close();
			}, ()=>{
				Close();
			});
			SendGrowthyData();
		}

		private void SendGrowthyData()
		{
			ClientEvents.SocialLog (GrowthyCode.SOCIAL_CODE.SHOW_OFF, result.companion.mid);
			ClientEvents.SendGrowthyGetMoneyData(result.companionShareReward.goodsType, GrowthyCode.MONEY_CODE.G_SOCIAL_REWARD, "SHOW_OFF");
		}
		
		private void Close()
		{
			// The companion is cleared and the next result step runs only after the hide has
			// finished.
			SceneManager.instance.HideLayer(()=>{
				result.companion = null;
				gameManager.GetComponent<ResultManager>().NextStep();
			});
		}

        /// <summary>
        /// Spawns one firecracker, then schedules the next call after a random 0.3 to 0.8 seconds,
        /// so the loop keeps itself going.
        /// </summary>
        private void ShootFirecracker()
        {
            StartCoroutine(FireFirecracker());
            Invoke("ShootFirecracker", UnityEngine.Random.Range(0.3f, 0.8f));
        }

        IEnumerator FireFirecracker()
        {
            GameObject go = NGUITools.AddChild(gameObject, firecracker);

            Vector3 pos = new Vector3(0f, 0f, 1f);
            // Random x spread across the screen width around the centre; for a width of 1080 that
            // is about -540 to 540. y is Random.Range(0, 570) - 385, which lands between -385 and
            // 185.
            pos.x += NGUITools.RandomRange(0, Screen.width) - Screen.width / 2;
            pos.y += UnityEngine.Random.Range(0f, 570f) - 285f - 100f;
            go.transform.localPosition = pos;
            go.SetActive(true);

            yield return new WaitForSeconds(1f);
            // Each firecracker object lives for one second and is then destroyed.
            Destroy(go);
        }
    }   
}
