using UnityEngine;

namespace Zenletia.MagicTower
{
	/**
	 * @details One page of the magic tower (three stages). MagicTowerWrapContent moves the groups while the
	 * tower scrolls and MagicTowerUIManager hands each its page: page p holds the stages
	 * p * 3 + 1 to p * 3 + 3.
	 */
	public class MagicTowerItemGroup : MonoBehaviour
	{
		public MagicTowerItem[] _magicTowerItemList;

		/// <summary>
		/// isHide keeps the stages hidden (first visit, before its intro); isFirstVisit reveals
		/// the stages not revealed yet (the intro scrolling over them).
		/// </summary>
		public void RefreshData(int pageIndex, bool isHide, bool isFirstVisit)
		{
			MagicTowerUIManager manager = GetComponentInParent<MagicTowerUIManager>();
			int perPage = _magicTowerItemList.Length;

			for (int i = 0; i < perPage; i++)
			{
				MagicTowerItem item = _magicTowerItemList[i];
				item.SetData(pageIndex * perPage + i + 1, manager);

				if (isHide)
				{
					item._isFirstVisit = false;
					item.Hide();
				}
				else if (isFirstVisit && !item._isFirstVisit)
				{
					item._isFirstVisit = true;
					item.ShowFirstVisitEvent();
				}
			}
		}
	}
}
