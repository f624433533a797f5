using System;

// A per-ball row of BattleDataMgr's capture tables: the ball (PokemonBall.Enums as int) and its value.
[Serializable]
public class SpecialBallParam
{
	public int index;

	public float param;
}
