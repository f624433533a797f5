using System;

/// <summary> 击败精灵时的掉落: 奖励id (MissionManager 的奖励表), 数量, 几率(%) </summary>
[Serializable]
public class PMFallAward
{
    public int pkmId;
    public int awardId;
    public int amount;
    public int odds;
}
