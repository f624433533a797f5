/*
 * Runs once from state 1. It sets state 2 right away so repeat calls do nothing, locks control,
 * turns YaLi toward the player and plays the pickup dialog. YaLi then walks a fixed path, and one
 * second later the player walks a path chosen by their facing. When the player stops, both face
 * each other, mission hashId + 1 is notified, and an NPC is set to battle for mission 30106.
 * Finally state 3 is set and control returns.
 */
using UnityEngine;

public class Mission_S_30_1 : Mission {

    private NPCBase YaLi;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        if (state == 1)
        {
            SetState(2);
            // YaLi and player are kept in fields because Step01 to Step03 run later as callbacks.
            YaLi = RoleManager.Instance.GetNPCByNameKey("k10063");
            Debug.Log("YaLi.nameKey =" + YaLi.nameKey);
            player = PlayerControl.Instance;
            GameUIControl.Instance.NotAllowControl();
            YaLi.TowardToRole(player);
            UIDialogMenu.Instance.Open(pickUpDialogId, Step01);
        }
    }

    private void Step01()
    {
        MoveCtrlNode moveNode = new MoveCtrlNode();
        // Both paths give the same net offset of 2 left and 16 down. When YaLi already faces left,
        // one step down comes first and the last leg is one shorter.
        if (YaLi.roleDir != RoleDir.left)
        { 
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, 0.1f));
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 16, .1f));
        }
        else 
        {
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, .1f));
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, 0.1f));
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 15, .1f));
        }

        YaLi.StartMove(moveNode);
        // The player's move starts after a fixed one-second delay, not when YaLi's move ends.
        LogicHelper.WaitForSeconds(Step02, 1f);
    }

    private void Step02()
    {
        MoveCtrlNode moveNode = new MoveCtrlNode();
        // The path depends only on the player's facing. Down walks 1 left and 17 down; left walks
        // 2 left and 16 down; up walks 1 left and 15 down; any other facing walks 16 down.
        if (player.roleDir == RoleDir.down)
        {
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, .1f));
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 17, .1f));
        }
        else if (player.roleDir == RoleDir.left)
        {
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, .1f));
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 16, .1f));
        }
        else if (player.roleDir == RoleDir.up)
        {
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, .1f));
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 15, .1f));
        }
        else 
        {
            moveNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 16, .1f));
        }

        // The bicycle and run buttons are reset and the player is set idle before the scripted
        // move. Step03 runs when the move finishes.
        Panel_Control.Instance.ResetBicycleBtn(false);
        Panel_Control.Instance.ResetRunBtn(false);
        player.ChangePlayState(PlayState.idle);
        player.StartMove(moveNode, Step03);
    }

    private void Step03()
    {
        YaLi.TowardToRole(player);
        player.TowardToRole(YaLi);
        AddStep();
        MissionManager.Instance.SendParam(new MissionParam() { hashId = hashId + 1 });

        GameData gameData = DataManager.I.currData;
        // This NPC loads in TH_T1_H1_L1 with a finish sign and, per its battleState, sends a
        // mission parameter for mission 30106 when battled.
        NPCLoadData elite_data = gameData.GetTaskNPCLoadData("k14025");
        elite_data.areaType = GameAreaType.TH_T1_H1_L1;
        elite_data.loadState = LoadState.LoadAndActive;
        elite_data.battleState = NPCBattleState.BattleAndSendMissionParam;
        elite_data.missionId = 30106;
        elite_data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
