/*
 * An NPC's table row and the lookups built on it. GetMissions resolves missionIds through
 * MissionManager in list order and drops ids it doesn't find. GetDialog uses defaultDialogId for
 * NPCDialogType.Default and beforePresentedDialogId for any other type, then fetches that row from
 * DialogMgr.
 */
using System;
using System.Collections.Generic;

// An NPC's table row: what it is, says, offers and fights with.
[Serializable]
public class NPCCData
{
    public string nameKey;
    public int type;
    public RoleFunType roleFunType;
    public int defaultDialogId;
    public int beforePresentedDialogId;
    public List<DefaultDialogBlock> defDialogDatas = new List<DefaultDialogBlock>();
    public List<FunctionUISettings> functions = new List<FunctionUISettings>();
    public List<int> missionIds = new List<int>();
    public List<NPCAwardData> awardDatas = new List<NPCAwardData>();
    public List<int> elvesIDs = new List<int>();
    /// <summary>
    /// Created empty, so a new row's extendData is never null.
    /// </summary>
    public NPCExtendData extendData = new NPCExtendData();

    public string GetNPCName()
    {
        return Localization.Get(nameKey);
    }

    public List<FunctionUISettings> GetFunctions()
    {
        // Returns the list itself, not a copy, so a caller's changes reach the row.
        return functions;
    }

    public List<Mission> GetMissions()
    {
        // A new list is built on each call.
        List<Mission> list = new List<Mission>();
        for (int i = 0; i < missionIds.Count; i++)
        {
            Mission m = MissionManager.Instance.GetMission(missionIds[i]);
            if (m != null)
            {
                list.Add(m);
            }
        }
        return list;
    }

    public DialogDataInDB GetDialog(NPCDialogType dialogType)
    {
        return GetDialog(dialogType == NPCDialogType.Default ? defaultDialogId : beforePresentedDialogId);
    }

    public DialogDataInDB GetDialog(int dialogId)
    {
        return DialogMgr.Instance.GetDialogDataInDB(dialogId);
    }
}
