/*
 * Stages a battle against the NPC keyed k14038, with k16004 also present. Both NPCs are looked up
 * in a nested chain, so the second lookup starts only inside the first one's continuation.
 * Procedure00 clears the boss's task sign and saves k10004's data. Procedure01 then walks the
 * player to a spot derived from the boss's tile. A dialog follows and then a story battle. After
 * the battle, Procedure03 saves k16004 as the next battle NPC, gives control back and opens
 * k16004's dialog.
 */
using UnityEngine;

public class Mission_M_90_2 : Mission
{

    NPCBase m_RegimenBoss;
    NPCBase m_FightMan;
    PlayerControl player;

    MoveCtrlNode m_Node;

    public override void HandleParam(MissionParam mp)
    {

        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((npc) =>
        {
            m_RegimenBoss = npc;
        }, "k14038", () =>
        {
            // Nesting this lookup ensures both m_RegimenBoss and m_FightMan are assigned before
            // Procedure00 runs.
            FindNPCInCurrArea((npcF) =>
            {
                m_FightMan = npcF;
            }, "k16004", Procedure00);
        });

        base.HandleParam(mp);
    }


    void Procedure00()
    {
        m_RegimenBoss.RemoveTaskSign();

        NPCLoadData ldk10004 = DataManager.I.currData.GetTaskNPCLoadData("k10004");

        if (ldk10004 != null)
        {
            ldk10004.battleState = NPCBattleState.DoNotBattle;
            ldk10004.missionId = GetNextMainMissionId();
            ldk10004.loadState = LoadState.LoadAndActive;
            ldk10004.areaType = GameAreaType.FT_T1_H8_L4;
            ldk10004.mapType = MapAreaType.TM_Fighting;
        }
        
        Procedure01();
    }

    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(m_RegimenBoss);

        m_Node = new MoveCtrlNode();

        // The first leg length is the boss's tY minus the player's tY, minus 3. Example: boss tY
        // 20 and player tY 10 give an up move of 7. The right leg is 3 tiles when both share a tX
        // and 4 otherwise, followed by up 3 and left 2.
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, (m_RegimenBoss.tY - player.tY) - 3, 0.1f));

        if (player.tX.Equals(m_RegimenBoss.tX))
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 3, 0.1f));
        }
        else
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 4, 0.1f));
        }
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 3, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, 0.1f));
        player.StartMove(m_Node, Procedure02);
        // The field is reset after the node has been handed to StartMove; nothing else in this
        // class reads it.
        m_Node = null;
    }

    void Procedure02()
    {
        m_RegimenBoss.TowardToRole(player);
        player.TowardToRole(m_RegimenBoss);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, ProcedureFight);

    }

    void ProcedureFight()
    {

        // The load data is captured before the battle so the second callback can still write the
        // ContinueM sign into it if m_RegimenBoss is null by then.
        NPCLoadData ld = m_RegimenBoss.loadData;
        StartStroyBattle(Procedure03, () =>
        {
            if (m_RegimenBoss != null)
            {
                m_RegimenBoss.AddTaskSign(TaskSignType.ContinueM);
            }
            else
            {
                ld.taskSignType = TaskSignType.ContinueM;
            }
        }, true);
    }

    void Procedure03()
    {
        Debug.Log("Procedure03");
        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        
        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndActive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L5;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.taskSignType = TaskSignType.ContinueM;

            // SetState(3) happens only if k16004's load data exists, but control is restored
            // either way.
            SetState(3);
        }

        GameUIControl.Instance.AllowControl();

        MonoSingleton<UIDialogMenu>.Instance.Open(m_FightMan, null);
    }

    void Procedure04()
    {
        GameUIControl.Instance.AllowControl();
    }
}
