/*
 * Turns a shape string from Shapes into a row-major grid of filled flags, and can count its cells,
 * turn it a quarter and write it back as text. The public constructor picks a shape by index, and
 * Random draws the index uniformly. Rotate builds a new instance through the private constructor,
 * which keeps the id but takes ready cells. So a turned block's id still names its unturned shape.
 */
using System.Text;

/// <summary>
/// A block's shape: filled cells of a small grid, written as rows joined by '/', '#' filled and
/// '.' empty, e.g. "##/#." for a small L.
/// </summary>
public class BlockData
{
    /// <summary>
    /// The shapes a round offers.
    /// </summary>
    public static readonly string[] Shapes =
    {
        "#", "##", "#/#", "###", "#/#/#", "####", "#/#/#/#", "#####", "#/#/#/#/#",
        "##/##", "###/###/###", "##/#.", "##/.#", "#./##", ".#/##",
        "###/#..", "###/..#", "#../###", "..#/###", "###/.#.", ".#./###", "##./.##", ".##/##."
    };

    public int id;
    public bool[,] cells;

    public int Rows { get { return cells.GetLength(0); } }
    public int Cols { get { return cells.GetLength(1); } }

    public BlockData(int _id)
    {
        id = _id;
        string[] rows = Shapes[_id].Split('/');
        // The width comes from the first row, so every row of a shape must be that long. For
        // example, "##/#." gives a 2x2 grid whose cell [1,1] is empty.
        cells = new bool[rows.Length, rows[0].Length];
        for (int r = 0; r < rows.Length; r++)
        {
            for (int c = 0; c < rows[r].Length; c++)
            {
                cells[r, c] = rows[r][c] == '#';
            }
        }
    }

    private BlockData(int _id, bool[,] _cells)
    {
        id = _id;
        cells = _cells;
    }

    public static BlockData Random()
    {
        return new BlockData(UnityEngine.Random.Range(0, Shapes.Length));
    }

    public int Count
    {
        get
        {
            int n = 0;
            foreach (bool b in cells)
            {
                if (b) n++;
            }
            return n;
        }
    }

    /// <summary>
    /// A copy turned a quarter clockwise.
    /// </summary>
    public BlockData Rotate()
    {
        bool[,] turned = new bool[Cols, Rows];
        for (int r = 0; r < Rows; r++)
        {
            for (int c = 0; c < Cols; c++)
            {
                // Row r becomes column Rows-1-r. For example, "###/#.." (2x3) turns into the 3x2
                // shape "##/.#/.#".
                turned[c, Rows - 1 - r] = cells[r, c];
            }
        }
        return new BlockData(id, turned);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        for (int r = 0; r < Rows; r++)
        {
            if (r > 0) sb.Append('/');
            for (int c = 0; c < Cols; c++)
            {
                // This writes the same row/'/' form the constructor reads, so a turned block
                // prints its new shape.
                sb.Append(cells[r, c] ? '#' : '.');
            }
        }
        return sb.ToString();
    }
}
