/*
 * Holds a battler's stat-stage offsets, one int per stat, and resets, adds and turns them into
 * icon names. GetAbnAnims fixes the index order ATK, DEF, SATK, SDEF, SPE, DEX, CRI, and
 * ResetModifyRanks and iconNames follow that order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 能力等级 (stat stages: attack, defence, s.attack, s.defence, speed, hit, critical)
/// </summary>
[Serializable]
public class ModifyRanks
{
    public int ATK;
    public int DEF;
    public int SATK;
    public int SDEF;
    public int SPE;
    public int DEX;
    public int CRI;
    /// <summary> false时能力等级不能被降低 </summary>
    public bool canSubValue = true;

    /// <summary>
    /// Parallel to the GetAbnAnims order, so both must keep the same length and order.
    /// </summary>
    static readonly string[] iconNames = { "rank_atk", "rank_def", "rank_satk", "rank_sdef", "rank_spe", "rank_dex", "rank_cri" };

    public int[] GetAbnAnims()
    {
        return new int[] { ATK, DEF, SATK, SDEF, SPE, DEX, CRI };
    }

    public static void ResetModifyRanks(ModifyRanks mr, int index)
    {
        // An index outside 0..6 matches no case and changes nothing.
        switch (index)
        {
            case 0: mr.ATK = 0; break;
            case 1: mr.DEF = 0; break;
            case 2: mr.SATK = 0; break;
            case 3: mr.SDEF = 0; break;
            case 4: mr.SPE = 0; break;
            case 5: mr.DEX = 0; break;
            case 6: mr.CRI = 0; break;
        }
    }

    /// <summary>
    /// Adds each stage with no clamping and without reading canSubValue.
    /// </summary>
    public void AddValue(ModifyRanks mr)
    {
        ATK += mr.ATK;
        DEF += mr.DEF;
        SATK += mr.SATK;
        SDEF += mr.SDEF;
        SPE += mr.SPE;
        DEX += mr.DEX;
        CRI += mr.CRI;
    }

    public ModifyRanks Clone()
    {
        // A shallow copy; every instance field is a value type, so the clone changes
        // independently.
        return (ModifyRanks)MemberwiseClone();
    }

    /// <summary> 血条下的能力升降图标 </summary>
    public List<string> GetIcons()
    {
        List<string> icons = new List<string>();
        int[] v = GetAbnAnims();
        for (int i = 0; i < v.Length; i++)
        {
            // A stage of 0 adds no icon; for example, ATK 2 and SPE -1 give rank_atk_up and
            // rank_spe_down.
            if (v[i] != 0)
                icons.Add(iconNames[i] + (v[i] > 0 ? "_up" : "_down"));
        }
        return icons;
    }
}
