using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The world navigator the world menu opens over the map: one WorldNavigateItem per world with
	/// the stars gathered there and the friends playing it. Tapping an open world scrolls the map
	/// to it and closes the navigator (OnClose, which the menu sets).
	/// </summary>
	public class WorldNavigateLayer : MonoBehaviour
	{
		public Action OnClose;
		public bool isInit { get; private set; }

		private UIGrid grid;
		private GameObject itemTemplate;
		private List<WorldNavigateItem> items = new List<WorldNavigateItem>();

		public void Init()
		{
			isInit = false;
			if (grid == null)
			{
				grid = transform.Find("ScrollView/Grid").GetComponent<UIGrid>();
				itemTemplate = grid.transform.Find("0").gameObject;
				itemTemplate.SetActive(false);
			}

			List<WorldNavigateInfo> infos = SharedData.instance.worldNavigateInfos ?? MakeWorldNavigateInfos();
			for (int i = 0; i < infos.Count; i++)
			{
				if (i >= items.Count)
				{
					GameObject row = NGUITools.AddChild(grid.gameObject, itemTemplate);
					row.name = (i + 1).ToString();
					WorldNavigateItem item = row.GetComponent<WorldNavigateItem>();
					item.OnClickItem = OnClickItem;
					items.Add(item);
				}
				items[i].gameObject.SetActive(true);
				items[i].UpdateData(i, i, infos[i]);
			}
			for (int i = infos.Count; i < items.Count; i++)
				items[i].gameObject.SetActive(false);

			grid.Reposition();
			isInit = true;
		}

		/// <summary>
		/// Builds the worlds of the map with the stars of their cleared stages.
		/// </summary>
		private static List<WorldNavigateInfo> MakeWorldNavigateInfos()
		{
			List<WorldNavigateInfo> infos = new List<WorldNavigateInfo>();
			if (WorldInitializer.instance == null || WorldInitializer.instance.worldInfos == null)
				return infos;

			Dictionary<int, int> grades = WorldInitializer.GetStageClearGradeDic();
			foreach (Model.WorldInfo worldInfo in WorldInitializer.instance.worldInfos)
			{
				WorldNavigateInfo info = infos.Find(w => w.worldNum == worldInfo.num);
				if (info == null)
				{
					info = new WorldNavigateInfo { worldNum = worldInfo.num, gameFriends = new List<Model.GameFriend>() };
					infos.Add(info);
				}
				if (worldInfo.stages == null)
					continue;
				foreach (Stage stage in worldInfo.stages)
				{
					int grade;
					if (grades.TryGetValue(stage.num, out grade))
						info.gatheredStars += grade;
				}
			}
			infos.Sort((a, b) => a.worldNum.CompareTo(b.worldNum));
			return infos;
		}

		private void OnClickItem(WorldNavigateInfo info)
		{
			if (info.worldNum > LocalInfo.instance.User.activeWorld)
				return;
			if (WorldInitializer.instance != null)
				WorldInitializer.instance.GoWorld(info.worldNum);
			Close();
		}

		private void Close()
		{
			if (OnClose != null)
				OnClose();
		}
	}
}
