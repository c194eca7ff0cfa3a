using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The story card of a treasure in the treasure browser: its name, story and the effect at the
	/// player's level; shown and hidden through visible.
	/// </summary>
	public class TreasureStoryWindow : MonoBehaviour
	{
		private string _treasureID;

		public bool visible
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public string treasureID
		{
			get { return _treasureID; }
			set
			{
				_treasureID = value;
				UserTreasure mine = TreasureInspector.instance.GetMyTreasure(value);
				transform.Find("Name").GetComponent<UILabel>().text = TreasureInspector.instance.GetTreasureNameString(value);
				transform.Find("Story").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.Treasure." + value + ".Story");
				transform.Find("Skill").GetComponent<UILabel>().text = TreasureInspector.instance.GetTreasureSkillString(value, mine != null ? mine.level : 1);
			}
		}
	}
}
