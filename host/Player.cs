// The Player: what the engine's player and the missing scene files would do (shared/DESIGN.md, "The Player").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public class PlayerOptions
{
    public string Server;
    public string Scene;
    public float Seconds = 30f;
    public int Seed;
    public string InputFile;
    public bool Dump;
    // --second-player USER INPUT: a second player signed in as USER, playing the input script INPUT.
    public string SecondUser;
    public string SecondInput;

    public static PlayerOptions Parse(string[] args)
    {
        PlayerOptions o = new PlayerOptions();
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            switch (a)
            {
                case "--server": o.Server = Value(args, ref i); break;
                case "--scene": o.Scene = Value(args, ref i); break;
                case "--seconds": o.Seconds = float.Parse(Value(args, ref i), CultureInfo.InvariantCulture); break;
                case "--seed": o.Seed = int.Parse(Value(args, ref i), CultureInfo.InvariantCulture); break;
                case "--input": o.InputFile = Value(args, ref i); break;
                case "--dump": o.Dump = true; break;
                case "--second-player": o.SecondUser = Value(args, ref i); o.SecondInput = Value(args, ref i); break;
                default: throw new ArgumentException("unknown option " + a);
            }
        }
        return o;
    }

    static string Value(string[] args, ref int i)
    {
        if (i + 1 >= args.Length) throw new ArgumentException(args[i] + " needs a value");
        return args[++i];
    }
}

public static class Player
{
    public const float Step = 1f / 60f;
    public const string BootScene = "CI";

    class InputEvent
    {
        public float at;
        public string[] words;
        public int line;
    }

    static readonly List<InputEvent> script = new List<InputEvent>();
    static GameServer.ApiServer server;
    public static string ServerUrl { get; private set; }
    // The game server stand-in the Player started (none with --server).
    public static GameServer.ApiServer Server { get { return server; } }
    static bool releaseMouse;
    static float elapsed;
    public static float Elapsed { get { return elapsed; } }
    static string madeFolder;
    static SecondPlayer second;
    static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
    // The second player (--second-player), none without it.
    public static SecondPlayer Second { get { return second; } }

    public static int Run(PlayerOptions options)
    {
        Boot(options);
        try
        {
            RunSeconds(options.Seconds);
            if (options.Dump) Dump(Console.Out);
            if (options.Dump && second != null) second.Dump(Console.Out);
        }
        finally
        {
            Shutdown();
        }
        return 0;
    }

    // Sets up the engine, the scenes and the server and loads the first scene (it builds on the first frame).
    public static void Boot(PlayerOptions options)
    {
        // Application's data folders go to a fresh temporary folder.
        madeFolder = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        Application.SetDataFolder(madeFolder);
        UnityEngine.Random.InitState(options.Seed);
        elapsed = 0f;
        releaseMouse = false;
        script.Clear();
        if (options.InputFile != null) ReadScript(options.InputFile);

        Scenes.Register();
        USceneManager.sceneLoaded += OnSceneLoaded;

        string url = options.Server;
        if (url == null)
        {
            server = GameServer.ApiServer.Start();
            server.Match = GameServer.MatchServer.Start();
            url = server.Url;
        }
        Console.WriteLine("[Player] game server " + url);
        ServerUrl = url;
        // The sign-in's answer names the same server, as the sign-in sets SharedData.gameServerHost again from it.
        string named = Environment.GetEnvironmentVariable("ZALDATRA_GAME_SERVER");
        ZaldaTra.ZaldaTraAccount.GameServerHost = string.IsNullOrEmpty(named) ? url : named;

        USceneManager.LoadScene(options.Scene ?? BootScene);
        if (options.SecondUser != null) second = new SecondPlayer(options.SecondUser, options.SecondInput, url, options.Seed);
        clock.Restart();
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Console.WriteLine("[Player] scene " + scene.name + " (" + scene.buildIndex + ") at " + elapsed.ToString("F2", CultureInfo.InvariantCulture) + "s");
    }

    public static void RunSeconds(float seconds)
    {
        RunFrames((int)Math.Round(seconds / Step));
    }

    // Runs frames until the condition holds or the time is up; tells whether it held.
    public static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        int frames = (int)Math.Round(maxSeconds / Step);
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            if (condition()) return true;
            RunFrames(1);
        }
        return condition();
    }

    public static void RunFrames(int frames)
    {
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            FeedInput();
            EngineLoop.Frame(Step);
            elapsed += Step;
            if (second != null)
            {
                second.RunFrames(1);
                // Two players meet through the match server, whose countdown and time limit run on the
                // machine's clock: the frames keep to it.
                double ahead = elapsed - clock.Elapsed.TotalSeconds;
                if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
    }

    public static void Shutdown()
    {
        USceneManager.sceneLoaded -= OnSceneLoaded;
        if (second != null) second.Shutdown();
        second = null;
        EngineLoop.Quit();
        EngineLoop.Reset();
        if (server != null) server.Stop();
        server = null;
        if (madeFolder != null && Directory.Exists(madeFolder)) Directory.Delete(madeFolder, true);
        madeFolder = null;
    }

    // ---- input script ----

    static void ReadScript(string file)
    {
        string[] lines = File.ReadAllLines(file);
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 3 || words[0] != "at") throw new FormatException(file + ":" + (i + 1) + ": expected 'at SECONDS ACTION ...'");
            script.Add(new InputEvent { at = float.Parse(words[1], CultureInfo.InvariantCulture), words = words, line = i + 1 });
        }
        script.Sort((a, b) => a.at.CompareTo(b.at));
    }

    static void FeedInput()
    {
        if (releaseMouse)
        {
            Input.SetMouse(Input.mousePosition, false);
            releaseMouse = false;
        }
        while (script.Count > 0 && script[0].at <= elapsed + Step / 2f)
        {
            InputEvent e = script[0];
            script.RemoveAt(0);
            Console.WriteLine("[Player] input at " + elapsed.ToString("F2", CultureInfo.InvariantCulture) + "s: " + string.Join(" ", e.words, 2, e.words.Length - 2));
            Apply(e.words);
        }
    }

    static void Apply(string[] w)
    {
        switch (w[2])
        {
            case "tap":
                Input.SetMouse(new Vector3(Number(w[3]), Number(w[4]), 0f), true);
                releaseMouse = true;
                break;
            case "click":
            {
                // A path may hold spaces ("UI Root/..."): the rest of the line.
                string path = string.Join(" ", w, 3, w.Length - 3);
                GameObject go = GameObject.Find(path);
                if (go == null) { Console.WriteLine("[Player] click: no active object " + path); break; }
                UICamera.Click(go);
                break;
            }
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[3], true));
                break;
            case "call":
            {
                // The path is the words between the action and the last one, COMPONENT.METHOD.
                string path = string.Join(" ", w, 3, w.Length - 4);
                string member = w[w.Length - 1];
                GameObject go = GameObject.Find(path);
                if (go == null) { Console.WriteLine("[Player] call: no active object " + path); break; }
                int dot = member.LastIndexOf('.');
                string typeName = member.Substring(0, dot);
                Component c = Array.Find(go.GetComponents<Component>(), k => k.GetType().Name == typeName || k.GetType().FullName == typeName);
                if (c == null) { Console.WriteLine("[Player] call: no component " + typeName + " on " + path); break; }
                MethodInfo m = c.GetType().GetMethod(member.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m == null) { Console.WriteLine("[Player] call: no method " + member); break; }
                try
                {
                    m.Invoke(c, null);
                }
                catch (TargetInvocationException ex)
                {
                    Debug.LogException(ex.InnerException);
                }
                break;
            }
            default:
                throw new FormatException("unknown input action " + w[2]);
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // ---- dump: the active objects, their components, widgets' text and sprites, screen positions ----

    public static void Dump(TextWriter output)
    {
        output.WriteLine("[Player] scene " + USceneManager.GetActiveScene().name + " at " + elapsed.ToString("F2", CultureInfo.InvariantCulture) + "s");
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            if (go.transform.parent == null) DumpObject(output, go, 0);
    }

    static void DumpObject(TextWriter output, GameObject go, int depth)
    {
        if (!go.activeInHierarchy) return;
        StringBuilder sb = new StringBuilder();
        sb.Append(' ', depth * 2).Append(go.name).Append(' ').Append(ScreenPosition(go));
        List<string> parts = new List<string>();
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Transform) continue;
            string part = c.GetType().Name;
            string text = Member(c, "text");
            string sprite = Member(c, "spriteName");
            if (text != null) part += " text=\"" + text.Replace("\n", "\\n") + "\"";
            if (sprite != null) part += " sprite=" + sprite;
            parts.Add(part);
        }
        if (parts.Count > 0) sb.Append(" [").Append(string.Join(", ", parts)).Append(']');
        output.WriteLine(sb.ToString());
        foreach (Transform child in go.transform)
            DumpObject(output, child.gameObject, depth + 1);
    }

    static string Member(Component c, string name)
    {
        Type t = c.GetType();
        PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
        if (p != null && p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0) return (string)p.GetValue(c);
        FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public);
        if (f != null && f.FieldType == typeof(string)) return (string)f.GetValue(c);
        return null;
    }

    // Screen position through the first camera that draws the object's layer, else the world position.
    static string ScreenPosition(GameObject go)
    {
        Vector3 world = go.transform.position;
        foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>())
        {
            if (!camera.enabled || (camera.cullingMask & (1 << go.layer)) == 0) continue;
            Vector3 s = camera.WorldToScreenPoint(world);
            return string.Format(CultureInfo.InvariantCulture, "screen({0:F0},{1:F0})", s.x, s.y);
        }
        return string.Format(CultureInfo.InvariantCulture, "world({0:F2},{1:F2},{2:F2})", world.x, world.y, world.z);
    }
}
