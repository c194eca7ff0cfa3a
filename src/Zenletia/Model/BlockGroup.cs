#if UNITY_EDITOR
using Invoker;
#endif

namespace Zenletia.Model
{
    public class BlockGroup
    {
        public int seq { get; set; }
        public string type { get; set; }
        public int startNum { get; set; }
        public int count { get; set; }
    }
}
