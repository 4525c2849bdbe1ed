/// <summary>
/// The first-login guide's sentences, by the order they are shown (see BeginnersGuideCtl).
/// </summary>
public static class GuideText
{
    public const string Text_1 = "欢迎你！我来带你熟悉一下玩法，点击任意位置继续。";
    public const string Text_2 = "把方块放进棋盘，填满一整行或一整列就会消除。消除的方块越多，红包越多，红包可以提现哦！";
    public const string Text_3 = "点击“开始游戏”，我们一起玩一局吧！";
    public const string Text_4 = "先点击下方的方块，选中它。";
    /// <summary>
    /// Text_5, Text_7 and Text_9 are what GamePlay_Dark writes into guide steps 3, 4 and 5 once the
    /// block for moves 0, 1 and 2 is selected; being constants, their values are compiled into that
    /// code.
    /// </summary>
    public const string Text_5 = "再点击棋盘上□的位置，把方块放进去，填满这一行！";
    public const string Text_6 = "消除成功！再选中这个竖着的方块。";
    public const string Text_7 = "放到□的位置，一整列填满也能消除！";
    public const string Text_8 = "最后一个，选中这个正方形方块。";
    public const string Text_9 = "放到□的位置，一次消除两行，奖励更多！";
    public const string Text_10 = "太厉害了！连续消除还有连击加分，点击继续。";
    public const string Text_11 = "哎呀，这个方块放不下了！没有地方放方块时，这一局就结束了，点击查看结算。";
}
