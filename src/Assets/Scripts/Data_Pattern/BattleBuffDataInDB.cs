/*
 * One buff's table row as BattleBuffDataMgr stores it. Clone gives the copy its own toCancel,
 * toCover and iconNames lists, so editing them leaves the table row unchanged. The other fields
 * are copied by MemberwiseClone.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// buff表的一行: 持续回合, 各部分的触发时机, 互斥与覆盖, 血条下的图标
/// </summary>
[Serializable]
public class BattleBuffDataInDB
{
    public int hashId;
    public BattleBuff.Attach attachType;
    public BattlePhase affectTrigger = BattlePhase.AfterAttach;
    public BattlePhase tickTrigger = BattlePhase.AfterAttach;
    public BattlePhase endTrigger = BattlePhase.AfterAttach;
    public int lifeTime;
    public List<int> toCancel = new List<int>();
    public List<int> toCover = new List<int>();
    public List<string> iconNames = new List<string>();

    public BattleBuffDataInDB Clone()
    {
        BattleBuffDataInDB d = (BattleBuffDataInDB)MemberwiseClone();
        d.toCancel = new List<int>(toCancel);
        d.toCover = new List<int>(toCover);
        d.iconNames = new List<string>(iconNames);
        return d;
    }
}
