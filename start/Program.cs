// The start program does the engine's part: it registers the scenes, loads the first one and runs
// the frame loop while it reads typed commands from standard input.
// Settings: --server URL (or GAME_SERVER), --data DIR (or GAME_DATA), --firetv (or GAME_FIRETV=1).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Start
{
    public class Settings
    {
        public string Server = Environment.GetEnvironmentVariable("GAME_SERVER");
        public string Data = Environment.GetEnvironmentVariable("GAME_DATA") ?? "userdata";
        public bool FireTV = Environment.GetEnvironmentVariable("GAME_FIRETV") == "1";

        public static Settings Parse(string[] args)
        {
            Settings s = new Settings();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server") s.Server = args[++i];
                else if (args[i] == "--data") s.Data = args[++i];
                else if (args[i] == "--firetv") s.FireTV = true;
            }
            if (s.Server != null) s.Server = s.Server.TrimEnd('/');
            return s;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Start(Settings.Parse(args));
            Commands commands = new Commands(Console.Out);
            BlockingCollection<string> typed = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;) typed.Add(line);
                typed.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!Engine.QuitRequested && !typed.IsCompleted)
            {
                string line;
                if (!typed.TryTake(out line)) commands.Frame();
                else if (!commands.Run(line)) break;
            }
            PlayerPrefs.Save();
            return 0;
        }
    }
}
