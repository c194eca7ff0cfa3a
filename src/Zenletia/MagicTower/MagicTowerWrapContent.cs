namespace Zenletia.MagicTower
{
	/**
	 * @details 마법의 탑의 페이지 스크롤: the wrap content that keeps the few MagicTowerItemGroups
	 * over the tower's pages, one page per itemSize, within minIndex to maxIndex.
	 */
	public class MagicTowerWrapContent : UIWrapContent
	{
	}
}
