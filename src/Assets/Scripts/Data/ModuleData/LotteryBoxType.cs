// The kind of a lottery box (Lottery_box.box_type); no member is named by the code.
public enum LotteryBoxType
{
}
