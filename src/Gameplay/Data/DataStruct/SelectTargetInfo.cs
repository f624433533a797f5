/// <summary>
/// The answer of SkillDataInDB.GetSelectTargetInfo: whether a target must be picked, and on which
/// side.
/// </summary>
public class SelectTargetInfo
{
    public bool needSelect;
    public bool selectLeft;
}
