/*
 * Body of each heartbeat post; LitJson writes these public fields as JSON keys.
 */
using UnityEngine;
using LitJson;

namespace Zenletia.Support {
	public class CHeartBeat_RequestItem {
		public string user_id;
		public string env;
		public string api_key;
		public int game_id = 11;
	}
}
