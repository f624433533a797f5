/*
 * Stages a capture lesson with NPC k10003 in the current area, then sends the player to a fixed
 * town point. The chain places the NPC at npcPos, walks the player beside it, and runs three
 * dialogs around BattleTutorial in Capture mode and two short NPC walks. It then drops k10003 from
 * loading and arms k10001 for the next main mission. The mission is marked handled before the
 * trip, and input, blocked since HandleParam, is given back only in FastTravel's callback.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 任务5，任务E
/// 此类任务的开始是分支线任务
/// </summary>
public class Mission_M_5_2 : Mission
{
    NPCBase assistant;
    PlayerControl player;
    /// <summary>
    /// Fixed tile the NPC is moved to in Procedure01, before any move counts are computed from its
    /// tX and tY.
    /// </summary>
    MapPoint npcPos = new MapPoint(81, 36);

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea(npc =>
        {
            assistant = npc;
        }, "k10003", Procedure01);
    }

    void Procedure01()
    {
        assistant.SetRolePoint(npcPos.x, npcPos.y);
        MapManager.Instance.GetGrassEffect().PlayEF(assistant);
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure02);
    }

    void Procedure02()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();

        // If assistant reports tX 81 and tY 36 and the player 85 and 40, this queues 3 tiles left
        // and 4 down, stopping one tile short in x.
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - assistant.tX - 1));
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, player.tY - assistant.tY));

        player.StartMove(ctrlNode, Procedure03);
    }

    void Procedure03()
    {
        assistant.TowardToRole(player);
        player.TowardToRole(assistant);

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[0], Procedure04);
    }

    void Procedure04()
    {
        BattleTutorial.Instance.Play(BattleTutorial.Mode.Capture,Procedure05);
    }
    void Procedure05()
    {
        // The battle music left from the capture tutorial is stopped before the second dialog
        // opens.
        ResourceMgr<AudioClip, AudioManager>.Instance.BattleBGMStop();
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[1], Procedure06);
    }

    void Procedure06()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();

        //往上2格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2));

        // The NPC walks 2 up, shows a mark, then walks 2 down, so it ends on its starting tile
        // before the third dialog.
        assistant.StartMove(ctrlNode, Procedure07N1);
    }
    void Procedure07N1()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(assistant, Procedure07N2);
    }
    void Procedure07N2()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();

        //往下2格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 2));
        assistant.StartMove(ctrlNode, Procedure07N3);

    }
    void Procedure07N3()
    {
        assistant.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[2], Procedure07);

    }

    void Procedure07()
    {
        NPCLoadData npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        // k10003 is dropped from loading; k10001 gets its accept sign through load data only, with
        // no live NPC touched here.
        npcLoad.loadState = LoadState.DoNotLoad;

        npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10001");
        npcLoad.loadState = LoadState.LoadAndActive;
        npcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoad.missionId = GetNextMainMissionId();
        npcLoad.taskSignType = TaskSignType.AcceptM;

        // Handled is set before the delayed trip, and input stays blocked through the 1.8 second
        // wait and the travel.
        SetState(MissionState.Handled);
        // The coroutine is hosted by MapManager.Instance, so that object drives the wait.
        MapManager.Instance.StartCoroutine(Procedur08N());
    }

    IEnumerator Procedur08N()
    {
        yield return new WaitForSeconds(1.8f);
        Procedure08();
    }

    void Procedure08()
    {
        //导向1号镇
        FastTravelPoint destPoint = new FastTravelPoint();
        destPoint.mapArea = MapAreaType.TM_Wood;
        destPoint.gameArea = GameAreaType.WO_T1_H4_L1;
        destPoint.roleDir = RoleDir.up;
        destPoint.x = 140;
        destPoint.y = 33;

        // The destination is tile (140, 33) of WO_T1_H4_L1, facing up, and input is restored only
        // when the travel callback fires.
        MapManager.Instance.FastTravel(destPoint, () =>
        {
            GameUIControl.Instance.AllowControl();
        });

    }
}
