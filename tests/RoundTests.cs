/*
 * Drives whole rounds through the player harness and checks both the screen and what the
 * server-side account recorded. Round taps Start and hands back the live GamePlay. Offer
 * overwrites the three offered blocks so each test knows the shapes it places. Checker fills one
 * colour of the board with singles until nothing offered fits, which is how the tests force the
 * stuck state that opens the revive panel. Assertions read the account through Me and the profile
 * through the PersonalInfo singleton.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// A round (GamePlay): placing and clearing, the props, the revives, the settlement (GameOverPanel_New).
public class RoundTests
{
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    /// <summary>
    /// Finds the harness-side account holding the token the client is logged in with, so assertions
    /// read what the server stored rather than the client's copy.
    /// </summary>
    static Account Me => Harness.State.ByToken(ClientNET.Instance.Token);
    static string Txt(Player p, string path) => p.Find(path).GetComponent<Text>().text;

    /// <summary>A returning player taps Start on the menu.</summary>
    static GamePlay Round(Player p)
    {
        // Marking the player as returning keeps Start off the first-login path, so the tap leads
        // straight into a round.
        Info.IsFirstLogin = false;
        Assert.True(p.Tap("StartGameBtn"));
        p.Wait(0.2f);
        return GamePlay.Instance;
    }

    /// <summary>
    /// Slot i gets the block with the i-th id. A slot emptied by a placement is filled here too, so
    /// the same slot index can be placed again.
    /// </summary>
    static void Offer(GamePlay g, int a, int b, int c)
    {
        g.Offered[0] = new BlockData(a);
        g.Offered[1] = new BlockData(b);
        g.Offered[2] = new BlockData(c);
    }

    /// <summary>Singles on every empty cell of one colour of a checkerboard: no line fills, and
    /// the "##" and "#/#" still offered fit nowhere once the last single is down.</summary>
    static void Checker(GamePlay g)
    {
        // Row r starts at column r % 2 and steps by two, so row 0 takes columns 0, 2, 4, 6 and row
        // 1 takes 1, 3, 5, 7. Filled cells are skipped, which lets Checker finish a partly emptied
        // board after a revive.
        for (int r = 0; r < GamePlay.Size; r++)
        {
            for (int c = (r % 2); c < GamePlay.Size; c += 2)
            {
                if (g.IsFilled(r, c)) continue;
                // Placing empties slot 0, so the blocks are offered again before every placement
                // to keep a single there.
                Offer(g, 0, 1, 2);
                Assert.True(g.Place(0, r, c));
            }
        }
    }

    [Fact]
    public void RoundFromMenuToMenu_ScoreReachesTheLeaderboard()
    {
        Player p = Harness.Start();
        GamePlay g = Round(p);
        Assert.False(p.Find("UIManager").activeSelf);
        g.Offered[0] = new BlockData(7);   // #####
        g.Offered[1] = new BlockData(3);   // ###
        Assert.True(p.Tap("Block0"));
        Assert.StartsWith(">", Txt(p, "Block0"));
        Assert.True(p.Tap("Cell_7_0"));
        Assert.True(p.Tap("Block1"));
        Assert.True(p.Tap("Cell_7_5"));
        // A dot in the cell's text means empty. The 5-wide block at column 0 and the 3-wide one at
        // column 5 complete row 7, which clears at once.
        Assert.Equal("·", Txt(p, "Cell_7_0"));   // row 7 filled and cleared
        Assert.Equal(8, g.curRomeBlockCount);
        Assert.Equal(2, g.PlaceCount);
        Assert.Equal("分数：16", Txt(p, "GamePlay/ScoreTxt"));   // 5 + 3 placed, 8 cleared
        Assert.Equal(40, UIToolsTip.GetString(ref Info.RedPerGame));   // 8 cells x Squareelimination 5

        // On the emptied board Checker places 32 singles at one point each. That takes the score
        // from 16 to 48 and the place count from 2 to 34, the figures the settlement and game log
        // are checked against.
        Checker(g);
        Assert.True(p.Find("RevivePanel").activeSelf);
        Assert.True(p.Tap("GiveUpBtn"));
        p.Wait(1);
        Assert.True(p.Find("GameOver_New").activeSelf);
        Assert.Equal("48", Txt(p, "Bg/Point/PointText"));
        Assert.Equal("48", Txt(p, "Bg/Best/BestText"));
        Assert.EndsWith("%</size></color>的玩家", Txt(p, "Bg/PlayerText"));
        var log = Me.GameLogs.Last();
        Assert.Equal(("8", "34", "48", "40", "0"), (log["DesCount"], log["PlaceCount"], log["Score"], log["Red"], log["UseReviveCount"]));
        Assert.Equal(40, Me.Red);

        // Blanking the stored content lets the last check below prove that closing the settlement
        // uploaded the profile again, now carrying the round's red.
        Me.Content = "";
        Assert.True(p.Tap("Bg/CloseBtn"));
        p.Wait(0.2f);
        Assert.Equal("结算奖励", Txt(p, "RedEnvelopeVessel/txt_Title"));
        Assert.Equal("领取80红包币", Txt(p, "btn_DoubleReceive/Text"));
        p.Wait(1);
        Assert.True(p.Tap("RedEnvelopeVessel/btn_Receive"));
        p.Wait(1);
        Assert.Equal(80, Me.Red);
        Assert.True(p.Find("UIManager").activeSelf);
        Assert.Null(p.Find("GamePlay"));
        Assert.Contains("\"RedPerGame\":40", Me.Content);

        Assert.True(p.Tap("RankBtn"));
        p.Wait(1);
        // The leaderboard shows the round's 48, so the score posted at settlement reached the
        // ranking.
        Assert.Equal("分数:48", Txt(p, "MyRankingItem/PointTxt"));
    }

    [Fact]
    public void Placing_FitsOnlyOnFreeCells_RowsAndColumnsClearTogether_CombosShow()
    {
        Player p = Harness.Start();
        GamePlay g = Round(p);
        // Tapping a cell with no block chosen must place nothing.
        Assert.True(p.Tap("Cell_0_0"));   // no block chosen
        Assert.False(g.IsFilled(0, 0));

        Offer(g, 7, 7, 3);
        // The 5-wide block at column 4 would need columns 4 to 8, one past the last column.
        Assert.False(g.Place(0, 7, 4));   // past the edge
        Assert.True(g.Place(0, 6, 0));
        Assert.False(g.Place(0, 5, 0));   // already placed
        // At row 6 column 2 this block would cover cells the first block already holds in columns
        // 0 to 4.
        Assert.False(g.Place(1, 6, 2));   // overlaps
        Assert.True(g.Place(1, 7, 0));
        Assert.True(g.Place(2, 7, 5));    // row 7 clears
        Assert.False(p.Find("continuousTra").activeSelf);
        Offer(g, 3, 0, 0);
        Assert.True(g.Place(0, 6, 5));    // row 6 clears: two clears in a row
        Assert.True(p.Find("continuousTra").activeSelf);
        // The 16 placed cells are 5, 5 and 3 from the first three blocks plus 3 in row 6. The 16
        // cleared cells are rows 7 and 6.
        Assert.Equal(42, g.GetScore());   // 16 placed, 16 cleared, 10 for the combo

        Offer(g, 8, 2, 7);
        Assert.True(g.Place(0, 0, 0));
        Assert.True(g.Place(1, 5, 0));
        Assert.True(g.Place(2, 7, 1));
        Assert.All(g.Offered, b => Assert.NotNull(b));   // all three down: three new ones
        Offer(g, 1, 0, 0);
        Assert.True(g.Place(0, 7, 6));
        Assert.False(p.Find("multi_RowTra").activeSelf);
        // Row 7 already holds the 5-wide block at columns 1 to 5 and the pair at 6 and 7. The
        // blocks at rows 0 and 5 fill the rest of column 0. This single at the corner completes
        // both lines: 8 + 8 - 1 = 15 cells, so the cleared count goes from 16 to 31.
        Assert.True(g.Place(1, 7, 0));    // row 7 and column 0 at once, the corner counted once
        Assert.True(p.Find("multi_RowTra").activeSelf);
        Assert.Equal(31, g.curRomeBlockCount);
        // The added terms are the 15 cells placed since the last check plus 30 for the 15 cleared
        // ones: 42 + 15 + 30 = 87.
        Assert.Equal(42 + 5 + 2 + 5 + 2 + 1 + 15 * 2, g.GetScore());
        Assert.False(g.IsFilled(0, 0) || g.IsFilled(7, 7));
    }

    [Fact]
    public void Props_RotateTheChosenBlock_RefreshTheThree_OnlyWhileAnyLeft()
    {
        Player p = Harness.Start();
        GamePlay g = Round(p);
        // One of each prop lets the test watch the count reach zero and then see the next use
        // refused.
        Info.RotatePropCount = 1;
        Info.RefreshPropCount = 1;
        Assert.True(p.Tap("RotateBtn"));
        // Rotating with no block chosen shows a notice and spends nothing.
        Assert.Equal("请先选中一个方块", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        Assert.Equal(1, Info.RotatePropCount);
        // Waiting lets the auto-closing notice go, so the next text read comes from a new dialog.
        p.Wait(2);

        g.Offered[0] = new BlockData(11);   // ##/#.
        Assert.True(p.Tap("Block0"));
        Assert.True(p.Tap("RotateBtn"));
        // The leading ">" marks the chosen block. One rotation turns "##/#." into "##/.#".
        Assert.Equal(">##/.#", Txt(p, "Block0"));
        Assert.Equal((0, 1), (Info.RotatePropCount, g.UseRotateCount));
        Assert.True(p.Tap("RotateBtn"));
        Assert.Equal("旋转道具不足", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        // The refused rotation leaves the block's shape as it was.
        Assert.Equal("##/.#", g.Offered[0].ToString());
        p.Wait(2);

        // Emptying two slots shows that a refresh fills all three again.
        g.Offered[1] = g.Offered[2] = null;
        Assert.True(p.Tap("RefreshBtn"));
        Assert.All(g.Offered, b => Assert.NotNull(b));
        // Refresh also clears the selection, so Selected is back to -1.
        Assert.Equal((-1, 0, 1), (g.Selected, Info.RefreshPropCount, g.UseRefreshCount));
        Assert.Equal("刷新(0)", Txt(p, "RefreshBtn"));
        Assert.True(p.Tap("RefreshBtn"));
        Assert.Equal("刷新道具不足", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        Assert.Equal(1, g.UseRefreshCount);
    }

    [Fact]
    public void Stuck_OneFreeReviveThenTwoByAd_ThenTheRoundEnds()
    {
        Player p = Harness.Start();
        GamePlay g = Round(p);
        Checker(g);
        // The first revive of a round is free, and its button shows the one left.
        Assert.Equal("免费复活(1)", Txt(p, "ReviveBtn"));
        Assert.True(p.Tap("ReviveBtn"));
        Assert.False(p.Find("RevivePanel").activeSelf);
        // A revive empties the middle rows and columns and keeps the edges, so Checker has freed
        // cells to fill again.
        Assert.False(g.IsFilled(2, 2) || g.IsFilled(7, 3) || g.IsFilled(3, 7));   // middle rows and columns emptied
        Assert.True(g.IsFilled(0, 0) && g.IsFilled(7, 7));
        // Each ad revive needs a freshly stuck board, and the button counts down 2 and then 1.
        foreach (int left in new[] { 2, 1 })
        {
            Checker(g);
            Assert.Equal("看视频复活(" + left + ")", Txt(p, "ReviveBtn"));
            Assert.True(p.Tap("ReviveBtn"));
            p.Wait(1);   // the ad plays and the server accepts its code
            Assert.False(p.Find("RevivePanel").activeSelf);
        }
        Assert.Equal(3, g.UseReviveCount);
        // With all three revives used, getting stuck again goes straight to the settlement with no
        // revive panel, and the game log records 3.
        Checker(g);
        p.Wait(1);
        Assert.False(p.Find("RevivePanel").activeSelf);
        Assert.True(p.Find("GameOver_New").activeSelf);
        Assert.Equal("3", Me.GameLogs.Last()["UseReviveCount"]);
    }

    [Fact]
    public void Settlement_ScoreReplyAfterTheRoundClosed_DoubleByAd()
    {
        Player p = Harness.Start();
        // Under review the settlement closes at once, before the score's reply lands.
        Info.IsExamine = true;
        GamePlay g = Round(p);
        Checker(g);
        Assert.True(p.Tap("GiveUpBtn"));
        // Closes while the score is still in flight. One frame later the round is already gone.
        Assert.True(p.Tap("Bg/CloseBtn"));
        EngineHost.Frame(Player.Step);
        Assert.Null(p.Find("GamePlay"));
        p.Wait(1);
        // The late reply still saves the best score: 32 singles from Checker on an empty board
        // give 32.
        Assert.Equal(32, PlayerPrefs.GetInt("BestScore"));

        Info.IsExamine = false;
        g = Round(p);
        Offer(g, 7, 3, 0);
        // A 5-wide and a 3-wide block fill row 7, and its 8 cells at 5 red each make 40.
        Assert.True(g.Place(0, 7, 0) && g.Place(1, 7, 5));   // a row: 40 red
        Checker(g);
        int red = Me.Red;
        Assert.True(p.Tap("GiveUpBtn"));
        p.Wait(1);
        // Giving up credits the round's 40 at once.
        Assert.Equal(red + 40, Me.Red);
        Assert.True(p.Tap("Bg/DoubleClaim"));
        p.Wait(0.1f);
        Assert.Equal("领取80红包币", Txt(p, "btn_DoubleReceive/Text"));
        Assert.True(p.Tap("btn_DoubleReceive"));
        p.Wait(2);
        // Measured from the balance before giving up, the expected rise is 40 + 40 + 80 = 160.
        Assert.Equal(red + 40 + 40 + 80, Me.Red);
        Assert.True(p.Find("UIManager").activeSelf);
        Assert.Null(p.Find("GamePlay"));
    }
}
