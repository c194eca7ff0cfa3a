using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The mission ranking's point bonus ("MissionRankingBonusPointLayer"), which MissionRankingLayer opens
	/// with itself: the rate its record's points get now, and each bonus of its bonus map with its rate, a row
	/// made from the template beside the list; shown until its close button.
	/// </summary>
	public class MissionRankingBonusPointLayer : LayerManager
	{
		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			MissionRankingLayer missionRankingLayer = (MissionRankingLayer)param[0];
			transform.Find("Body/Rate").GetComponent<UILabel>().text = string.Format("{0}%", missionRankingLayer.missionRankingRecord.pointBonusRate);

			GameObject list = transform.Find("Body/List").gameObject;
			GameObject item = transform.Find("Body/Item").gameObject;
			item.SetActive(false);
			foreach (KeyValuePair<string, double> bonus in missionRankingLayer.missionRankingBonusMap)
			{
				GameObject row = NGUITools.AddChild(list, item);
				row.name = bonus.Key;
				row.SetActive(true);
				row.transform.Find("Name").GetComponent<UILabel>().text = bonus.Key;
				row.transform.Find("Rate").GetComponent<UILabel>().text = string.Format("{0}%", bonus.Value);
			}
			list.GetComponent<UIGrid>().Reposition();

			Show(null, null);
		}

		void Close()
		{
			SceneManager.instance.HideLayer(null);
		}
	}
}
