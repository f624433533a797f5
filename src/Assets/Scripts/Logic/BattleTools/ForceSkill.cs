/*
 * Ties a skill table id to a bag slot, a lifetime and a buff id.
 */
using UnityEngine;

public class ForceSkill
{
    public int skillId;//指技能SkillDataInDB表ID
    public int inBagIndex;
    public int lifeTime;
    public int buffId;
}
