namespace Zenletia.Menu
{
    /// <summary>
    /// The menu of the world map itself, which has no home button.
    /// </summary>
    public class WorldMenuManager : MenuManager
    {
    }
}
