// Stand-in for the engine's assertions namespace: the game's files import it and call none of its checks.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
