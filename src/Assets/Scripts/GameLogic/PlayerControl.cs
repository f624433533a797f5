/*
 * Moves the hero tile by tile and brings an optional follower along. MoveRoleCheck decides each
 * step. Under player control, a transfer or tower event may take the step's place. A bridge, a
 * blocked ledge or tile, or a role or object in the way refuses it. A ledge jump or a normal step
 * moves the hero, then the follower takes the tile left. When a step lands, OnFinishMove runs the
 * map's tile checks. Unless a transfer fires, it runs the encounter check and, under player
 * control, the door plates, level openings and no-encounter countdown.
 */
using UnityEngine;

// The hero on the tile map (loaded from the "Role_<PlayerType>" bundle): a RoleBase steered by Panel_Control,
// that meets the map's events (event map layers: 7 land/water, 9 encounters, 10 story, 11 walking, 12 bridges).
public class PlayerControl : RoleBase
{
    public static PlayerControl Instance { get; private set; }

    /// <summary>Input is locked (cut-scene, dialog, animation).</summary>
    public bool bAutomation;
    public bool bSwim;
    public bool bTransfer;
    public bool bPushing;
    public bool bFishing;

    /// <summary>The NPC that follows the hero.</summary>
    public NPCBase henchman { get; private set; }

    new void Awake()
    {
        base.Awake();
        Instance = this;
        // The hero survives scene loads. OnDestroy clears Instance only if it still points to this
        // object.
        DontDestroyOnLoad(gameObject);
    }

    new void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>The follower and the hero walk through each other.</summary>
    public void SetHenchman(NPCBase npc)
    {
        // The old follower starts colliding with the hero again before the new one is set.
        if (henchman != null)
        {
            henchman.UseIgnoreCollision(false, false);
        }
        henchman = npc;
        // The hero ignores collision only while it has a follower, and each side's ignore list
        // names the other.
        UseIgnoreCollision(npc != null, false);
        if (npc != null)
        {
            ResetIgnoreList(npc);
            npc.ResetIgnoreList(this);
            npc.UseIgnoreCollision(true, false);
        }
    }

    protected override bool MoveRoleCheck(int x, int y)
    {
        if (!bAutomation)
        {
            // Under player control, a transfer from the current tile replaces the step, as does a
            // tower event on the target tile, and the move is refused.
            if (mapMar.CheckNodeTransfer(currEventIdS, true) || mapMar.CheckNodeTransferX(currEventIdS, true))
            {
                return false;
            }
            if (TimeSpaceMgr.Instance.TryTriggerMoveEvent(nextEventIdS, tX + x, tY + y, roleDir))
            {
                return false;
            }
        }
        if (!mapMar.MoveAbleInBridge(currEventIdS))
        {
            return false;
        }
        // The old position is kept so the follower can step onto the tile the hero leaves.
        int oldX = tX;
        int oldY = tY;
        // 0 refuses and 1 is a ledge jump; any other value is a normal step. x and y are passed by
        // ref, so they may be rewritten to the jump's offset.
        int jump = mapMar.CheckJumpInPoint(roleDir, nextEventIdS, ref x, ref y);
        if (jump == 0)
        {
            return false;
        }
        if (jump == 1)
        {
            // The landing tile must be passable and free of other roles.
            if (!mapMar.CheckNodePass(tX + x, tY + y) || roleMar.CheckRoleCollision(this, tX + x, tY + y))
            {
                return false;
            }
            RoleJump(x, y);
            FollowMe(oldX, oldY);
            return true;
        }
        if (mapMar.WalkToSwim(nextSwitchIdS))
        {
            return false;
        }
        // 0 refuses the step, and 2 also requires a passable target tile. Any other value skips
        // that check.
        int swim = mapMar.SwitchMoveCheck(nextSwitchIdS);
        if (swim == 0)
        {
            return false;
        }
        if (swim == 2 && !mapMar.CheckNodePass(tX + x, tY + y))
        {
            return false;
        }
        // Roles and map objects on the target tile block every normal step.
        if (roleMar.CheckRoleCollision(this, tX + x, tY + y) || mapMar.CheckMutObjCollision(tX + x, tY + y, true))
        {
            return false;
        }
        MoveRole(x, y);
        FollowMe(oldX, oldY);
        return true;
    }

    /// <summary>The follower steps onto the tile the hero left.</summary>
    void FollowMe(int oldX, int oldY)
    {
        // With no follower, or one still walking, nothing moves.
        if (henchman == null || henchman.bMove)
        {
            return;
        }
        int dX = oldX - henchman.tX;
        int dY = oldY - henchman.tY;
        // Only a follower right next to the tile left moves. For example, a follower at (3,5) with
        // the hero leaving (4,5) gives dX 1 and dY 0, so it steps right.
        if (Mathf.Abs(dX) + Mathf.Abs(dY) != 1)
        {
            return;
        }
        // A positive dY picks up, so y grows upward.
        henchman.MoveRole(dX > 0 ? RoleDir.right : dX < 0 ? RoleDir.left : dY > 0 ? RoleDir.up : RoleDir.down);
    }

    protected override void OnFinishMove()
    {
        mapMar.SetUpBridgeTilesLayer(currEventIdE);
        mapMar.PassCheck(currEventIdE);
        mapMar.CheckMutObjTrigger(tX, tY);
        mapMar.CheckMapAnimShow(tX, tY);
        mapMar.PlayFCEffect(currFightIdE, this);
        bool bTask = mapMar.CheckTaskEventData(currStoryIdE);
        // A transfer only fires under player control and when no transfer is already running.
        bool bTrans = !bAutomation && !bTransfer
            && (mapMar.CheckNodeTransfer(currEventIdE, false) || mapMar.CheckNodeTransferX(currEventIdE, false));
        if (!bTrans)
        {
            GameData data = DataManager.I.currData;
            mapMar.HandleToFight(currFightIdE, bTask, bAutomation, data);
            if (!bAutomation)
            {
                mapMar.DoorplateInForWard(currEventIdE);
                mapMar.OpenLevel(currEventIdE);
                // Each step taken under player control lowers the no-encounter count by one.
                data.SubNoEncountCount(1);
            }
        }
        // RoleBase's own finish runs after all the map checks.
        base.OnFinishMove();
    }
}
