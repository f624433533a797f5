/*
 * Removes one of three NPCs (k16107, k16108, k16109), choosing by the row the player stands on,
 * and then prepares k16004. HandleParam looks up k16004 with no continuation and calls AddStep.
 * When state is at least 3, input is blocked and a confirmation box opens, and Procedure11 runs
 * after it. When state is below 3, input stays enabled and only the removal in Procedure00 runs.
 * Procedure11 also finishes k16005, saves k16004 as a battle NPC and opens k16004's dialog.
 */
using DG.Tweening;
using UnityEngine;

public class Mission_M_91_3 : Mission
{
    NPCBase m_FightMan;

    NPCBase m_RegimenDoctor;

    PlayerControl player;

    int m_Index;

    /// <summary>
    /// m_PokemonKey and m_KeyY are parallel arrays. The row at index i selects the key at index i,
    /// so both must keep the same length and order.
    /// </summary>
    string[] m_PokemonKey = { "k16107", "k16108", "k16109" };
    int[] m_KeyY = { 34, 37, 30 };

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        FindNPCInCurrArea((npc) =>
        {
            m_FightMan = npc;
        }, "k16004", null);

        AddStep();

        // The state check decides whether the confirmation box and the data rewrite in Procedure11
        // take place, or only the removal in Procedure00.
        if (state >= 3)
        {
            GameUIControl.Instance.NotAllowControl();
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k151016"), Procedure11);
        }
        else
        {
            GameUIControl.Instance.AllowControl();
            Procedure00();
        }

    }

    void Procedure11()
    {
        Procedure00();
        // m_FightMan was stored by the lookup in HandleParam, which received no continuation. This
        // line is reached only after the confirmation box returns.
        m_FightMan.gameObject.SetActive(true);
        GameUIControl.Instance.AllowControl();
        NPCLoadData ldk16005 = DataManager.I.currData.GetTaskNPCLoadData("k16005");
        if (ldk16005 != null)
        {
            ldk16005.battleState = NPCBattleState.DoNotBattle;
            ldk16005.missionId = GetNextMainMissionId();
            ldk16005.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16005.mapType = MapAreaType.TM_Fighting;
            ldk16005.taskSignType = TaskSignType.FinishM;
            // Both SetState(3) and then SetState(2) can run in this method. When k16004's data
            // exists, 2 is the last value written.
            SetState(3);
        }

        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");

        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndActive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.taskSignType = TaskSignType.ContinueM;

            SetState(2);
        }

        MonoSingleton<UIDialogMenu>.Instance.Open(m_FightMan, null);
    }

    void Procedure00()
    {

        // Each row is compared with the player's tY, and the last match wins. Example: tY 37
        // matches index 1, so k16108 is removed. If nothing matches, m_Index keeps its previous
        // value, which is 0 on a new instance.
        for (int i = 0; i < m_KeyY.Length; i++)
        {
            if (player.tY.Equals(m_KeyY[i]))
            {
                m_Index = i;
            }
        }
        DataManager.I.currData.GetTaskNPCLoadData(m_PokemonKey[m_Index]).loadState = LoadState.DoNotLoad;
        // The saved record is marked DoNotLoad and the live object is hidden, so the NPC is gone
        // both now and on later loads.
        RoleManager.Instance.GetNPCByNameKey(m_PokemonKey[m_Index]).gameObject.SetActive(false);
    }


    void Procedure01()
    {
        Debug.Log("Procedure01");
        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");

        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndActive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.taskSignType = TaskSignType.ContinueM;
            SetState(3);
        }
        MonoSingleton<UIDialogMenu>.Instance.Open(m_FightMan, null);
        GameUIControl.Instance.AllowControl();
    }

    void Procedure00X()
    {
        Debug.Log("Procedure00X");
        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");

        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.DoNotBattle;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndActive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.taskSignType = TaskSignType.ContinueM;
            SetState(2);
        }

        MonoSingleton<UIDialogMenu>.Instance.Open(m_FightMan, null);
        GameUIControl.Instance.AllowControl();
    }
}
