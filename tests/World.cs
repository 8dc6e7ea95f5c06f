/*
 * Test harness that runs the game program in-process. Serve starts a tournament server from
 * ServerProgram.Build and stores its URL. Boot resets static singletons, points Console output at
 * Log and starts the scenes with that URL and a per-World data folder. Run and Until then drive
 * frames through Commands, which Boot creates, so Serve must come before Boot and Boot before
 * both. Dispose restores the console, stops any server and resets the engine.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the start program: the stand-in server when asked for, the scenes that the start
/// program builds, and its typed commands. The engine stand-in is one world, so tests run one at a time.
/// </summary>
public sealed class World : IDisposable
{
    /// <summary>
    /// Saved when the type loads so Dispose can restore the console after Boot has redirected it.
    /// </summary>
    static readonly TextWriter stdout = Console.Out;
    /// <summary>
    /// A path only; the same folder is used for every Boot of this World, which keeps saved data
    /// between restarts.
    /// </summary>
    public readonly string Data = Temp();
    /// <summary>
    /// Collects all console output, which tests search and Until prints when it times out.
    /// </summary>
    public readonly StringWriter Log = new StringWriter();
    public Commands Commands;
    WebApplication server;
    /// <summary>
    /// Used when Serve is not called; no server is started on this port.
    /// </summary>
    string url = "http://localhost:5999";

    public static string Temp()
    {
        // The "N" format gives 32 hex digits without dashes, so each name is unique.
        return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>The shipped content, with one text replaced in one of its files.</summary>
    public static string Content(string file, string from, string to)
    {
        string dir = Temp();
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "content"), "*", SearchOption.AllDirectories))
        {
            // Keeps each file's path relative to the content folder, so the copy has the same
            // layout.
            string target = Path.Combine(dir, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "content"), f));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(f, target);
        }
        string edited = Path.Combine(dir, file);
        // Replaces every match in that one file; if `from` is not found, the file is left as it
        // was.
        File.WriteAllText(edited, File.ReadAllText(edited).Replace(from, to));
        return dir;
    }

    public World Serve(string seed = null, string content = null, int port = 5080)
    {
        // Stored before Boot so the client and the server use the same port.
        url = "http://localhost:" + port;
        string seedFile = Path.Combine(AppContext.BaseDirectory, "tournaments.json");
        // A given seed is written to its own new temp file; otherwise the shipped tournaments.json
        // is used.
        if (seed != null) File.WriteAllText(seedFile = Temp(), seed);
        server = ServerProgram.Build(new[] { "--urls", url, "--seed", seedFile, "--content", content ?? Path.Combine(AppContext.BaseDirectory, "content") });
        server.StartAsync().Wait();
        return this;
    }

    /// <summary>Starts the program, or starts it again over the same saved data.</summary>
    public World Boot(bool fireTV = false)
    {
        // Clears the created flags and static instances so a new Boot in this process builds fresh
        // singletons instead of reusing those from the previous run.
        foreach (Type t in new[] { typeof(GlobalVars), typeof(ServerController) })
            t.GetField("created", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(AudioManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        GlobalVars._instance = null;
        // Redirected before Scenes.Start so startup output also reaches Log.
        Console.SetOut(Log);
        Scenes.Start(new Settings { Server = url, Data = Data, FireTV = fireTV });
        Commands = new Commands(Log);
        return this;
    }

    public World ToMenu()
    {
        // Waits for the menu scene, then three frames so it can finish setting up.
        Until(() => Engine.ActiveScene == Scenes.Menu);
        Run("frames 3");
        return this;
    }

    public void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    public void Until(Func<bool> done, double seconds = 20)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < seconds) Commands.Frame();
        // done is checked once more, so a condition met on the last frame still passes.
        Assert.True(done(), "timed out; log:\n" + Log);
    }

    public static T Get<T>(string name) { return Engine.Find(name).GetComponent<T>(); }
    public static bool Shown(string name) { return Engine.Find(name).activeInHierarchy; }
    /// <summary>
    /// Reads the first Text component on the object or its children.
    /// </summary>
    public static string Text(string name) { return Engine.Find(name).GetComponentInChildren<UnityEngine.UI.Text>().text; }
    public static GlobalVars Vars { get { return GlobalVars.Instance; } }

    public static string Selected
    {
        get
        {
            GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            return go == null ? null : go.name;
        }
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        if (server != null) server.StopAsync().Wait();
        Engine.Reset();
    }
}
