// The Player: what the engine's player and the missing scene files would do (shared/DESIGN.md, "The Player").
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
