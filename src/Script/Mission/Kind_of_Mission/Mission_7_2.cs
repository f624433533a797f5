/*
 * Ends the follow that Mission_M_7_1 sets up. It takes the NPC from player.henchman, clears the
 * player's henchman and finds k10007 in the area. It then walks the former henchman beside k10007
 * and turns it into a regular NPC of the current area using k10004's data. Input is blocked from
 * HandleParam until Procedure03.
 */
using System.Collections.Generic;
/// <summary>
/// 任务7，任务G，战斗任务
/// </summary>
public class Mission_M_7_2 : Mission
{
    NPCBase rival;
    NPCBase villainMan;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        rival = player.henchman;
        // rival keeps its reference after SetHenchman(null), and every later step uses it.
        player.SetHenchman(null);

        FindNPCInCurrArea(npc =>
        {
            villainMan = npc;
        }, "k10007", Procedure01);

        //修改地图限制区域，开启传送功能
        List<GameAreaType> gas = TransferManager.Instance.GetGameAreas(new int[] { 0, 1, 2 }, new int[] { 0 });
        MapManager.Instance.ResetRestrictArea(gas);


    }

    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(rival,Procedure02);
    }

    void Procedure02()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();

        // Counts are computed before moving. With rival at (12, 5) and villainMan at (9, 10), the
        // first branch gives 3 left then 4 up, and the second gives 3 up, 3 left, then 1 up. Both
        // add up to 3 left and 4 up.
        if (player.tY > rival.tY)
        {
            //玩家在剧情目标NPC的上方，先向左，再向上
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, rival.tX - villainMan.tX));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, villainMan.tY - rival.tY - 1));

        }
        else
        {
            //玩家在剧情目标NPC的下方，先上上，再往左
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, villainMan.tY - rival.tY - 2));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, rival.tX - villainMan.tX));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
        }

        rival.StartMove(ctrlNode, Procedure03);
    }

    void Procedure03()
    {
        rival.SetDirection(RoleDir.up);

        //已达到最终位置，将NPC设置成RC，并且，作为NPC在此地存储
        DataManager.I.currData.henchmanData = null;
        // The saved henchman record is cleared first; the rival is then converted with k10004's
        // data from this area and keeps that data as fixedData.
        NPCCData nPCCData = RoleManager.Instance.GetNPCDataInCurrArea("k10004");
        RoleManager.Instance.SetToRCNPC(nPCCData, rival);
        rival.fixedData = nPCCData;

        NPCLoadData npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        // k10004's load entry is pointed at the area in view and set to load active.
        npcLoad.areaType = TransferManager.Instance.currGameArea;
        npcLoad.loadState = LoadState.LoadAndActive;

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}
