// Stand-in for the engine's texture base: a size and nothing drawn.
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
