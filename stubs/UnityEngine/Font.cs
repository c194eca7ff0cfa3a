// Stand-in for the engine's font asset: a name (no glyphs are drawn).
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
