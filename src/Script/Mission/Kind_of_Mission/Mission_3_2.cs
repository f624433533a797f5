/*
 * Runs a scripted scene in area WO_T2_H4_L1 as a chain of callbacks. Each step starts a mark
 * animation, a walk, a dialog or the HP tutorial, and names the next step as its completion
 * handler. Player input stays disabled from HandleParam until Procedure05. That step arms NPC
 * k10003 for the next main mission and marks this mission handled. The two dialogs come from
 * pickUpDialogIds[0] and [1], so that list needs at least two entries.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 任务3，任务C
/// </summary>
public class Mission_M_3_2 : Mission
{
    NPCBase assistant;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        if (TransferManager.Instance.currGameArea == GameAreaType.WO_T2_H4_L1)
        {
            player = PlayerControl.Instance;
            GameUIControl.Instance.NotAllowControl();

            // The first delegate stores the NPC found under key k10003, and Procedure01 is passed
            // as the step that follows; in this file Procedure01 and the steps after it are the
            // ones that read assistant.
            FindNPCInCurrArea(npc =>
            {
                assistant = npc;
            }, "k10003", Procedure01);
        }
        else
        {
            // Outside that area the scene is not run and input is never disabled; the shared
            // static storying field is cleared instead.
            Mission.storying = null;
        }
    }

    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure02);
    }

    void Procedure02()
    {
        // The leftward count is computed now, from positions before any step runs, so the 4 upward
        // tiles do not change it: player tX 14 and assistant tX 10 give 4 tiles left.
        MoveCtrlNode ctrlNode = new MoveCtrlNode();
        //往上4格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 4));
        //往左
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - assistant.tX));
        //往上1格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
        //开始移动
        player.StartMove(ctrlNode, Procedure03);
    }

    void Procedure03()
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[0], Procedure04);
    }

    void Procedure04()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();
        //往左2格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2));
        //往上1格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
        player.StartMove(ctrlNode, ProcedureForAddHP01);
    }

    void ProcedureForAddHP01()
    {
        // The tutorial resumes the chain through the callback field set on AddHPTutorial, not
        // through LoadUINP; nothing else here calls ProcedureForAddHP02.
        GameUIControl.Instance.LoadUINP(GameUIType.pnl_AddHP_tutorial, (gu) =>
        {
            Panel_Control.Instance.ShowUI(true);
            MonoSingleton<AddHPTutorial>.Instance.isOpen = true;
            MonoSingleton<AddHPTutorial>.Instance.callback = ProcedureForAddHP02;
            UISingleton<UIAddHPTutorial>.Instance.ShowTip(1);
        });
    }

    void ProcedureForAddHP02()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();
        //往下1格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1));
        //往右2格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2));
        //往上0格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 0));
        player.StartMove(ctrlNode, ProcedureForAddHP03);
    }

    void ProcedureForAddHP03()
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[1], Procedure05);
    }

    void Procedure05()
    {
        // The stored entry for k10003 is set to load active, to BattleAndSendMissionParam and to
        // the next main mission id; the live NPC gets the matching accept sign.
        NPCLoadData npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10003");

        npcLoad.loadState = LoadState.LoadAndActive;
        npcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoad.missionId = GetNextMainMissionId();

        assistant.AddTaskSign(TaskSignType.AcceptM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}
