/// <summary>
/// 一场战斗中技能未命中/使用次数的记录
/// </summary>
public class SkillMissHitDeal
{
    /// <summary>
    /// Created on the first read of Instance and kept for the rest of the run.
    /// </summary>
    private static SkillMissHitDeal _instance;

    public static SkillMissHitDeal Instance
    {
        get
        {
            if (_instance == null)
                _instance = new SkillMissHitDeal();
            return _instance;
        }
    }

    /// <summary> 上次未命中的技能: 它带来的"不能行动"不再生效 </summary>
    public int skill;
    /// <summary> 强制换场技能的使用次数 (失败几率 1 - 1/2^n) </summary>
    public int skillUseNum;
    /// <summary> 我方技能未命中后, 下回合不能行动的精灵可以行动一次 </summary>
    public bool haxiBOOL;
    public int currentHurtHP;

    /// <summary>
    /// Puts every field back to the value a fresh instance starts with.
    /// </summary>
    public void DataRest()
    {
        skill = 0;
        skillUseNum = 0;
        haxiBOOL = false;
        currentHurtHP = 0;
    }

    /// <summary>
    /// Records the skill that missed. haxiBOOL comes out true only when an actioner is given and is
    /// on the left team, so a null actioner clears it.
    /// </summary>
    public void HitMissDeal(int skillId, BattlePkm actioner)
    {
        skill = skillId;
        haxiBOOL = actioner != null && actioner.teamLeft;
    }
}
