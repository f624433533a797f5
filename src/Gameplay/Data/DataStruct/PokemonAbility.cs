/*
 * Holds a creature's six stats and the caps used when effort points are handed out. Stats can be
 * read or written by enum or by index, summed, scaled into a new instance or copied. AddStruggling
 * spends incoming points against the 255 per-stat and 510 total limits. It uses Total and
 * CanAllowStrugglingPoints to track how much is left.
 */
using System;
using UnityEngine;

/// <summary>
/// 精灵的能力值。每个能力值都先使用整数来精确计算，最后使用进位、舍去等方式转为显示在游戏里的值
/// </summary>
[Serializable]
public class PokemonAbility
{
    /// <summary>
    /// 个体属性最大值上限
    /// </summary>
    public const int RacialMax = 999999;

    /// <summary>
    /// 单个努力属性最大值上限
    /// </summary>
    public const int StrugglingMax = 255;

    /// <summary>
    /// 单个个体属性最大值上限
    /// </summary>
    public const int IndividualMax = 31;

    /// <summary>
    /// 总努力值上限
    /// </summary>
    public const int StrugglingTotalMax = 510;

    /// <summary>
    /// 体力
    /// </summary>
    public int health;

    /// <summary>
    /// 攻击
    /// </summary>
    public int attack;

    /// <summary>
    /// 防御
    /// </summary>
    public int defence;

    /// <summary>
    /// 特攻
    /// </summary>
    public int specificAttack;

    /// <summary>
    /// 特防
    /// </summary>
    public int specificDefence;

    /// <summary>
    /// 速度
    /// </summary>
    public int speed;

    /// <summary>
    /// A null reference and a set of six zero stats both count as empty, so callers can test for
    /// "no values" in one call.
    /// </summary>
    public static bool IsEmptyOrNull(PokemonAbility pa)
    {
        if (pa == null)
        {
            return true;
        }
        if (pa.health == 0 &&
            pa.attack == 0 &&
            pa.defence == 0 &&
            pa.specificAttack == 0 &&
            pa.specificDefence == 0 &&
            pa.speed == 0)
        {
            return true;
        }
        return false;
    }

    #region Get Set
    /// <summary>
    /// The index is cast straight to Abilities, so it follows the enum's numeric values. A value
    /// matching none of the six cases returns 0.
    /// </summary>
    public int GetAbilityParam(int index)
    {
        return GetAbilityParam((Abilities)index);
    }

    public int GetAbilityParam(Abilities abilities)
    {
        switch (abilities)
        {
            case Abilities.Health:          return health;
            case Abilities.Attack:          return attack;
            case Abilities.Defence:         return defence;
            case Abilities.SpecificAttack:  return specificAttack;
            case Abilities.SpecificDefence: return specificDefence;
            case Abilities.Speed:           return speed;
        }
        return 0;
    }

    /// <summary>
    /// As with the getter, an index or enum value outside the six cases is ignored and nothing
    /// changes.
    /// </summary>
    public void SetAbilityParam(int index, int val)
    {
        SetAbilityParam((Abilities)index, val);
    }

    public void SetAbilityParam(Abilities abilities, int val)
    {
        switch (abilities)
        {
            case Abilities.Health:          health = val; break;
            case Abilities.Attack:          attack = val; break;
            case Abilities.Defence:         defence = val; break;
            case Abilities.SpecificAttack:  specificAttack = val; break;
            case Abilities.SpecificDefence: specificDefence = val; break;
            case Abilities.Speed:           speed = val; break;
        }
    }
    #endregion

    /// <summary>
    /// 总努力值
    /// </summary>
    public int Total()
    {
        return health + attack + defence + specificAttack + specificDefence + speed;
    }

    /// <summary>
    /// 还剩多少努力值可以分配
    /// </summary>
    public int CanAllowStrugglingPoints()
    {
        int total = Total();
        // The result is never negative. If the stats already sum to 510 or more (for example 520),
        // it returns 0 instead of -10.
        return total >= StrugglingTotalMax ? 0 : StrugglingTotalMax - total;
    }

    /// <summary>
    /// 分配努力值，不超过单项上限与总量上限
    /// </summary>
    public void AddStruggling(PokemonAbility pa)
    {
        // Points are added in a fixed order (health, attack, defence, special attack, special
        // defence, speed). Earlier stats take from the shared budget first, and the method stops
        // as soon as nothing is left.
        int canAllow = CanAllowStrugglingPoints();
        if (canAllow == 0)
        {
            return;
        }
        // Each gain is clamped to at least 0 and at most the smaller of the remaining total and
        // the room under the 255 cap. Example: health 250, total 500 and pa.health 20 give
        // canAllow 10 and room 5, so health rises by 5 to 255. A negative value in pa adds
        // nothing.
        health += Mathf.Clamp(pa.health, 0, Mathf.Min(canAllow, StrugglingMax - health));
        // The remaining budget is recomputed after every stat because the previous addition used
        // part of the 510 total. Without this, later stats could push the sum past the limit.
        canAllow = CanAllowStrugglingPoints();
        if (canAllow == 0)
        {
            return;
        }
        attack += Mathf.Clamp(pa.attack, 0, Mathf.Min(canAllow, StrugglingMax - attack));
        canAllow = CanAllowStrugglingPoints();
        if (canAllow == 0)
        {
            return;
        }
        defence += Mathf.Clamp(pa.defence, 0, Mathf.Min(canAllow, StrugglingMax - defence));
        canAllow = CanAllowStrugglingPoints();
        if (canAllow == 0)
        {
            return;
        }
        specificAttack += Mathf.Clamp(pa.specificAttack, 0, Mathf.Min(canAllow, StrugglingMax - specificAttack));
        canAllow = CanAllowStrugglingPoints();
        if (canAllow == 0)
        {
            return;
        }
        specificDefence += Mathf.Clamp(pa.specificDefence, 0, Mathf.Min(canAllow, StrugglingMax - specificDefence));
        canAllow = CanAllowStrugglingPoints();
        if (canAllow == 0)
        {
            return;
        }
        speed += Mathf.Clamp(pa.speed, 0, Mathf.Min(canAllow, StrugglingMax - speed));
    }

    /// <summary>
    /// Returns a new instance and leaves this one unchanged. Each stat is multiplied and rounded
    /// with Mathf.RoundToInt, so health 20 at scale 0.33 gives 6.6, which becomes 7.
    /// </summary>
    public PokemonAbility Scale(float scale)
    {
        return new PokemonAbility()
        {
            health = Mathf.RoundToInt(health * scale),
            attack = Mathf.RoundToInt(attack * scale),
            defence = Mathf.RoundToInt(defence * scale),
            specificAttack = Mathf.RoundToInt(specificAttack * scale),
            specificDefence = Mathf.RoundToInt(specificDefence * scale),
            speed = Mathf.RoundToInt(speed * scale),
        };
    }

    /// <summary>
    /// Field-by-field copy, so later changes to the clone (for example AddStruggling) leave the
    /// source untouched.
    /// </summary>
    public PokemonAbility Clone()
    {
        return new PokemonAbility()
        {
            health = health,
            attack = attack,
            defence = defence,
            specificAttack = specificAttack,
            specificDefence = specificDefence,
            speed = speed,
        };
    }
}
