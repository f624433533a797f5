/*
 * Chains a cutscene through callbacks. After the pickup dialog, the NPC from the
 * BattleMissionParam steps up and leaves through any door in front of it, and the player follows.
 * Load data then moves that NPC and another to FI_T1_H1_L1 and a map node transfer runs. Once the
 * transfer ends, the player walks on, state 3 is set, input is unlocked and the other NPC's dialog
 * is opened.
 */
using UnityEngine;
/// <summary>
/// 见议长，凯撒的父亲
/// </summary>
public class Mission_M_35_1 : Mission
{
    PlayerControl player;
    NPCBase kaisi;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        kaisi = ((BattleMissionParam)mp).npc;
        kaisi.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        kaisi.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);


    }

    void Procedure02()
    {
        MoveCtrlNode mode = new MoveCtrlNode();
        mode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
        kaisi.StartMove(mode, Procedure03);
    }


    void Procedure03()
    {
        int tx = 0;
        int ty = 0;
        // The tile in front of the NPC after its step up is where a door is looked for.
        kaisi.GetForwardPoint(out tx, out ty);
        DoorControl door = DoorManager.Instance.GetDoorCtrlInPoint(tx, ty);
        if(door != null)
        {
            // With a door, it opens, the NPC is hidden, the door closes and only then does
            // Procedure04 run; without one the NPC is just hidden.
            door.Play(true, false, () => 
            {
                kaisi.gameObject.SetActive(false);
                door.Play(false, false, ()=> 
                {
                    Procedure04();
                });
            });
        }
        else
        {
            kaisi.gameObject.SetActive(false);
            Procedure04();
        }
    }

    void Procedure04()
    {
        MoveCtrlNode mode = new MoveCtrlNode();
        if(player.tX != kaisi.tX)
        {
            // The NPC's tX is still read after it was hidden. Example: player tX 12 and NPC tX 10
            // give a left move of 2, then one step up; equal tX gives two steps up instead.
            mode.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - kaisi.tX));
            mode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
        }
        else
        {
            mode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2));
        }

        player.StartMove(mode, Procedure05);
    }

    void Procedure05()
    {
        NPCLoadData npcLoadData = kaisi.loadData;
        npcLoadData.areaType = GameAreaType.FI_T1_H1_L1;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10029");
        npcLoadData.areaType = GameAreaType.FI_T1_H1_L1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;

        MapManager.Instance.CheckNodeTransfer(6, true);

        LogicHelper.WaitUntil(()=> { return player.bTransfer == false; }, Procedure06);
    }

    void Procedure06()
    {
        MoveCtrlNode mode = new MoveCtrlNode();
        mode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 3));
        mode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 0));
        player.StartMove(mode, Procedure07);
    }


    void Procedure07()
    {
        SetState(3);
        GameUIControl.Instance.AllowControl();
        NPCBase bsx = RoleManager.Instance.GetNPCByNameKey("k10029");
        UIDialogMenu.Instance.Open(bsx, (isDef)=> { });
    }
}
