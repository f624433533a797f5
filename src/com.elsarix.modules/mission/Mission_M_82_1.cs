/// <summary>
/// Runs a short scripted scene with the NPC keyed k16002. Input is locked, an exclamation mark
/// plays over the NPC, the two face each other and a dialog opens. A yes/no box then picks the
/// branch. Each Procedure step is passed as the completion callback of an animation, dialog or
/// move, so the steps run in sequence and share the player and NPC fields. Accepting makes the NPC
/// walk a short path and then rewrites the load records of k16003, k16016 and k10004 for the next
/// main mission. Declining puts a continue sign back on the NPC.
/// </summary>
public class Mission_M_82_1 : Mission
{
    private PlayerControl player;
    private NPCBase m_LegionElite;
    private NPCBase m_GoldGirl;

    private MoveCtrlNode node;

    public Mission_M_82_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((NPCBase npc) =>
        {
            m_GoldGirl = npc;
        }, "k16002", Procedure00);

        // Runs right after the search call, so it needs the assignment callback to have set
        // m_GoldGirl by then.
        m_GoldGirl.RemoveTaskSign();    // 清除精灵上的任务图标

        base.HandleParam(mp);
    }

    private void Procedure00()
    {
        //【！】
        MapManager.Instance.GetExcalmatoryMark().Play(m_GoldGirl, Procedure01);
    }

    private void Procedure01()
    {
        m_GoldGirl.TowardToRole(player);
        player.TowardToRole(m_GoldGirl);

        // 弹布洛艾提示框
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k16002");
        if (ldr != null)
        {
            ldr.loadState = LoadState.LoadAndActive;
            ldr.areaType = GameAreaType.FT_T1_H4_L1;
            ldr.mapType = MapAreaType.TM_Fighting;
            ldr.taskSignType = TaskSignType.FinishM;
            // The record and state 3 are written before the yes/no box, so they are already in
            // place whichever answer is picked.
            SetState(3);
        }

        UISingleton<UIConfirmationBox>.Instance.Show("是否參加競技大賽", () =>
        {
            Procedure03(true);
        }, () =>
        {
            Procedure03(false);
        });
    }

    private void Procedure03(bool isTake)
    {
        if (isTake)
        {
            // 变给出提示框
            MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, Procedure04);
        }
        else
        {
            // 弹放弃提示框
            MonoSingleton<UIDialogMenu>.Instance.Open(undoneDialogId, Procedure04F);
        }

        m_GoldGirl.RemoveTaskSign();
    }

    private void Procedure04()
    {
        node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        // 走小几跳
        m_GoldGirl.StartMove(node, Procedure05);

        // Clears the field once the path has been handed to StartMove; nothing else in this class
        // reads it.
        node = null;
    }

    private void Procedure04F()
    {
        m_GoldGirl.AddTaskSign(TaskSignType.ContinueM);
        // Declining ends the scene here, so input has to be given back in this branch.
        GameUIControl.Instance.AllowControl();
    }

    private void Procedure05()
    {
        m_GoldGirl.SetDirection(RoleDir.right);
        NPCLoadData ldr03 = DataManager.I.currData.GetTaskNPCLoadData("k16003");
        NPCLoadData ldr16 = DataManager.I.currData.GetTaskNPCLoadData("k16016");
        NPCLoadData ldr04 = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        if (ldr04 != null)
        {
            ldr04.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldr04.missionId = GetNextMainMissionId();
            UnityEngine.Debug.Log("ldr " + ldr04.missionId);
            ldr04.loadState = LoadState.LoadAndInactive;
            ldr04.areaType = GameAreaType.FT_T1_H3_L1;
            ldr04.mapType = MapAreaType.TM_Fighting;
        }
        if (ldr16 != null)
        {
            ldr16.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldr16.missionId = GetNextMainMissionId();
            UnityEngine.Debug.Log("ldm " + ldr16.missionId);
            ldr16.loadState = LoadState.LoadAndActive;
            ldr16.areaType = GameAreaType.FT_T1_H3_L1;
            ldr16.mapType = MapAreaType.TM_Fighting;
            // State 3 is set only when the k16016 record exists, and input is given back only when
            // the k16003 record exists; k10004 is loaded inactive while the other two load active.
            SetState(3);
        }
        if (ldr03 != null)
        {
            ldr03.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldr03.missionId = GetNextMainMissionId();
            UnityEngine.Debug.Log("lde " + ldr03.missionId);
            ldr03.loadState = LoadState.LoadAndActive;
            ldr03.areaType = GameAreaType.FT_T1_H3_L1;
            ldr03.mapType = MapAreaType.TM_Fighting;
            GameUIControl.Instance.AllowControl();
        }
    }
}
