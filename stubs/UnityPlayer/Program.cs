// Stand-in for the Unity player's main loop: frames at 30 a second, commands from standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    /// <summary>
    /// Each frame advances game time by the fixed Player.Step whatever real time has passed, unlike
    /// the Unity player, whose frame time follows the clock.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var player = new Player();
            player.Start();
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double next = 0;
            while (true)
            {
                while (commands.TryTake(out var line))
                    if (!Run(player, line.Trim())) return;
                Guard(() => EngineHost.Frame(Player.Step));
                next += Player.Step;
                int ms = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
                if (ms > 0) Thread.Sleep(ms); else next = clock.Elapsed.TotalSeconds;
            }
        }

        static bool Run(Player player, string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return true;
            Console.WriteLine("> " + line);
            string[] parts = line.Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "screen": Guard(() => Console.Write(player.Screen())); break;
                case "tap": Guard(() => { if (!player.Tap(arg)) Console.WriteLine("nothing to tap at " + arg); }); break;
                case "type":
                    string[] a = arg.Split(' ', 2);
                    Guard(() => { if (!player.Type(a[0], a.Length > 1 ? a[1] : "")) Console.WriteLine("no input field at " + a[0]); });
                    break;
                case "wait":
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) Guard(() => player.Wait(s));
                    else Console.WriteLine("wait SECONDS");
                    break;
                case "pause": Guard(player.Pause); break;
                case "resume": Guard(player.Resume); break;
                case "quit": Guard(player.Quit); return false;
                default: Console.WriteLine("commands: screen, tap PATH, type PATH TEXT, wait SECONDS, pause, resume, quit"); break;
            }
            return true;
        }

        // As in Unity, an exception is logged and the game goes on.
        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.WriteLine(e); }
        }
    }
}
