/*
 * Finds a task NPC by name key in the current area and clears its task sign, then places it near
 * the player and walks it up. After the pickup dialog it walks the reversed path and its load data
 * is set to DoNotLoad and DoNotBattle. Finally it is hidden and input returns.
 */
using UnityEngine;
/// <summary>
/// 正义道馆：第二天 战胜巰
/// </summary>
public class Mission_M_93_1 : Mission
{
    NPCBase m_LeagueChampion;

    NPCBase m_FightMan;

    PlayerControl player;

    MoveCtrlNode m_Node;
    MoveCtrlNode m_PlayerNode;

    int m_DisX;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
       
        GameUIControl.Instance.NotAllowControl();
        FindNPCInCurrArea((npc) =>
        {
            m_LeagueChampion = npc;
        }, "k16006", Procedure00);
        base.HandleParam(mp);
    }



    void Procedure00()
    {
        m_LeagueChampion.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(m_LeagueChampion, null);

        m_Node = new MoveCtrlNode();
        // The NPC starts one tile right of the player and two rows off, so the moves are always
        // left 1, from (tX + 1) - tX, and up 1, from tY - (tY - 2) - 1, for any player position.
        m_LeagueChampion.SetRolePoint(player.tX + 1, player.tY - 2);
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, m_LeagueChampion.tX - player.tX));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, player.tY - m_LeagueChampion.tY - 1));

        m_LeagueChampion.StartMove(m_Node, Procedure02);
    }

    void Procedure02()
    {
        m_LeagueChampion.TowardToRole(player);
        player.TowardToRole(m_LeagueChampion);
        UIDialogMenu.Instance.Open(pickUpDialogId, () =>
        {
            m_Node.Reverse();
            m_LeagueChampion.StartMove(m_Node, ()=> 
            {
                NPCLoadData npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k16006");
                if (npcLoadData != null)
                {
                    npcLoadData.battleState = NPCBattleState.DoNotBattle;
                    npcLoadData.loadState = LoadState.DoNotLoad;
                    npcLoadData.areaType = GameAreaType.FT_T1;
                    npcLoadData.mapType = MapAreaType.TM_Fighting;

                    // State 3 is set only when the load data exists; input is unlocked either way.
                    SetState(3);
                }

                m_LeagueChampion.gameObject.SetActive(false);
                m_Node = null;
                GameUIControl.Instance.AllowControl();
            });
        });


    }




}
