using UnityEngine;

/// <summary>
/// The first-login guided round on "UIScreens/GamePlay_Dark": a prepared board and three prepared
/// moves (a row, a column, then two rows at once), each shown by a guide step and marked with □.
/// Then a 3x3 block that fits nowhere ends it (guide step 8) and GameOverPanel_New settles it,
/// reading GamePlay.Instance, which is this round.
/// </summary>
public class GamePlay_Dark : GamePlay
{
    private static GamePlay_Dark instance;

    public static new GamePlay_Dark Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UIScreens/GamePlay_Dark", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<GamePlay_Dark>();
            }
            return instance;
        }
    }

    private static readonly string[] Board =
    {
        "#.#.####",
        "##.###.#",
        "####.###",
        "#.######",
        "#.######",
        ".####.##",
        ".#####..",
        "###..###",
    };

    /// <summary>
    /// Each move: the shape's index in BlockData.Shapes and the cell for its top-left corner.
    /// </summary>
    private static readonly int[][] Moves =
    {
        new[] { 1, 7, 3 },   // "##" completes row 7
        new[] { 4, 5, 0 },   // "#/#/#" completes column 0
        new[] { 9, 3, 0 },   // "##/##" completes rows 3 and 4
    };
    private const int LastShape = 10;   // "###/###/###": no room left for it
    private static readonly string[] PlaceTexts = { GuideText.Text_5, GuideText.Text_7, GuideText.Text_9 };

    private int move;

    /// <summary>
    /// The board waits for Open.
    /// </summary>
    protected override void Begin()
    {
    }

    public void Open()
    {
        gameObject.SetActive(true);
        transform.SetAsFirstSibling();
        rotateBtn.gameObject.SetActive(false);
        refreshBtn.gameObject.SetActive(false);
        base.Begin();
        for (int r = 0; r < Size; r++)
        {
            for (int c = 0; c < Size; c++)
            {
                grid[r, c] = Board[r][c] == '#';
            }
        }
        Draw();
        BeginnersGuideCtl.Instance.ShowGuide(3);
        Point();
    }

    /// <summary>
    /// Offers the current move's block in the middle slot.
    /// </summary>
    protected override void Deal()
    {
        Offered[0] = Offered[1] = Offered[2] = null;
        if (move < Moves.Length)
        {
            Offered[1] = new BlockData(Moves[move][0]);
        }
        Selected = -1;
    }

    protected override bool Hint(int r, int c)
    {
        BlockData block = Offered[1];
        if (move >= Moves.Length || block == null)
        {
            return false;
        }
        int y = r - Moves[move][1], x = c - Moves[move][2];
        return y >= 0 && x >= 0 && y < block.Rows && x < block.Cols && block.cells[y, x];
    }

    protected override bool AllowPlace(int index, int r, int c)
    {
        return move < Moves.Length && r == Moves[move][1] && c == Moves[move][2];
    }

    protected override void OnSelected()
    {
        if (move >= Moves.Length)
        {
            return;
        }
        BeginnersGuideCtl.Instance.SetText(3 + move, PlaceTexts[move]);
        Point();
    }

    protected override void AfterPlace()
    {
        BeginnersGuideCtl.Instance.CloseGuide(3 + move);
        move++;
        Deal();
        BeginnersGuideCtl.Instance.ShowGuide(move < Moves.Length ? 3 + move : 6);
        Point();
    }

    /// <summary>
    /// Highlights the offered block, and once it is chosen, the cell to tap.
    /// </summary>
    private void Point()
    {
        if (move >= Moves.Length)
        {
            return;
        }
        RectTransform cell = Selected < 0 ? null : transform.Find("Grid/Cell_" + Moves[move][1] + "_" + Moves[move][2]).GetComponent<RectTransform>();
        BeginnersGuideCtl.Instance.Point(transform.Find("Blocks/Block1").GetComponent<RectTransform>(), cell);
    }

    /// <summary>
    /// Step 6 tapped: offers the block that fits nowhere.
    /// </summary>
    public void Finish()
    {
        Offered[1] = new BlockData(LastShape);
        Draw();
        CheckStuck();
    }

    /// <summary>
    /// The guided round's end closes what is left of the guide (step 7 on the settlement panel).
    /// </summary>
    private void OnDestroy()
    {
        BeginnersGuideCtl.End();
    }

    /// <summary>
    /// No revive here: step 8 says the round is lost, and tapping it settles the round.
    /// </summary>
    protected override void OnStuck()
    {
        GameObject guide = BeginnersGuideCtl.Instance.ShowGuide(8);
        guide.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(GameOver);
    }
}
