using Zenletia.Model;

namespace Zenletia.Menu
{
    /// <summary>
    /// The grand prix map's menu, with the home button back to the world map.
    /// </summary>
    public class GrandPrixMenuManager : MenuManager
    {
        public override void SetMenu(Result result)
        {
            home.SetActive(true);
            base.SetMenu(result);
        }
    }
}
