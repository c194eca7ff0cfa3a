#if UNITY_EDITOR
using Invoker;
#endif

namespace Zenletia.Model
{
    public class ClientState
    {
        public int expRemovedBlocks { get; set; }
    }
}
