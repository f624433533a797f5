using System;

// A row of the award table: what an award id gives (data[0] is the item or Pokemon id).
[Serializable]
public class MissionAward
{
    public int hashId;
    public AwardType awardType;
    public int[] data;
    public string icon;
    public string titleKey;
}
