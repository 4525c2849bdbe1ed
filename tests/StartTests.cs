/*
 * Drives start-up and login through Harness: each test starts a player, taps a login button or
 * plants a token, waits in simulated seconds, and checks the screen text and the engine's root
 * objects. Passing the same data directory to two Harness.Start calls makes the second start see
 * what the first one stored, including the saved token.
 */
using System;
using System.IO;
using Xunit;

// The login paths, the reused token and the return to the login screen on a 401.
public class StartTests
{
    [Fact]
    public void GuestLoginShowsTheMenuAndASecondStartReusesTheToken()
    {
        // A directory named by a new GUID gives this test its own data, so the second start below
        // sees only what this test stored.
        string data = Path.Combine(Path.GetTempPath(), "unitydata-" + Guid.NewGuid().ToString("N"));
        var p = Harness.Start(dataDir: data, login: false);
        Assert.Contains("游客登录", p.Screen());
        p.Tap("GuestBtn");
        p.Wait(3);
        string menu = p.Screen();
        Assert.Contains("NameText: 游客", menu);
        Assert.Contains("LevelText: 等级：1", menu);
        Assert.Contains("HealthTxt: 5", menu);
        Assert.Null(p.Find("LoginPanel"));

        // Same data directory, so this start finds the token the guest login saved and skips the
        // login screen; the Single check shows the second start did not add another ClientNET
        // root.
        var again = Harness.Start(dataDir: data, login: false);
        again.Wait(2);
        Assert.Contains("NameText: 游客", again.Screen());
        Assert.Single(UnityEngine.EngineHost.Roots, r => r.name == "ClientNET");
    }

    [Fact]
    public void WeChatAndAppleLoginsReachTheirOwnAccounts()
    {
        // A fresh WECHAT_CODE per run gives the WeChat login its own account, so the name check
        // cannot pass on an account from an earlier run.
        Environment.SetEnvironmentVariable("WECHAT_CODE", "wx-" + Guid.NewGuid().ToString("N"));
        var p = Harness.Start(login: false);
        p.Tap("WXBtn");
        p.Wait(3);
        Assert.Contains("NameText: 微信用户", p.Screen());

        Environment.SetEnvironmentVariable("APPLE_USER", "apple-" + Guid.NewGuid().ToString("N"));
        p = Harness.Start(login: false);
        p.Tap("AppleBtn");
        p.Wait(3);
        Assert.Contains("NameText: Apple用户", p.Screen());
    }

    [Fact]
    public void AnUnknownTokenLeadsBackToTheLoginScreenWithoutDuplicates()
    {
        string data = Path.Combine(Path.GetTempPath(), "unitydata-" + Guid.NewGuid().ToString("N"));
        var p = Harness.Start(dataDir: data, login: false);
        // The server does not know this token, so the next start must get a 401 and fall back to
        // the login panel.
        UnityEngine.PlayerPrefs.SetString("Token", "stale-token");
        UnityEngine.PlayerPrefs.Save();
        p = Harness.Start(dataDir: data, login: false);
        p.Wait(3);
        Assert.Contains("游客登录", p.Screen());
        // Falling back to login must not leave two copies of any of these root objects.
        foreach (var name in new[] { "ClientNET", "UIToolsTip", "BackgroundMusic" })
            Assert.Single(UnityEngine.EngineHost.Roots, r => r.name == name);
        p.Tap("GuestBtn");
        p.Wait(3);
        Assert.Contains("NameText: 游客", p.Screen());
    }
}
