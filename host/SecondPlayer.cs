// The Player's second player (--second-player USER INPUT): another copy of the game, its engine and stand-ins and the
// Player itself, loaded in a load context of its own (so their statics are its own), signed in as another user with its
// own input script, against the first player's servers, and stepped frame by frame on the same simulated clock.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

public class SecondPlayer
{
    // Loads the assemblies of the Player's folder afresh; the runtime's own are shared.
    class Copy : AssemblyLoadContext
    {
        readonly string folder;

        public Copy(string folder) : base("second player")
        {
            this.folder = folder;
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(folder, name.Name + ".dll");
            if (name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name.StartsWith("xunit") || !File.Exists(path)) return null;
            return LoadFromAssemblyPath(path);
        }
    }

    // Writes each line of the second player's output with its mark (the servers' threads write theirs unmarked).
    class Marked : TextWriter
    {
        readonly TextWriter to;
        readonly int thread = Environment.CurrentManagedThreadId;
        bool lineStart = true;

        public Marked(TextWriter to) { this.to = to; }
        public override Encoding Encoding { get { return to.Encoding; } }

        public override void Write(char value)
        {
            if (Environment.CurrentManagedThreadId != thread)
            {
                to.Write(value);
                return;
            }
            if (lineStart) to.Write("[2] ");
            to.Write(value);
            lineStart = value == '\n';
        }
    }

    readonly Type player;
    readonly TextWriter marked = new Marked(Console.Out);

    public SecondPlayer(string userId, string inputFile, string serverUrl, int seed)
    {
        Copy copy = new Copy(Path.GetDirectoryName(typeof(Player).Assembly.Location));
        Assembly host = copy.LoadFromAssemblyPath(typeof(Player).Assembly.Location);
        player = host.GetType(typeof(Player).FullName);
        // The sign-in stand-ins of the copy answer for its user.
        Assembly game = copy.LoadFromAssemblyName(typeof(Facebook.Unity.FacebookAccount).Assembly.GetName());
        game.GetType(typeof(Facebook.Unity.FacebookAccount).FullName).GetField("UserId").SetValue(null, userId);
        game.GetType(typeof(ZaldaTra.ZaldaTraAccount).FullName).GetField("UserId").SetValue(null, userId);
        object options = host.GetType(typeof(PlayerOptions).FullName).GetMethod("Parse").Invoke(null, new object[] { new[]
        {
            "--server", serverUrl, "--seed", seed.ToString(System.Globalization.CultureInfo.InvariantCulture), "--input", inputFile,
        } });
        Call("Boot", options);
    }

    public void RunFrames(int frames) { Call("RunFrames", frames); }
    public void Dump(TextWriter output) { Call("Dump", new Marked(output)); }
    public void Shutdown() { Call("Shutdown"); }

    // Calls the copy's Player with the copy's output marked; an exception of the copy is thrown as itself.
    object Call(string method, params object[] args)
    {
        TextWriter output = Console.Out;
        Console.SetOut(marked);
        try
        {
            return player.GetMethod(method).Invoke(null, args);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            return null;
        }
        finally
        {
            marked.Flush();
            Console.SetOut(output);
        }
    }
}
