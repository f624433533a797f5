// The currency a lottery box is paid with.
public enum LotteryPayType
{
    Gold, Diamond
}
