using System;
using System.Collections.Generic;
using UnityEngine;

// One quest step: its table row (dialogs, what it unlocks, awards, story battle) and its saved state and step count.
// state: 1 unlocked, 2 accepted, 3 done, 4 awarded (MissionState). Subclasses script the step in HandleParam.
[Serializable]
public class Mission
{
    public enum MainType
    {
        Main,
        Side
    }

    public static Mission storying;
    public static Action mainEnd;
    public static Action sideEnd;

    public int hashId;
    public MainType mainType;
    public int parentId;
    public string titleKey;
    public int state;
    public int step;
    public int maxStep = 1;
    public int pickUpDialogId;
    public List<int> pickUpDialogIds = new List<int>();
    public int undoneDialogId;
    public int successDialogId;
    public int failureDialogId;
    public string hideNpcKey;
    public int hideDialogId;
    public NotHideType notHideType;
    public bool immediately;
    public List<IdPairState> whenPickUped = new List<IdPairState>();
    public List<IdPairState> whenFinished = new List<IdPairState>();
    // The NPCs this step moves or hands a mission to when it is done (a quest giver that no step's code names).
    public List<NPCPairLoadData> whenFinishedNPCs = new List<NPCPairLoadData>();
    public List<int> awardIds = new List<int>();
    public List<int> awardAmounts = new List<int>();
    public StoryBattle storyBattle;

    [NonSerialized]
    public Mission parent;
    [NonSerialized]
    public List<Mission> children = new List<Mission>();

    public virtual void HandleParam(MissionParam mp)
    {
        Debug.Log("Mission " + hashId + " handles " + (mp == null ? "null" : mp.GetType().Name));
    }

    public void SetState(int s)
    {
        // a step done stays done (some steps set 2 after 3 in the same procedure)
        if (state == s || (s < state && state >= (int)MissionState.Finished))
        {
            return;
        }
        state = s;
        if (s == (int)MissionState.UnFinished)
        {
            MonoSingleton<MissionManager>.Instance.SetStates(whenPickUped);
        }
        else if (s == (int)MissionState.Finished)
        {
            MonoSingleton<MissionManager>.Instance.SetStates(whenFinished);
            NPCPairLoadData.SetLoadDatas(whenFinishedNPCs);
            if (storying == this) storying = null;
            if (mainType == MainType.Main)
            {
                ApplyAwards();
                if (mainEnd != null) mainEnd();
            }
        }
        else if (s == (int)MissionState.Awarded && mainType != MainType.Main)
        {
            if (!immediately) ApplyAwards();
            if (sideEnd != null) sideEnd();
        }
        if (parent != null && parent.state < s && parent.children.TrueForAll(c => c.state >= s))
        {
            parent.SetState(s);
        }
    }

    public void SetState(MissionState s)
    {
        SetState((int)s);
    }

    public void SetState(PerformMissionCode code)
    {
        SetState((int)code);
    }

    public int GetCurentStep()
    {
        return step;
    }

    public int GetMaxStep()
    {
        return maxStep;
    }

    public void SetStep(int s, bool checkFinish)
    {
        step = s;
        if (checkFinish && step >= maxStep && state < (int)MissionState.Finished)
        {
            SetState(MissionState.Finished);
        }
    }

    public void AddStep()
    {
        SetStep(step + 1, true);
    }

    // The main-line mission this one unlocks.
    public int GetNextMainMissionId()
    {
        for (int i = 0; i < whenFinished.Count; i++)
        {
            Mission m = MonoSingleton<MissionManager>.Instance.GetMission(whenFinished[i].id);
            if (m != null && m.mainType == MainType.Main)
            {
                return m.hashId;
            }
        }
        return -1;
    }

    public void ApplyAwards()
    {
        MissionManager mgr = MonoSingleton<MissionManager>.Instance;
        mgr.ApplyAwards(awardIds, awardAmounts);
        for (int i = 0; i < awardIds.Count; i++)
        {
            MissionAward award = mgr.GetAward(awardIds[i]);
            if (award != null)
            {
                MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(awardAmounts[i], award.icon, Localization.Get(award.titleKey));
            }
        }
    }

    public void FindNPCInCurrArea(Action<NPCBase> found, string nameKey, Action next, Action notFound = null)
    {
        RoleManager.Instance.FindNPCInCurrArea(nameKey, npc =>
        {
            if (npc == null && notFound != null)
            {
                notFound();
                return;
            }
            found(npc);
            if (next != null) next();
        });
    }

    // mustWin: a loss hands control back so the player can try again; else the lose callback carries the story on.
    // p4, p5: always -1 in the code; what else they chose is not known.
    public void StartStroyBattle(Action onWin, Action onLose = null, bool mustWin = true, int p4 = -1, int p5 = -1)
    {
        storyBattle.StartBattle(win => OnBattleEnd(win, onWin, onLose, mustWin));
    }

    public void StartStroyBattle(string npcKey, Action onWin, Action onLose)
    {
        storyBattle.StartSoloBattle(npcKey, win => OnBattleEnd(win, onWin, onLose, true));
    }

    void OnBattleEnd(bool win, Action onWin, Action onLose, bool mustWin)
    {
        if (win)
        {
            if (onWin != null) onWin();
            return;
        }
        if (mustWin)
        {
            GameUIControl.Instance.AllowControl();
        }
        if (onLose != null) onLose();
    }

    public DialogDataInDB GetDialog(DialogType type)
    {
        int id = type == DialogType.PickUp ? pickUpDialogId : type == DialogType.Undone ? undoneDialogId : successDialogId;
        return DialogMgr.Instance.GetDialogDataInDB(id);
    }

    public bool IsFirstMissionInParent()
    {
        return parent == null || parent.children[0] == this;
    }

    public bool HasChildMissions()
    {
        return children.Count > 0;
    }

    // A mission under way that talking to another NPC finishes.
    public bool CheckHideTaskDialog(string npcKey, out int dialogId)
    {
        dialogId = hideDialogId;
        return !string.IsNullOrEmpty(hideNpcKey) && hideNpcKey == npcKey;
    }

    public bool ShowInDialogUI()
    {
        return notHideType != NotHideType.TalkManyTimes && state >= (int)MissionState.UnAccepted && state <= (int)MissionState.Finished;
    }

    // "Talk to the NPC n times": each talk while under way is a step.
    public void UpdateDialogTimes()
    {
        if (state == (int)MissionState.UnFinished)
        {
            AddStep();
        }
    }

    public string GetTitleWithUnderLine()
    {
        return string.Format("[u]{0}[/u]", Localization.Get(titleKey));
    }
}
