using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The player's treasures: one row per treasure of the book the player has pieces of, with
	/// its picture, name, level and the pieces toward the next level. The first row under the
	/// grid is the template.
	/// </summary>
	public class TreasureInventoryLayer : LayerManager
	{
		private UIGrid grid;
		private GameObject itemTemplate;
		private GameObject emptyMessage;
		private List<GameObject> rows = new List<GameObject>();

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			Refresh();
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			grid = transform.Find("Body/ScrollView/Grid").GetComponent<UIGrid>();
			itemTemplate = grid.transform.Find("0").gameObject;
			emptyMessage = transform.Find("Body/Empty").gameObject;
		}

		protected override void SetActiveStatus()
		{
			itemTemplate.SetActive(false);
		}

		private void Refresh()
		{
			List<UserTreasure> mine = new List<UserTreasure>();
			// A missing book list leaves the list empty, and the empty message shows.
			if (TreasureInspector.instance.treasureBookList != null)
			{
				foreach (Treasure treasure in TreasureInspector.instance.treasureBookList)
				{
					// Only treasures the player owns are listed, in book order.
					UserTreasure userTreasure = TreasureInspector.instance.GetMyTreasure(treasure.id);
					if (userTreasure != null)
						mine.Add(userTreasure);
				}
			}

			for (int i = 0; i < mine.Count; i++)
			{
				// Rows are reused across refreshes. New rows are made only when more are needed,
				// and extra rows are hidden, not destroyed.
				if (i >= rows.Count)
				{
					GameObject row = NGUITools.AddChild(grid.gameObject, itemTemplate);
					// Rows are named from 1 because the template is "0".
					row.name = (i + 1).ToString();
					rows.Add(row);
				}
				rows[i].SetActive(true);
				Fill(rows[i].transform, mine[i]);
			}
			for (int i = mine.Count; i < rows.Count; i++)
				rows[i].SetActive(false);

			// Reposition runs after rows are switched on or off so the grid lays out the current
			// set.
			grid.Reposition();
			emptyMessage.SetActive(mine.Count == 0);
		}

		private static void Fill(Transform row, UserTreasure userTreasure)
		{
			string id = userTreasure.treasureId;
			row.Find("Texture").GetComponent<UITexture>().mainTexture = TreasureInspector.instance.GetTextureLarge(id);
			row.Find("Name").GetComponent<UILabel>().text = TreasureInspector.instance.GetTreasureNameString(id);
			row.Find("Level").GetComponent<UILabel>().text = "Lv." + userTreasure.level;
			// need is pieces held plus pieces still missing: 3 held and 7 missing show "3/10".
			// When nothing is missing, "MAX" is shown.
			int need = userTreasure.piece + userTreasure.nextRemainPiece;
			row.Find("Piece").GetComponent<UILabel>().text = userTreasure.nextRemainPiece > 0 ? userTreasure.piece + "/" + need : "MAX";
		}

		void OnClickClose()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
