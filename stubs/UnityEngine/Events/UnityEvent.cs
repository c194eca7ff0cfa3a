// Stand-in for the engine's serializable event: its listeners would come from the missing scene files, so it has none.
namespace UnityEngine.Events
{
    [System.Serializable]
    public class UnityEvent
    {
        public void Invoke() { }
    }
}
