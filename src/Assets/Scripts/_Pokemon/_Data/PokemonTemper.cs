/*
 * Holds a temper (nature) record: localization keys and per-stat multipliers that default to 1.
 * Enums lists 25 tempers in five rows of five, matching the 0 to 24 range drawn in RandomPokemon.
 */
using System;

[Serializable]
public class PokemonTemper
{
    public enum Enums
    {
        HARDY,
        LONELY,
        BRAVE,
        ADAMANT,
        NAUGHTY,

        BOLD,
        DOCILE,
        RELAXED,
        IMPISH,
        LAX,

        TIMID,
        HASTY,
        SERIOUS,
        JOLLY,
        NAIVE,

        MODEST,
        MILD,
        QUIET,
        BASHFUL,
        RASH,

        CALM,
        GENTIE,
        SASSY,
        CAREFUL,
        QUIRKY,
    }
    public string nameKey;
    public string descKey;
    public float attack = 1;
    public float defence = 1;
    public float specificAttack = 1;
    public float specificDefence = 1;
    public float speed = 1;

    public string GetName()
    {
        return Localization.Get(nameKey);
    }
    public string GetDesc()
    {
        return Localization.Get(descKey);
    }
    public int GetRecommendAbIndex()
    {
        // The first stat above 1 wins, checked in the order attack, defence, special attack,
        // special defence, speed, giving 1 to 5. For example, defence 1.1 with speed 1.1 returns
        // 2, and a temper with no boost returns 0.
        if(attack > 1)
        return 1;
        if(defence > 1)
        return 2;
        if(specificAttack > 1)
        return 3;
        if(specificDefence > 1)
        return 4;
        if(speed > 1)
        return 5;
        return 0;
    }
}
