/// <summary>
/// The play scene's holder of its atlases; BoardController makes it on the board's object.
/// </summary>
public class SceneAtlasManager : SingletonGameobject<SceneAtlasManager>
{
}
