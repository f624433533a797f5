/*
 * Stages a story battle with the NPC keyed k16005 in area L7. Five NPCs are looked up in a nested
 * chain: k16005, k16004, k16107, k16108 and k16109. Procedure00 is the last continuation, so every
 * field is assigned in that order first. The player walks to the doctor NPC, talks and fights.
 * Afterwards the doctor walks off and is hidden, k16004 is shown, and k16005 is saved as DoNotLoad
 * before control returns.
 */
using UnityEngine;

public class Mission_M_91_2 : Mission
{

   
    NPCBase m_FightMan;

    NPCBase m_RegimenDoctor;
    NPCBase m_K16007;
    NPCBase m_K16008;
    NPCBase m_K16009;

    PlayerControl player;

    MoveCtrlNode m_Node;

    MoveCtrlNode m_PlayerNode;

    public override void HandleParam(MissionParam mp)
    {
        Debug.Log("HandleParam 2180");

        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((npc) =>
        {
            m_RegimenDoctor = npc;
        }, "k16005", () =>
        {
            FindNPCInCurrArea((npcF) =>
            {
                m_FightMan = npcF;
            }, "k16004", () =>
            {
                FindNPCInCurrArea((npc7) =>
                {
                    m_K16007 = npc7;
                }, "k16107", () =>
                {
                    FindNPCInCurrArea((npc8) =>
                    {
                        m_K16008 = npc8;
                    }, "k16108", () =>
                    {
                        FindNPCInCurrArea((npc9) =>
                        {
                            m_K16009 = npc9;
                        }, "k16109", Procedure00);
                    });
                });
            });
            
        });

        // These three objects are activated right after the lookup chain is started, on the same
        // call path as HandleParam.
        m_K16007.gameObject.SetActive(true);
        m_K16008.gameObject.SetActive(true);
        m_K16009.gameObject.SetActive(true);

            base.HandleParam(mp);
    }


    void Procedure00()
    {

        m_RegimenDoctor.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(m_RegimenDoctor);

        m_Node = new MoveCtrlNode();

        // The player first walks right by the tX gap and then up by the tY gap minus 1, stopping
        // one tile short of the doctor. Example: doctor at (20,15) and player at (14,10) give
        // right 6 and then up 4.
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, (m_RegimenDoctor.tX - player.tX), 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, (m_RegimenDoctor.tY - player.tY) - 1, 0.1f));

        player.StartMove(m_Node, Procedure02);
    }

    void Procedure02()
    {
        player.TowardToRole(m_RegimenDoctor);
        m_RegimenDoctor.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, ProcedureFight);

    }
    void ProcedureFight()
    {
        // The load data is captured before the battle so the ContinueM sign can be saved even if
        // m_RegimenDoctor is null when the second callback runs.
        NPCLoadData ld = m_RegimenDoctor.loadData;
        StartStroyBattle(Procedure03, () =>
        {
            if (m_RegimenDoctor != null)
            {
                m_RegimenDoctor.AddTaskSign(TaskSignType.ContinueM);
            }
            else
            {
                ld.taskSignType = TaskSignType.ContinueM;
            }
        }, true);
    }

    void Procedure03()
    {

        m_Node = new MoveCtrlNode();

        // After the battle the doctor walks left 6, down 1 and left 2. Procedure04 waits for that
        // walk to finish.
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 6, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, 0.1f));
        m_RegimenDoctor.StartMove(m_Node, Procedure04);
    }

    void Procedure04()
    {
        m_RegimenDoctor.gameObject.SetActive(false);
        m_FightMan.gameObject.SetActive(true);
        // k16004 is placed with SetRolePoint(0, 0) as it is shown in the doctor's place.
        m_FightMan.SetRolePoint(0, 0);

        //npc k16005战斗
        NPCLoadData ldk16005 = DataManager.I.currData.GetTaskNPCLoadData("k16005");
        
        if (ldk16005 != null)
        {
            ldk16005.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16005.missionId = GetNextMainMissionId();
            // DoNotLoad keeps k16005 from reappearing once this area is loaded again.
            ldk16005.loadState = LoadState.DoNotLoad;
            ldk16005.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16005.mapType = MapAreaType.TM_Fighting;
            ldk16005.taskSignType = TaskSignType.ContinueM;

            SetState(3);
        }

        GameUIControl.Instance.AllowControl();
    }
}
