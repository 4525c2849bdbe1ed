using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the server stand-in once, in-process on a free loopback port, and a fresh game per test.
public static class Harness
{
    static WebApplication server;
    public static string Url;
    public static GameState State => (GameState)server.Services.GetService(typeof(GameState));

    public static Player Start(string device = null, string dataDir = null, bool login = true)
    {
        if (server == null)
        {
            server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            Url = server.Urls.First();
        }
        Environment.SetEnvironmentVariable("GAME_SERVER", Url);
        Environment.SetEnvironmentVariable("DEVICE_ID", device ?? "test-device-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_DATA", dataDir ?? Path.Combine(Path.GetTempPath(), "unitydata-" + Guid.NewGuid().ToString("N")));
        HNSingleton<PersonalInfo>.Reset();
        // A fresh app: no ad load left in flight by the previous test.
        NativeAd.IsLoad = NativeAd.isAutoShow = RewardAd.IsLoad = RewardAd.isAutoShow = false;
        var player = new Player();
        player.Start();
        player.Wait(1);
        if (login)
        {
            player.Tap("GuestBtn");
            player.Wait(3);
        }
        return player;
    }
}
