/*
 * Holds one Pokemon's before and after values for the battle result screen, and derives the level,
 * exp and bar-fill flags from them.
 */
using System.Collections.Generic;

/// <summary>
/// 结算界面一只精灵的等级和经验变化
/// </summary>
public class UIInfo
{
    public int pkmId;
    public string pokemonName;
    public string iconName;
    public int oldLevel;
    public int newLevel;
    public int oldHealth;
    public int newHealth;
    public int oldExp;
    public int curExp;
    public int expMaxOld;
    public int expMax;
    public List<ExpInfo> expInfos = new List<ExpInfo>();
    public PokemonAbility abilitiesUp;
    public bool doubleAbilitiesUp;
    public bool doubleExpUp;
    public bool isMaxStruggling;

    public bool LevelUped()
    {
        return newLevel > oldLevel;
    }

    public bool ExpUped()
    {
        // A level-up counts as an exp gain even when curExp equals oldExp.
        return LevelUped() || curExp != oldExp;
    }

    public float ExpRate()
    {
        // A non-positive expMax gives a full bar; for example, curExp 30 and expMax 120 give 0.25.
        return expMax <= 0 ? 1f : 1f * curExp / expMax;
    }
}
