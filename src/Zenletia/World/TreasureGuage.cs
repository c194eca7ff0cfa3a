using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The level and piece gauge of the treasure shown in the treasure browser: the player's
	/// level of it and how many of the pieces for the next level are gathered.
	/// </summary>
	public class TreasureGuage : MonoBehaviour
	{
		private string _treasureID;

		public string treasureID
		{
			get { return _treasureID; }
			set
			{
				_treasureID = value;
				UserTreasure mine = TreasureInspector.instance.GetMyTreasure(value);
				int level = mine != null ? mine.level : 0;
				int piece = mine != null ? mine.piece : 0;
				// A treasure not owned yet shows no level, and none of the one piece that unlocks it.
				int need = mine != null ? mine.piece + mine.nextRemainPiece : 1;

				transform.Find("Level").gameObject.SetActive(mine != null);
				transform.Find("Level").GetComponent<UILabel>().text = "Lv." + level;
				transform.Find("Count").GetComponent<UILabel>().text = need > 0 ? piece + "/" + need : "MAX";
				transform.Find("Bar").GetComponent<UIProgressBar>().value = need > 0 ? (float)piece / need : 1f;
			}
		}
	}
}
