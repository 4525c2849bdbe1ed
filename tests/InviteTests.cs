/*
 * Drives the invite screen through the Player harness and reads the server's side through
 * ServerSide. The first test registers a friend on the server with this player as inviter, which
 * makes the first of three listed rows claimable. It then checks that the share buttons report
 * success or a forced failure, and that claiming pays the red envelope once before the row locks.
 * The second test breaks the server address so the list request fails and the panel never opens.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Invites, from InviteBtn on the menu.
public class InviteTests
{
    static Transform Row(Transform content, int i) => content.GetChild(i);
    static bool Shown(Transform row, string button) => row.Find(button).gameObject.activeSelf;

    [Fact]
    public void TheInviteListSharesAndADoneInvitePaysItsRedOnce()
    {
        var p = Harness.Start();
        var me = ServerSide.Me();
        // A second guest registered with this player's id as inviter is what makes the first row
        // claimable below.
        ServerSide.Register("friend-" + Guid.NewGuid().ToString("N"), me.UserId);

        Assert.True(p.Tap("InviteBtn"));
        p.Wait(1);
        Transform content = p.Find("RecruitPanel/Bg/Bottom/Viewport/Content").transform;
        Assert.Equal(3, content.childCount);
        Transform first = Row(content, 0), second = Row(content, 1);
        Assert.Equal(("邀请1位好友", "1", "500"), (first.Find("ClaimTxt").GetComponent<Text>().text,
            first.Find("RewardTxt/PropIcon/PropCountTxt").GetComponent<Text>().text, first.Find("RewardTxt/RedIcon/RedTxt").GetComponent<Text>().text));
        Assert.True(Shown(first, "ReceiveBtn") && !Shown(first, "RecruitBtn"));
        Assert.True(Shown(second, "RecruitBtn") && !Shown(second, "ReceiveBtn"));

        // Sharing from a row not yet done, then from the panel.
        second.Find("RecruitBtn").GetComponent<Button>().onClick.Invoke();
        Assert.StartsWith("分享成功!", p.Text("DialogAutoClose/Bg/ContentTxt"));
        p.Wait(2);
        Assert.True(p.Tap("RecruitPanel/Bg/Top/RecruitBtn"));
        Assert.StartsWith("分享成功!", p.Text("DialogAutoClose/Bg/ContentTxt"));
        p.Wait(2);
        // The plugin flag forces the share to fail, and finally clears it even if the tap throws,
        // so later shares succeed.
        LanberelPlugins.Social.ShareFails = true;
        try { p.Tap("RecruitPanel/Bg/Top/RecruitBtn"); }
        finally { LanberelPlugins.Social.ShareFails = false; }
        Assert.StartsWith("分享失败!", p.Text("DialogAutoClose/Bg/ContentTxt"));
        p.Wait(2);

        Assert.True(p.Tap("RecruitItem/ReceiveBtn"));
        p.Wait(1);
        Assert.Equal("邀请红包", p.Text("ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/txt_Title"));
        Assert.Equal("500", p.Text("RedEnvelopeVessel/RedEnvelopeImg/Text"));
        // The double button offers twice the 500 base reward; the single receive is taken, so the
        // balance becomes 500.
        Assert.Equal("领取1000红包币", p.Text("RedEnvelopeVessel/btn_DoubleReceive/Text"));
        p.Wait(1);
        Assert.True(p.Tap("RedEnvelopeVessel/btn_Receive"));
        p.Wait(1);
        Assert.Equal(500, me.Red);
        Assert.Equal("500", p.Text("UpBg/Image/BagRedText"));

        // Listed again, the claimed invite can no longer be claimed.
        p.Tap("RecruitPanel/Bg/CloseBtn");
        // Waits past the throttle shared by the menu's entry buttons, which the first InviteBtn
        // tap started, so this tap opens the panel.
        Thread.Sleep(2100);
        Assert.True(p.Tap("InviteBtn"));
        p.Wait(1);
        Assert.False(p.Find("RecruitItem/ReceiveBtn").GetComponent<Button>().interactable);

        // A row whose done list never came offers the share button, and the rows after it are built.
        HNSingleton<PersonalInfo>.Instance.RecruitDatas[0].group_invite_done = null;
        RecruitPanel.Instance.Open();
        p.Wait(0.1f);
        Assert.Equal(3, content.childCount);
        Assert.True(Shown(Row(content, 0), "RecruitBtn") && !Shown(Row(content, 0), "ReceiveBtn"));
    }

    [Fact]
    public void AFailedListRequestSaysTheScreenCouldNotOpen()
    {
        var p = Harness.Start();
        // The list request now fails. The address is restored in finally before the asserts, so
        // later tests reach the server.
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");
        try
        {
            Assert.True(p.Tap("InviteBtn"));
            p.Wait(1);
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", Harness.Url); }
        Assert.Equal("界面打开失败！", p.Text("DialogAutoClose/Bg/ContentTxt"));
        Assert.Null(p.Find("RecruitPanel"));
    }
}
