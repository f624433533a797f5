// While a fight is being looked for, walking in grass starts no wild battle.
public static class FightSearch
{
	public static bool waiting;
}
