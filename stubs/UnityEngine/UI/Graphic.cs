// Stand-in for the engine's UI namespace: the game's files import it but draw with their own widgets, so it holds only the base of its graphics.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
    }
}
