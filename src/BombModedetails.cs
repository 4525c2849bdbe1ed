/// <summary>
/// Pairs a BlockData with an integer counter, both set by the constructor.
/// </summary>
public class BombModedetails
{
    public BlockData block;
    public int counter;

    public BombModedetails(BlockData _block, int _counter)
    {
        block = _block;
        counter = _counter;
    }
}
