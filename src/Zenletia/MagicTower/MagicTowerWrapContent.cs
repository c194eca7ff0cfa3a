namespace Zenletia.MagicTower
{
	/**
	 * @details The magic tower's page scroll: the wrap content that keeps the few MagicTowerItemGroups
	 * over the tower's pages, one page per itemSize, within minIndex to maxIndex.
	 */
	public class MagicTowerWrapContent : UIWrapContent
	{
	}
}
