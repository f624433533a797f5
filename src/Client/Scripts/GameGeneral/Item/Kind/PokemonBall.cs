public class PokemonBall : Item
{
	// the value indexes BattleDataMgr's per-ball tables
	public enum Enums
	{
		Normal,
		Good,
		High,
		Diamond,
		Dream,
		Rainbow,
		Eternal,
		Fate,
		Hunt,
		Overawe
	}

	public Enums type;
}
