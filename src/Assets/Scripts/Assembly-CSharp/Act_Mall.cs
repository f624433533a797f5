// The activity mall; its goods are paid in one of these currencies.
public class Act_Mall
{
	public enum ActMall_PayType
	{
		Gold,
		Diamond,
		Game_Exchang_ticket,
		ST_fragment
	}
}
