/*
 * Holds a skill's user and its damage, buff and abnormal target lists; the constructor keeps the
 * caller's own lists rather than copies.
 */
using System.Collections.Generic;

/// <summary> 技能表现信息: 使用者与伤害/buff/异常的目标 </summary>
public class SkillFxInfo
{
    public LeftPairTarget user;
    public List<LeftPairTarget> dmgTargets;
    public List<LeftPairTarget> bufTargets;
    public List<LeftPairTarget> abnTargets;

    public SkillFxInfo(LeftPairTarget user, List<LeftPairTarget> dmgTargets, List<LeftPairTarget> bufTargets, List<LeftPairTarget> abnTargets)
    {
        this.user = user;
        this.dmgTargets = dmgTargets;
        this.bufTargets = bufTargets;
        this.abnTargets = abnTargets;
    }

    public void Release()
    {
        user = null;
        // Clear empties those same lists, so any other holder sees them empty; a null list throws
        // here.
        dmgTargets.Clear();
        bufTargets.Clear();
        abnTargets.Clear();
    }
}
