/*
 * Runs one block-placing round. Awake registers the static Instance and wires every cell, block
 * and prop button, then Begin resets the round and deals. A placement flows through Place,
 * ClearLines, the score and red update, AfterPlace, a redeal once all three offers are used, Draw,
 * and finally CheckStuck. A stuck board leads to the revive panel or to GameOver. The virtual
 * hooks Begin, Deal, Hint, AllowPlace, OnSelected, AfterPlace and OnStuck let a derived round
 * steer play. Prop counts live on PersonalInfo, and the round's red is stored through
 * UIToolsTip.SetString.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One round on the "UIScreens/GamePlay" screen: an 8x8 grid and three offered blocks. Tap a block
/// ("Blocks/Block0..2"), then a cell ("Grid/Cell_r_c") for its top-left corner. Full rows and
/// columns clear; the cleared cells are the round's count and red. When no offered block fits,
/// the round's revives clear room; with none left GameOverPanel_New settles the round.
/// </summary>
public class GamePlay : MonoBehaviour
{
    /// <summary>
    /// Kept after the round is destroyed, as Unity keeps it: a score reply landing after the
    /// settlement closed still sets BestScore on it.
    /// </summary>
    public static GamePlay Instance;
    public const int Size = 8;

    public float startTime;
    /// <summary>
    /// Cells cleared this round; each pays the "Squareelimination" red.
    /// </summary>
    public int curRomeBlockCount;
    public int UseRotateCount;
    public int UseRefreshCount;
    public int UseReviveCount;
    public int PlaceCount;
    public int BestScore;
    public Text LevelTxt;
    public Image ExpBar;

    /// <summary>
    /// A null slot is a block already used. Selected is a slot index, or -1 when no block is
    /// chosen.
    /// </summary>
    public BlockData[] Offered = new BlockData[3];
    public int Selected = -1;

    /// <summary>
    /// grid[r, c] is true for a filled cell, indexed the same way as the button "Grid/Cell_r_c".
    /// </summary>
    protected bool[,] grid = new bool[Size, Size];
    protected int score;
    protected int combo;
    protected bool isOver;
    /// <summary>
    /// These count down from the ResurrectionNum and ADResurrectionNum constants, which default to
    /// 1 and 3 when missing.
    /// </summary>
    protected int freeRevive;
    protected int adRevive;

    private Text scoreTxt, bestTxt, rotateTxt, refreshTxt, reviveTxt, reviveBtnTxt;
    protected Button rotateBtn, refreshBtn;
    private Button[] blockBtns = new Button[3];
    private Text[] blockTxts = new Text[3];
    private Text[,] cellTxts = new Text[Size, Size];
    protected GameObject revivePanel;

    public int GetScore()
    {
        return score;
    }

    public bool IsFilled(int r, int c)
    {
        return grid[r, c];
    }

    protected virtual void Awake()
    {
        Instance = this;
        // Find must run before Begin, because UpdateLevel and Draw write into the texts that Find
        // looks up.
        Find();
        Begin();
    }

    private Button Btn(string path, UnityEngine.Events.UnityAction action)
    {
        Button btn = transform.Find(path).GetComponent<Button>();
        btn.onClick.AddListener(action);
        return btn;
    }

    private void Find()
    {
        LevelTxt = transform.Find("LevelTxt").GetComponent<Text>();
        ExpBar = transform.Find("ExpBar").GetComponent<Image>();
        scoreTxt = transform.Find("ScoreTxt").GetComponent<Text>();
        bestTxt = transform.Find("BestTxt").GetComponent<Text>();
        for (int r = 0; r < Size; r++)
        {
            for (int c = 0; c < Size; c++)
            {
                // row and col copy the loop variables, so each listener keeps its own cell. The
                // Text sits on the same object as the button.
                int row = r, col = c;
                cellTxts[r, c] = Btn("Grid/Cell_" + r + "_" + c, () => OnClickCell(row, col)).GetComponent<Text>();
            }
        }
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            blockBtns[i] = Btn("Blocks/Block" + i, () => OnClickBlock(index));
            blockTxts[i] = blockBtns[i].GetComponent<Text>();
        }
        rotateBtn = Btn("RotateBtn", OnClickRotate);
        rotateTxt = rotateBtn.GetComponent<Text>();
        refreshBtn = Btn("RefreshBtn", OnClickRefresh);
        refreshTxt = refreshBtn.GetComponent<Text>();
        revivePanel = transform.Find("RevivePanel").gameObject;
        reviveTxt = transform.Find("RevivePanel/Text").GetComponent<Text>();
        reviveBtnTxt = Btn("RevivePanel/ReviveBtn", OnClickRevive).GetComponent<Text>();
        // Giving up ends the round at once through GameOver.
        Btn("RevivePanel/GiveUpBtn", GameOver).GetComponent<Text>().text = "放弃";
        revivePanel.SetActive(false);
    }

    /// <summary>
    /// Starts the round: empty grid, no red yet, this round's revives, three new blocks.
    /// </summary>
    protected virtual void Begin()
    {
        startTime = Time.time;
        // The best score starts from PlayerPrefs. Place raises BestScore only on this object.
        BestScore = PlayerPrefs.GetInt("BestScore", 0);
        // Stores 0 in RedPerGame, so the new round starts with no red.
        UIToolsTip.SetString(0, out HNSingleton<PersonalInfo>.Instance.RedPerGame);
        freeRevive = Constant("ResurrectionNum", 1);
        adRevive = Constant("ADResurrectionNum", 3);
        UpdateLevel();
        Deal();
        Draw();
    }

    protected static int Constant(string name, int def)
    {
        // A missing config, list or matching entry all give the default.
        SystemConstantData data = HNSingleton<PersonalInfo>.Instance.gameConfig?.SystemConstantList?.Find(d => d.constant == name);
        return data != null ? data.value1 : def;
    }

    private void UpdateLevel()
    {
        LevelTxt.text = "等级：" + HNSingleton<PersonalInfo>.Instance.Level.ToString();
        float exp = HNSingleton<PersonalInfo>.Instance.gameConfig?.SystemLevelList?.Find(d => d.Level == HNSingleton<PersonalInfo>.Instance.Level)?.UpgradeCosts ?? 0;
        // The fill is curExp over the current level's UpgradeCosts; for example, 30 of 120 fills a
        // quarter. If no cost is found, the bar stays empty rather than dividing by zero.
        ExpBar.fillAmount = exp > 0 ? UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.curExp) / exp : 0;
    }

    /// <summary>
    /// Offers three new blocks.
    /// </summary>
    protected virtual void Deal()
    {
        for (int i = 0; i < 3; i++)
        {
            Offered[i] = BlockData.Random();
        }
        Selected = -1;
    }

    /// <summary>
    /// Cells the guided round marks as the place to put its block.
    /// </summary>
    protected virtual bool Hint(int r, int c)
    {
        return false;
    }

    protected virtual bool AllowPlace(int index, int r, int c)
    {
        return true;
    }

    protected virtual void OnSelected()
    {
    }

    protected virtual void AfterPlace()
    {
    }

    protected void Draw()
    {
        for (int r = 0; r < Size; r++)
        {
            for (int c = 0; c < Size; c++)
            {
                // A filled cell shows ■, a hinted empty cell □, and any other empty cell ·.
                cellTxts[r, c].text = grid[r, c] ? "■" : Hint(r, c) ? "□" : "·";
            }
        }
        for (int i = 0; i < 3; i++)
        {
            // A used slot shows "-" and is disabled. The chosen block is prefixed with ">".
            blockTxts[i].text = Offered[i] == null ? "-" : (i == Selected ? ">" : "") + Offered[i];
            blockBtns[i].interactable = Offered[i] != null;
        }
        scoreTxt.text = "分数：" + score;
        bestTxt.text = "最高：" + BestScore;
        rotateTxt.text = "旋转(" + HNSingleton<PersonalInfo>.Instance.RotatePropCount + ")";
        refreshTxt.text = "刷新(" + HNSingleton<PersonalInfo>.Instance.RefreshPropCount + ")";
    }

    private void OnClickBlock(int index)
    {
        if (isOver || Offered[index] == null)
        {
            return;
        }
        Selected = index;
        OnSelected();
        Draw();
    }

    private void OnClickCell(int r, int c)
    {
        // A cell tap does nothing until a block is chosen. The tapped cell takes the shape's
        // top-left corner, even when that corner of the shape is empty.
        if (Selected >= 0)
        {
            Place(Selected, r, c);
        }
    }

    public bool CanPlace(BlockData block, int r, int c)
    {
        // Bounds are checked first, so the overlap loop never indexes outside grid. Only the
        // shape's filled cells are tested, so its empty corners may lie over filled cells.
        if (r < 0 || c < 0 || r + block.Rows > Size || c + block.Cols > Size)
        {
            return false;
        }
        for (int y = 0; y < block.Rows; y++)
        {
            for (int x = 0; x < block.Cols; x++)
            {
                if (block.cells[y, x] && grid[r + y, c + x])
                {
                    return false;
                }
            }
        }
        return true;
    }

    private bool Fits(BlockData block)
    {
        for (int r = 0; r < Size; r++)
        {
            for (int c = 0; c < Size; c++)
            {
                // Fits tries all 64 top-left positions, in the block's current orientation only.
                if (CanPlace(block, r, c)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Puts offered block index with its top-left corner on cell (r, c); false when it does not
    /// fit there.
    /// </summary>
    public bool Place(int index, int r, int c)
    {
        BlockData block = Offered[index];
        // AllowPlace runs only after CanPlace, so a derived round sees only placements that fit. A
        // refused placement keeps the block selected.
        if (isOver || block == null || !CanPlace(block, r, c) || !AllowPlace(index, r, c))
        {
            return false;
        }
        for (int y = 0; y < block.Rows; y++)
        {
            for (int x = 0; x < block.Cols; x++)
            {
                if (block.cells[y, x]) grid[r + y, c + x] = true;
            }
        }
        Offered[index] = null;
        Selected = -1;
        PlaceCount++;
        // A placement scores a point per cell of the block. A clear then adds removed × lines,
        // plus 10 for each combo step past the first. For example, a 3-cell block that completes
        // one row on the second clear in a row scores 3 + 8×1 + 10 = 21.
        score += block.Count;

        int lines = ClearLines(out int removed);
        if (lines > 0)
        {
            combo++;
            curRomeBlockCount += removed;
            score += removed * lines + (combo - 1) * 10;
            // The red is recomputed from the round's total, not added to. For example, 24 cleared
            // cells at a Squareelimination of 5 store 120.
            UIToolsTip.SetString(curRomeBlockCount * Constant("Squareelimination", 0), out HNSingleton<PersonalInfo>.Instance.RedPerGame);
            if (lines >= 2) GreatAnim.Instance?.ShowMultiRow(lines);
            if (combo >= 2) GreatAnim.Instance?.ShowContinuous(combo);
        }
        else
        {
            // Any placement that clears nothing breaks the combo.
            combo = 0;
        }
        if (score > BestScore)
        {
            BestScore = score;
        }
        AfterPlace();
        if (Offered[0] == null && Offered[1] == null && Offered[2] == null)
        {
            // New blocks come only once all three are used. This happens before CheckStuck, so the
            // check judges the fresh offer.
            Deal();
        }
        Draw();
        CheckStuck();
        return true;
    }

    /// <summary>
    /// Empties every full row and column together; returns how many lines, and the cells emptied.
    /// </summary>
    private int ClearLines(out int removed)
    {
        List<int> rows = new List<int>();
        List<int> cols = new List<int>();
        for (int i = 0; i < Size; i++)
        {
            bool rowFull = true, colFull = true;
            for (int j = 0; j < Size; j++)
            {
                // One pass checks row i and column i together by swapping the indices.
                rowFull &= grid[i, j];
                colFull &= grid[j, i];
            }
            if (rowFull) rows.Add(i);
            if (colFull) cols.Add(i);
        }
        removed = 0;
        for (int r = 0; r < Size; r++)
        {
            for (int c = 0; c < Size; c++)
            {
                // A cell on both a full row and a full column is emptied and counted once. So one
                // row plus one column removes 15 cells and gives lines = 2.
                if (grid[r, c] && (rows.Contains(r) || cols.Contains(c)))
                {
                    grid[r, c] = false;
                    removed++;
                }
            }
        }
        return rows.Count + cols.Count;
    }

    /// <summary>
    /// Stuck when blocks are offered and none fits anywhere.
    /// </summary>
    protected void CheckStuck()
    {
        bool any = false;
        foreach (BlockData block in Offered)
        {
            // An empty slot is skipped, and one fitting block is enough to go on. An offer with
            // every slot empty is never stuck.
            if (block == null) continue;
            any = true;
            if (Fits(block)) return;
        }
        if (any)
        {
            OnStuck();
        }
    }

    /// <summary>
    /// Offers a revive while any is left (free ones first, then ad ones); else the round ends.
    /// </summary>
    protected virtual void OnStuck()
    {
        // With revives left, only the panel opens. Play stays frozen until a revive, a prop or
        // giving up.
        if (freeRevive <= 0 && adRevive <= 0)
        {
            GameOver();
            return;
        }
        reviveTxt.text = "没有位置放方块了，复活后清出空位继续游戏";
        // The button always spends free revives first. It shows the ad kind only once the free
        // ones are gone.
        reviveBtnTxt.text = freeRevive > 0 ? "免费复活(" + freeRevive + ")" : "看视频复活(" + adRevive + ")";
        revivePanel.SetActive(true);
        revivePanel.transform.SetAsLastSibling();
    }

    private void OnClickRevive()
    {
        if (isOver)
        {
            return;
        }
        if (freeRevive > 0)
        {
            freeRevive--;
            Revive();
            return;
        }
        // adType is set before the ad code is requested. If the video cannot play, only a wait
        // notice shows and the panel stays open for another try.
        HNSingleton<PersonalInfo>.Instance.adType = AdType.ResurrectionAd;
        ClientNET.Instance.RequestExpressRewardAd(AdType.ResurrectionAd, 0, data =>
        {
            if (data.result)
            {
                ADManager.Instance.ShowRewardVideo(OnReviveAdClosed,
                    () => UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "视频准备中, 请稍等片刻", null, ""));
            }
            else
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, data.msg, null, "");
            }
        });
    }

    /// <summary>
    /// The ad revive counts only once the server accepts the ad code.
    /// </summary>
    private void OnReviveAdClosed()
    {
        ClientNET.Instance.RequestCheckAD(HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas.code, data =>
        {
            if (data.result)
            {
                adRevive--;
                Revive();
            }
            else
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, data.msg, null, "");
            }
        });
    }

    /// <summary>
    /// Clears the middle four rows and columns, room for any shape.
    /// </summary>
    private void Revive()
    {
        UseReviveCount++;
        for (int r = 0; r < Size; r++)
        {
            for (int c = 0; c < Size; c++)
            {
                // Rows 2-5 and columns 2-5 are emptied end to end, leaving only the four 2x2
                // corners. Every shape in Shapes fits afterwards, so the following CheckStuck
                // passes.
                if ((r >= 2 && r <= 5) || (c >= 2 && c <= 5)) grid[r, c] = false;
            }
        }
        revivePanel.SetActive(false);
        Draw();
        CheckStuck();
    }

    protected void GameOver()
    {
        // Guards against a second settlement. For example, give-up may be tapped after a stuck
        // round has already ended.
        if (isOver)
        {
            return;
        }
        isOver = true;
        revivePanel.SetActive(false);
        Draw();
        GameOverPanel_New.Instance.Open();
    }

    /// <summary>
    /// Rotate prop: turns the chosen block a quarter.
    /// </summary>
    private void OnClickRotate()
    {
        if (isOver)
        {
            return;
        }
        if (Selected < 0)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "请先选中一个方块");
            return;
        }
        if (HNSingleton<PersonalInfo>.Instance.RotatePropCount <= 0)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "旋转道具不足");
            return;
        }
        HNSingleton<PersonalInfo>.Instance.RotatePropCount--;
        UseRotateCount++;
        // Rotate returns a new BlockData, so the slot is replaced. The revive panel is hidden
        // because the turned block may now fit; CheckStuck shows the panel again if it still does
        // not.
        Offered[Selected] = Offered[Selected].Rotate();
        revivePanel.SetActive(false);
        Draw();
        CheckStuck();
    }

    /// <summary>
    /// Refresh prop: three new blocks.
    /// </summary>
    private void OnClickRefresh()
    {
        if (isOver)
        {
            return;
        }
        if (HNSingleton<PersonalInfo>.Instance.RefreshPropCount <= 0)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "刷新道具不足");
            return;
        }
        HNSingleton<PersonalInfo>.Instance.RefreshPropCount--;
        UseRefreshCount++;
        // Deal also clears Selected, and the new offer is checked for room at once.
        Deal();
        revivePanel.SetActive(false);
        Draw();
        CheckStuck();
    }
}
