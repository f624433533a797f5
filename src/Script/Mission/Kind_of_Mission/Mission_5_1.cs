/*
 * After a dialog with the NPC from the mission parameter, walks that NPC away along one of two
 * fixed routes and then hides it. Its k10003 load data is then pointed at area number nextAreaID.
 * Input stays blocked from HandleParam until Procedure03.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 任务5，任务E
/// 此类任务的开始是分主线任务
/// </summary>
public class Mission_M_5_1 : Mission
{
    NPCBase assistant;
    PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType in Procedure03, where it sets the area stored for k10003, not the area
    /// in view.
    /// </summary>
    int nextAreaID = 15;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        //协助者在手上，已经找到了，无须再找
        assistant = (mp as BattleMissionParam).npc;

        Procedure01();
        assistant.RemoveTaskSign();
    }

    void Procedure01()
    {
        assistant.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // Both branches add up to the same offset, 4 right and 6 down. The first branch is 1 left,
        // 2 down, 5 right and 4 down, and the second is 2 down, 4 right and 4 down. The extra
        // leftward tile is taken only when player.tY is less than assistant.tY.
        MoveCtrlNode ctrlNode = new MoveCtrlNode();

        //根据玩家与NPC的位置决定如何走
        if (player.tY < assistant.tY)
        {
            //往左1格
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1));
            //往下2格
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 2));
            //往右5格
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 5));
            //往下4格
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 4));
        }
        else
        {
            //往下2格
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 2));
            //往右4格
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 4));
            //往下4格
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 4));
        }
        assistant.StartMove(ctrlNode, Procedure03);
    }

    void Procedure03()
    {
        // The NPC is hidden in this scene, while its load entry stays LoadAndActive but is pointed
        // at the other area.
        assistant.gameObject.SetActive(false);

        NPCLoadData assistantNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        assistantNpcLoad.loadState = LoadState.LoadAndActive;
        assistantNpcLoad.areaType = (GameAreaType)nextAreaID;

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}
