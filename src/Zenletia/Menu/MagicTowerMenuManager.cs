using Zenletia.Model;

namespace Zenletia.Menu
{
    /// <summary>
    /// The magic tower's menu, with the home button back to the world map.
    /// </summary>
    public class MagicTowerMenuManager : MenuManager
    {
        public override void SetMenu(Result result)
        {
            home.SetActive(true);
            base.SetMenu(result);
        }
    }
}
