/// <summary> 特殊的捕捉技能 (逆向吸收 #1025) </summary>
public enum UsePokeBallSkill
{
    UrCatchId = 1025,
}
