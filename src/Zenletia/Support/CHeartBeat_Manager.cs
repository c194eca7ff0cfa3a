/*
 * Once the Facebook SDK reports a login, posts the heartbeat request item as JSON to the
 * configured URL. It posts first after an initial wait, then repeatedly at the given interval for
 * as long as this object lives, using WWW with a JSON Content-Type header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using LitJson;
using System.Text;

namespace Zenletia.Support {	
	
	public class CHeartBeat_Manager : SingletonGameobject<CHeartBeat_Manager> {		
		[NonSerialized]
		public IEnumerator call;
		[NonSerialized]
		public CHeartBeat_RequestItem m_HBRequestItem = new CHeartBeat_RequestItem();
		
		void Awake() {
			_dontDestroyOnLoad();			
		}
		
		/// <summary>
		/// Does nothing when not logged in; each call starts another independent coroutine.
		/// </summary>
		public void TryHeartBeat(float _fCallTime = CHeartBeat_Config.DURATE_TIME) {
			Debug.Log("TryHeartBeat Start");
			if(FB.IsLoggedIn) {
				StartCoroutine(HeartBeatCall(_fCallTime));				
			}
		}
		
		public IEnumerator HeartBeatCall(float _fCallTime) {
			// The first wait uses the configured default regardless of _fCallTime.
			yield return new WaitForSeconds(CHeartBeat_Config.DURATE_TIME);		// set 대기시간만큼 대기	
			
			float _CheckTime = 0.0f;
			WWW _ResultData = PostHeart_Beat();
			yield return _ResultData;
			
			Debug.Log("TryJoin Dt : " + _ResultData.text);			
			
			while(true) {
				if(_CheckTime >= _fCallTime) {
					_CheckTime = 0.0f;
					
					_ResultData = PostHeart_Beat();
					yield return _ResultData;
					
					Debug.Log("TryJoin dt : " + _ResultData.text);
				}
				
				// Time spent waiting on a response is not counted and the counter restarts at
				// zero, so with 300 seconds, posts come roughly every 300 seconds plus the
				// response time.
				_CheckTime += Time.deltaTime;
				
				yield return null;									
			}
		}
		
		public WWW PostHeart_Beat()
		{
			string m_Data = JsonMapper.ToJson(m_HBRequestItem);		// Json 형식으로 변환
			// ASCII encoding turns any non-ASCII characters in the fields into '?'.
			byte[] bytes = Encoding.ASCII.GetBytes(m_Data);
			return PostWebProtocol(bytes, CHeartBeat_Config.HEART_BEAT_URL);
		}
		
        private WWW PostWebProtocol(byte[] _PostData, string _url)
        {            
            WWWForm form = new WWWForm();
            Dictionary<string, string> headers = form.headers;
            if (headers.ContainsKey("Content-Type"))
                headers["Content-Type"] = "application/json";
            else
                headers.Add("Content-Type", "application/json");

            WWW www = new WWW(_url, _PostData, headers);            

            if (www.isDone)
            {
                Debug.Log("Data sending complete!!");

                call = null;
            }
            
            return www;
        }
	}
}
