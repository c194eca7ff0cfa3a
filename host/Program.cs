// The Player: what the engine's player and the missing scene files would do (shared/DESIGN.md, "The Player").
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            return Player.Run(PlayerOptions.Parse(args));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("[Player] " + e);
            return 1;
        }
    }
}
