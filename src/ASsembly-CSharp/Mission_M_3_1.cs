/*
 * Locks control and opens the pickup dialog for the NPC from the BattleMissionParam, and in the
 * same call resets the restricted map areas and removes that NPC's task sign. When the dialog
 * closes, the NPC walks right and its k10003 load data is moved to WO_T2. It is then hidden, state
 * is set to 3, control returns, and the save tutorial panel is loaded and played.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Mission_M_3_1 : Mission
{
    private NPCBase assistant;

    private PlayerControl player;

    public Mission_M_3_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        this.player = PlayerControl.Instance;
        BattleMissionParam battleMissionParam = (BattleMissionParam)mp;
        GameUIControl.Instance.NotAllowControl();
        this.assistant = battleMissionParam.npc;
        this.Procedure01();
        // Areas are built from indices 0 to 2 and a one-element array holding 0.
        List<GameAreaType> gameAreas = TransferManager.Instance.GetGameAreas(new Int32[] { 0, 1, 2 }, new Int32[1]);
        MapManager.Instance.ResetRestrictArea(gameAreas);
        this.assistant.RemoveTaskSign();
    }

    private void Procedure01()
    {
        this.assistant.TowardToRole(this.player);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogId, new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        // When the player stands to the right, the NPC first steps down once before walking 10
        // tiles right.
        if (this.player.tX > this.assistant.tX)
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        }
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 10, 0.1f));
        this.assistant.StartMove(moveCtrlNode, new Action(this.Procedure03));
    }

    private void Procedure03()
    {
        NPCLoadData taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.areaType = GameAreaType.WO_T2;
        this.assistant.gameObject.SetActive(false);
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
        GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_tutorial_Save, (GameObject go) => {
            go.GetComponent<Panel_tutorial_Save>().PlayTutorial(null);
        });
    }
}
