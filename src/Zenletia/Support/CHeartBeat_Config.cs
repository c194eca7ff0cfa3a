/*
 * Constants for the heartbeat: the endpoint it posts to and its period.
 */
using UnityEngine;
using LitJson;

namespace Zenletia.Support {	
	public class CHeartBeat_Config {		
		/// <summary>
		/// <u><b>하트비트 URL</b></u>
		/// </summary>
		public const string HEART_BEAT_URL = "https://api.game-service.example/user/v1/heart-beat";
		
		/// <summary>
		/// 5*60 gives 300 seconds.
		/// </summary>
		public const float DURATE_TIME = 5*60.0f;
	}
}
