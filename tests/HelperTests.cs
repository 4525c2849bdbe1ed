using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// Scene components, helpers, and the ClientNET calls no screen makes.
public class HelperTests
{
    /// <summary>What the action writes to the console (Debug.Log).</summary>
    static string Log(Action action)
    {
        TextWriter old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { action(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    static RequestCallBackData Call(Player p, Action<ClientNET.RequestDataCallback> request)
    {
        RequestCallBackData back = null;
        request(d => back = d);
        p.Wait(0.3f);
        Assert.NotNull(back);
        return back;
    }

    [Fact]
    public void Scene_components_scale_the_canvas_report_the_lifecycle_and_read_the_capture_index()
    {
        Player p = Harness.Start();
        // The phone's 1080x2340 is taller than 16:9: the canvas matches width.
        Assert.Equal(0f, p.Find("GameController/UICanvas").GetComponent<CanvasScaler>().matchWidthOrHeight);
        string log = Log(() => { p.Pause(); p.Resume(); p.Quit(); });
        // Only the Umeng lines are kept, in order, one for each of pause, resume and quit.
        Assert.Equal(new[] { "[Umeng] onPause", "[Umeng] onResume", "[Umeng] onKillProcess" },
            log.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[Umeng]")));

        // The component reads the index from PlayerPrefs at startup. The field is private, so
        // reflection reads it back.
        PlayerPrefs.SetInt("captureIndex", 7);
        var capture = new GameObject("Capture").AddComponent<CaptureScreenshot>();
        p.Wait(0.1f);
        Assert.Equal(7, typeof(CaptureScreenshot).GetField("captureIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(capture));
    }

    static float[] Xs(Text text)
    {
        var stream = new List<UIVertex>();
        // GetUIVertexStream gives a triangle list: six vertices for each character quad.
        text.BuildMesh().GetUIVertexStream(stream);
        return stream.Select(v => v.position.x).ToArray();
    }

    [Fact]
    public void TextSpacing_spaces_characters_and_keeps_centred_and_right_aligned_lines_in_place()
    {
        EngineHost.Reset();
        Text Make(TextAnchor alignment, string s)
        {
            var t = new GameObject("Text").AddComponent<Text>();
            t.text = s;
            t.fontSize = 10;
            t.alignment = alignment;
            t.gameObject.AddComponent<TextSpacing>()._textSpacing = 4;
            return t;
        }
        // Characters are 10 wide; each one after the first of its line moves 4 more.
        float[] left = Xs(Make(TextAnchor.UpperLeft, "abc"));
        // Index 1 is a's right edge (10). Index 7 is b's right edge, 10 + 10 + 4 = 24. Index 13 is
        // c's right edge, 20 + 10 + 8 = 38.
        Assert.Equal(new float[] { 0, 10, 24, 38 }, new[] { left[0], left[1], left[7], left[13] });

        float[] centre = Xs(Make(TextAnchor.MiddleCenter, "abc"));
        // The spaced line is shifted so that its middle stays at 15, the middle of the unspaced
        // 30-wide line.
        Assert.Equal(15f, (centre.Min() + centre.Max()) / 2);
        // b's right edge minus a's right edge is one width of 10 plus one spacing of 4.
        Assert.Equal(centre[7] - centre[1], 14f);

        float[] right = Xs(Make(TextAnchor.UpperRight, "abc"));
        // A right-aligned line keeps its right edge at 30 after spacing.
        Assert.Equal(30f, right.Max());

        // A second line starts its own spacing at its first character.
        float[] two = Xs(Make(TextAnchor.UpperLeft, "ab\ncd"));
        // Index 18 is c's first vertex, after six each for a, b and the line break, and it starts
        // at 0. Index 24, d's first vertex, is 10 + 4 = 14.
        Assert.Equal(new float[] { 0, 14 }, new[] { two[18], two[24] });
    }

    [Fact]
    public void RateButton_plays_the_click_and_opens_the_store_once_per_throttle()
    {
        EngineHost.Reset();
        var go = new GameObject("Rate");
        Button button = go.AddComponent<Button>();
        go.AddComponent<RateButton>().btnRate = button;
        // The first frame runs RateButton's startup so it hooks the button.
        EngineHost.Frame(0.1f);
        int Opened(Action a) => Log(a).Split('\n').Count(l => l.StartsWith("OpenURL"));
        // Two clicks in a row open the store once.
        Assert.Equal(1, Opened(() => { button.onClick.Invoke(); button.onClick.Invoke(); }));
        // After 0.6 s the throttle has passed and a click opens it again.
        EngineHost.Frame(0.6f);
        Assert.Equal(1, Opened(button.onClick.Invoke));
    }

    [Fact]
    public void Window_transition_opens_and_closes_a_panel_and_TryParseInt_falls_back()
    {
        EngineHost.Reset();
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        // Opening activates the panel at zero scale. 12 frames of 1/30 s (0.4 s) bring it to full
        // scale.
        Assert.True(panel.OnWindowLoad());
        Assert.True(panel.activeSelf);
        Assert.Equal(Vector3.zero, panel.transform.localScale);
        for (int i = 0; i < 12; i++) EngineHost.Frame(1f / 30);
        Assert.Equal(Vector3.one, panel.transform.localScale);
        Assert.True(panel.OnWindowRemove());
        // Closing runs the same 0.4 s and then deactivates the panel.
        for (int i = 0; i < 12; i++) EngineHost.Frame(1f / 30);
        Assert.False(panel.activeSelf);

        Assert.Equal(42, "42".TryParseInt(7));
        // "4x" is not a whole number, so the fallback 7 comes back.
        Assert.Equal(7, "4x".TryParseInt(7));
    }

    [Fact]
    public void ClientNET_calls_without_a_screen_answer_from_the_server()
    {
        Player p = Harness.Start();
        ClientNET net = ClientNET.Instance;

        Assert.True(Call(p, cb => net.RequestUpdateClientGameData("{\"Level\":3}", cb)).result);
        Assert.Equal("{\"Level\":3}", Call(p, net.RequestGetClientGameData).param);
        Assert.EndsWith("/img/qrcode.png", (string)Call(p, net.WXQRcodeRequest).param);
        Assert.Contains("排行榜每日、每周结算", Call(p, net.RequestGameBroadcast).param.ToString());

        // Signing by video: the ad code of a created ad, once.
        Call(p, cb => net.RequestExpressRewardAd(AdType.SignsRedpackAd, 10, cb));
        // The code of the ad just created signs in once. A second sign-in with it fails, asking
        // the player to watch a video first.
        string code = HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas.code;
        Assert.True(Call(p, cb => net.RequestVedioSignin(code, "1", cb)).result);
        RequestCallBackData again = Call(p, cb => net.RequestVedioSignin(code, "1", cb));
        Assert.False(again.result);
        Assert.Equal("签到失败，请先观看视频", again.msg);

        // A version reply without a push list still gives the share entry that follows it.
        foreach (string push in new[] { "\"\"", "null" })
        {
            HNSingleton<PersonalInfo>.Instance.GetGameVersion("{\"PushVersion\":" + push + ",\"GameVersion\":{\"share_url\":\"s\"}}");
            Assert.Equal("s", HNSingleton<PersonalInfo>.Instance.curVersionData.GameVersion.share_url);
        }
    }

    [Fact]
    public void ClientNET_openid_and_auth_host_logins()
    {
        Player p = Harness.Start();
        ClientNET net = ClientNET.Instance;
        string guest = HNSingleton<PersonalInfo>.Instance.UserID;

        // An openid login replaces the guest's user and saves the new token in PlayerPrefs. An
        // empty openid is refused with a message saying so.
        RequestCallBackData login = Call(p, cb => net.GetLoginRequest("openid-" + Guid.NewGuid().ToString("N"), cb));
        Assert.True(login.result);
        Assert.NotEqual(guest, HNSingleton<PersonalInfo>.Instance.UserID);
        Assert.Equal(net.Token, PlayerPrefs.GetString("Token"));
        RequestCallBackData empty = Call(p, cb => net.GetLoginRequest("", cb));
        Assert.False(empty.result);
        Assert.Equal("openid为空", empty.msg);

        // The auth host's token (ClientID 2: go/, else the .php pair), its state, then the player's data.
        foreach (int client in new[] { 2, 1 })
        {
            string code = "list-" + Guid.NewGuid().ToString("N");
            // A new code for each client makes the server create a new user each time, hence
            // IsNewUser.
            Assert.True(Call(p, cb => net.WXListLoginRequest(code, LanberelPlugins.Social.AppId, client, cb)).result);
            Assert.Equal("1", Call(p, cb => net.RequestWXLoginState(client, cb)).code);
            Assert.True(Call(p, net.WXListPlayerDataRequest).result);
            Assert.Equal("union-" + code, HNSingleton<PersonalInfo>.Instance.Unionid);
            Assert.True(HNSingleton<PersonalInfo>.Instance.IsNewUser);
            Assert.Equal(net.Token, PlayerPrefs.GetString("Token"));
        }
        // With a token the server doesn't know, the login state is "0" and the player data request
        // fails with 1002.
        net.Token = "unknown";
        Assert.Equal("0", Call(p, cb => net.RequestWXLoginState(2, cb)).code);
        RequestCallBackData expired = Call(p, net.WXListPlayerDataRequest);
        Assert.False(expired.result);
        Assert.Equal("1002", expired.msg);
    }
}
