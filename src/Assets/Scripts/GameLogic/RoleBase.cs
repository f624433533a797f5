/*
 * Moves a tile-grid map character in a Unity scene and keeps its visuals in step. It tracks tile
 * coordinates, facing and a play state; the play state picks the one active tk2d sprite animator,
 * the shadow scale and the per-tile tween time. A single step runs MoveRole(dir), then GetStartID,
 * then the optional beforeMove veto, then the RoleManager collision query, then MoveRoleApply.
 * MoveRoleApply advances the tile coordinates at once and tweens the transform with DOTween. When
 * the tween ends, GetEndID samples event ids, moveFinish fires, and a one-frame coroutine drops
 * the role back to an idle state unless another step has already begun. Scripted paths are
 * MoveCtrlNode lists of MoveCtrlData entries walked in Order, Loop or PingPong style, fed one
 * entry at a time through two coroutines that hand off via bMoveToPoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RoleBase : MonoBehaviour
{
    #region Const

    /// <summary>
    /// Root of all animators. It is turned 180° about Y for left facing and bounced by RoleJump, so
    /// left and right can share the "_right" clips.
    /// </summary>
    public Transform allAnimation;
    /// <summary>
    /// Rescaled by SetShadowScale for each state and facing, and hidden while in the swim state.
    /// </summary>
    public Transform shadow;

    /// <summary>
    /// One animator per PlayState. Only the one matching playState is kept active (see
    /// SetAObjActive), and a null field is skipped everywhere.
    /// </summary>
    public tk2dSpriteAnimator tkSAnimIdle;
    public tk2dSpriteAnimator tkSAnimWalk;
    public tk2dSpriteAnimator tkSAnimRun;
    public tk2dSpriteAnimator tkSAnimBicycleIdle;
    public tk2dSpriteAnimator tkSAnimBicycle;
    public tk2dSpriteAnimator tkSAnimFishing;
    public tk2dSpriteAnimator tkSAnimFishingFinish;
    public tk2dSpriteAnimator tkSAnimSwim;

    /// <summary>
    /// Starts as nullDir in Awake, so the SetDirection(down) call in Start always counts as a
    /// change and plays a clip.
    /// </summary>
    public RoleDir roleDir { get; private set; }
    public PlayState playState { get; private set; }
    /// <summary>
    /// Tile coordinates. They are updated when a step begins, before the tween arrives, so during a
    /// move they already name the destination tile.
    /// </summary>
    public int tX { get; private set; }
    public int tY { get; private set; }
    /// <summary>
    /// True from MoveRoleApply until the tween completes. HandleMoveToPoint waits on it, and
    /// CheckCollision uses it to also block the tile being left.
    /// </summary>
    public bool bMove { get; protected set; }
    /// <summary>
    /// Seconds per one-tile tween. SetStepTime derives it from playState, and states it does not
    /// list keep the previous value.
    /// </summary>
    public float stepTime { get; protected set; }
    /// <summary>
    /// Read only by CheckBeginMove, so a change takes effect on the next step, not mid-tween.
    /// </summary>
    public bool bRun { get; set; }

    public bool bStopMove { get; protected set; }
    public MoveCtrlNode currMNode { get; protected set; }

    /// <summary>
    /// Invoked after every single-tile tween, one frame before the idle check in CheckContinueMove.
    /// </summary>
    public System.Action moveFinish;
    /// <summary>
    /// When set and it returns false, the step is vetoed; the role has already turned to face the
    /// direction by then.
    /// </summary>
    public System.Func<bool> beforeMove;
    public System.Action fishingfinish;
    /// <summary>
    /// Invoked at the end of every ChangePlayState call, even when the state did not change.
    /// </summary>
    public System.Action<PlayState> changeStateFinish;

    private IgnoreCollision ignoreCollision;
    
    /// <summary>
    /// Handshake between HandleMove and HandleMoveToPoint: true while one MoveCtrlData entry is
    /// running, and cleared by the entry coroutine so HandleMove fetches the next one.
    /// </summary>
    protected bool bMoveToPoint;

    public RoleReflection reflection { get; private set; }
    /// <summary>
    /// Layer index passed to tile-position lookups; it is 9 from Awake until ChangeMoveLayer is
    /// called.
    /// </summary>
    public int inLayer { get; private set; }

    protected RoleManager roleMar;
    protected MapManager mapMar;

    /// <summary>
    /// When true, MoveRoleUseDR steps while facing the opposite way, walking backward.
    /// </summary>
    public bool isBackset { get; set; }
    /// <summary>
    /// S fields are sampled before a step (layer 11 of the current and target tiles, layer 7 of the
    /// target). E fields are sampled after arrival (layers 11, 10 and 9 of the new tile). They are
    /// only written in this class.
    /// </summary>
    protected int currEventIdS;
    protected int nextEventIdS;
    protected int nextSwitchIdS;
    protected int currEventIdE;
    protected int currStoryIdE;
    protected int currFightIdE;
    #endregion

    #region Parent Call

    protected void Awake()
    {
        // Awake runs before Start, which needs roleMar for AddRole.
        mapMar = MapManager.Instance;
        roleMar = RoleManager.Instance;
        roleDir = RoleDir.nullDir;
        playState = PlayState.walk;
        inLayer = 9;
        ignoreCollision = new IgnoreCollision();
    }

    protected void OnDestroy()
    {
        // Guard so destruction does not throw when no manager reference was cached.
        if (roleMar != null)
        {
            roleMar.RemoveRole(this);
        }
    }

    protected void Start()
    {
        roleMar.AddRole(this);
        // Every animator is hidden first; the ChangePlayState(idle) call below then re-enables
        // only the idle one.
        HandleAnimObjShow(tkSAnimIdle, false);
        HandleAnimObjShow(tkSAnimWalk, false);
        HandleAnimObjShow(tkSAnimRun, false);
        HandleAnimObjShow(tkSAnimBicycleIdle, false);
        HandleAnimObjShow(tkSAnimBicycle, false);
        HandleAnimObjShow(tkSAnimFishing, false);
        HandleAnimObjShow(tkSAnimFishingFinish, false);
        HandleAnimObjShow(tkSAnimSwim, false);

        // These must be assigned before SetDirection, because it calls SetShadowScale, which reads
        // them while playState is still walk from Awake.
        ssNormal = new Vector3(0.6F, 0.7F, 1F);
        ssBicycle = new Vector3(0.9F, 0.7F, 1F);

        SetDirection(RoleDir.down);
        // SetDirection above played the walk clip, since the state is still walk; this switch
        // hides it and plays idle_back.
        ChangePlayState(PlayState.idle);
    }
    #endregion

    #region Reflection

    public void AddRoleReflection()
    {
        // Any existing reflection is destroyed first, so the null check below always passes and a
        // fresh child object is built and initialised with this role.
        RemoveRoleReflection();
        if (reflection == null)
        {
            GameObject reflectionGO = new GameObject("reflection");
            reflectionGO.transform.parent = this.transform;
            reflection = reflectionGO.AddComponent<RoleReflection>();
            reflection.Init(this);
        }
    }

    public void RemoveRoleReflection()
    {
        if (reflection != null)
        {
            GameObject.Destroy(reflection.gameObject);
            reflection = null;
        }
    }

    public bool IsShowRoleReflection
    {
        // False when no reflection exists, and the setter does nothing then. Other methods check
        // it before forwarding position, direction or state, so a hidden reflection is not
        // updated.
        get
        {
            if (reflection == null) return false;
            return reflection.gameObject.activeSelf;
        }
        set
        {
            if (reflection != null)
            {
                reflection.gameObject.SetActive(value);
            }
        }
    }

    #endregion

    #region Role_Normal

    /// <summary>
    /// Up is +y. For example, at (3,5) facing down this yields (3,4); with nullDir it yields the
    /// role's own tile.
    /// </summary>
    public void GetForwardPoint(out int x, out int y)
    {
        x = tX;
        y = tY;
        switch (roleDir)
        {
            case RoleDir.up: y += 1; break;
            case RoleDir.down: y -= 1; break;
            case RoleDir.left: x -= 1; break;
            case RoleDir.right: x += 1; break;
        }
    }

    /// <summary>
    /// Mirror of GetForwardPoint: the tile directly behind the facing.
    /// </summary>
    public void GetBackPoint(out int x, out int y)
    {
        x = tX;
        y = tY;
        switch (roleDir)
        {
            case RoleDir.up: y -= 1; break;
            case RoleDir.down: y += 1; break;
            case RoleDir.left: x += 1; break;
            case RoleDir.right: x -= 1; break;
        }
    }

    public void ChangeMoveLayer(int layer)
    {
        this.inLayer = layer;

        // Re-snapping to the same tile makes the world position pick up the new layer.
        this.SetRolePoint(tX, tY);
    }

    public void SetRolePoint(int x, int y)
    {
        // With no event map loaded the call is ignored. Otherwise it teleports without a tween and
        // leaves bMove and any running tween alone.
        if (mapMar.currMap.eventMap == null)
        {
            return;
        }
        this.tX = x;
        this.tY = y;
        transform.position = mapMar.currMap.eventMap.GetTilePosition(this.tX, this.tY, this.inLayer);

        if (IsShowRoleReflection)
        {
            reflection.SetPos();
        }
    }

    public void CancelBicycle()
    {
        // Only the bicycle states change; a moving rider keeps moving as walk, and a standing
        // rider becomes idle.
        if (playState == PlayState.bicycle)
        {
            ChangePlayState(PlayState.walk);
        }
        else if (playState == PlayState.bicycle_idle)
        {
            ChangePlayState(PlayState.idle);
        }
    }

    public void ChangeStateAndIdle(PlayState state)
    {
        // CheckEndMove then settles the new state. For example, walk or run end as idle, bicycle
        // ends as bicycle_idle, and swim stays swim.
        ChangePlayState(state);
        CheckEndMove();
    }

    /// <summary>
    /// dX and dY are offsets, not absolute coordinates.
    /// </summary>
    protected void MoveRole(int dX, int dY)
    {
        if (mapMar.currMap.eventMap == null) return;
        CheckBeginMove();
        MoveRoleApply(dX, dY);
    }

    private void MoveRoleApply(int dX, int dY)
    {
        // Coordinates change before the tween, so collision checks see the destination at once.
        // The linear ease keeps chained steps at constant speed.
        tX += dX;
        tY += dY;

        bMove = true;

        Vector3 toVec = mapMar.GetMapNodeWorldPos(tX, tY, this.inLayer);
        var tween = transform.DOMove(toVec, stepTime).SetEase(Ease.Linear);
        tween.OnComplete(OnFinishMoveIn);
    }
    
    // units； height of jump; time unit:second
    protected void RoleJump(int dX, int dY)
    {
        // stepTime is overridden after CheckBeginMove, because a state change there would reset
        // it. The horizontal move and the 3.5-unit arc then share 0.3 s, and SetStepTime restores
        // the state's value once the jump ends.
        CheckBeginMove();
        stepTime = 0.3f;
        // The arc is in allAnimation's local space and lands back at the same local position,
        // while the root transform carries the tile move.
        var seq = allAnimation.DOLocalJump(allAnimation.localPosition, 3.5f, 1, stepTime).SetEase(Ease.Linear);
        seq.OnComplete(()=>
        { 
            SetStepTime();
        });
        MoveRoleApply(dX, dY);
    }

    private void OnFinishMoveIn()
    {
        // End ids are taken before OnFinishMove, so moveFinish handlers and overrides see the
        // arrived tile's ids.
        GetEndID();
        OnFinishMove();
    }

    protected virtual void OnFinishMove()
    {
        bMove = false;
        if (moveFinish != null)
        {
            moveFinish();
        }
        this.StartCoroutine(CheckContinueMove());
    }

    private IEnumerator CheckContinueMove()
    {
        // Waiting one frame lets a moveFinish handler or a per-frame mover start the next step. If
        // one does, bMove is true again and the walk or run clip keeps playing instead of flicking
        // to idle.
        yield return null;
        if (!bMove)
        {
            CheckEndMove();
        }
    }
    #endregion

    #region Role_Util


    public Vector3 GetHeadPos()
    {
        // Always uses layer 11, regardless of inLayer, then lifts by the state's height.
        Vector3 curPos = mapMar.currMap.eventMap.GetTilePosition(tX, tY, 11);
        curPos.y += GetRoleHeight();
        return curPos;
    }

    public float GetRoleHeight()
    {
        // 4.6 for every state except the two bicycle states, which use 5.2.
        float height = 4.6f;

        switch (playState)
        {
            case PlayState.idle:
            case PlayState.walk:
            case PlayState.run:
                break;
            case PlayState.bicycle_idle:
            case PlayState.bicycle:
                height = 5.2f;
                break;
        }

        return height;
    }

    public void UseIgnoreCollision(bool bUse,bool bAll)
    {
        // bUse turns ignoring on. bAll ignores every role; otherwise only roles in ignoreList are
        // ignored.
        ignoreCollision.bIgnore = bUse;
        ignoreCollision.bApplyAll = bAll;
    }

    public void ResetIgnoreList(List<RoleBase> roles)
    {
        // Keeps the caller's list itself, so later changes to that list take effect here.
        ignoreCollision.ignoreList = roles;
    }

    public void ResetIgnoreList(RoleBase role)
    {
        // Replaces any earlier list with a fresh one-element list.
        ignoreCollision.ignoreList = new List<RoleBase>();
        ignoreCollision.ignoreList.Add(role);
    }

    public bool CheckCollision(RoleBase role,int x,int y)
    {
        // The role argument is the one asking. When it is exempted, false is returned without
        // looking at tiles; otherwise the tile test below decides.
        if (ignoreCollision.bIgnore)
        {
            if (ignoreCollision.bApplyAll)
            {
                return false;
            }
            else if (ignoreCollision.ignoreList.Contains(role))
            {
                return false;
            }
        }
        return CheckCollision(x, y);
    }

    public bool CheckCollision(int x, int y)
    {
        // An inactive role never blocks.
        if (!this.gameObject.activeSelf)
        {
            return false;
        }

        if (this.tX==x
            && this.tY==y)
        {
            return true;
        }

        if (bMove)
        {
            // 未移动完成，添加阻挡
            int nX = tX;
            int nY = tY;
            switch (roleDir)
            {
                case RoleDir.up: nY -= 1; break;
                case RoleDir.down: nY += 1; break;
                case RoleDir.left: nX += 1; break;
                case RoleDir.right: nX -= 1; break;
            }
            if (nX == x && nY == y)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsInPoint(int x,int y)
    {
        // Like CheckCollision, but only the current tile counts; an in-progress move is ignored.
        if (!this.gameObject.activeSelf)
        {
            return false;
        }

        if (this.tX == x && this.tY == y)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region Role_Play

    // 用于移动前
    public void CheckBeginMove()
    {
        // idle becomes run or walk per bRun, walk and run swap to match bRun, and bicycle_idle
        // becomes bicycle. Other states, such as bicycle, fishing and swim, are left as they are.
        if (playState == PlayState.idle)
        {
            if (bRun)
            {
                ChangePlayState(PlayState.run);
            }
            else
            {
                ChangePlayState(PlayState.walk);
            }
        }
        else if (playState == PlayState.walk)
        {
            if (bRun)
            {
                ChangePlayState(PlayState.run);
            }
        }
        else if (playState == PlayState.run)
        {
            if (!bRun)
            {
                ChangePlayState(PlayState.walk);
            }
        }
        else if (playState == PlayState.bicycle_idle)
        {
            ChangePlayState(PlayState.bicycle);
        }
    }

    // 用于移动失败
    public void CheckEndMove()
    {
        // The idle states and swim return unchanged, and bicycle becomes bicycle_idle. Everything
        // else, including walk, run and both fishing states, becomes idle.
        if (playState == PlayState.idle
            || playState == PlayState.bicycle_idle
            || playState == PlayState.swim_idle)
        {
            return;
        }
        if (playState == PlayState.bicycle 
            || playState == PlayState.bicycle_idle)
        {
            ChangePlayState(PlayState.bicycle_idle);
        }
        else if (playState == PlayState.swim)
        {
            return;
        }
        else
        {
            ChangePlayState(PlayState.idle);
        }
    }

    public void SetDirection(RoleDir dir)
    {
        if (allAnimation == null)
        {
            return;
        }
        // A clip plays only when the facing actually changes. The same direction or nullDir just
        // refreshes the shadow and reflection.
        switch (dir)
        {
            case RoleDir.up:
                if (roleDir != RoleDir.up)
                {
                    allAnimation.rotation = Quaternion.identity;
                    roleDir = RoleDir.up;
                    ChangePlayAnimation();
                }
                break;
            case RoleDir.down:
                if (roleDir != RoleDir.down)
                {
                    allAnimation.rotation = Quaternion.identity;
                    roleDir = RoleDir.down;
                    ChangePlayAnimation();
                }
                break;
            case RoleDir.left:
                // Left reuses the right-facing clips, mirrored by the root's Y rotation.
                if (roleDir != RoleDir.left)
                {
                    allAnimation.rotation = Quaternion.Euler(new Vector3(0, 180.0f, 0));    // 角色转身前后的站立位置
                    roleDir = RoleDir.left;
                    ChangePlayAnimation();
                }
                break;
            case RoleDir.right:
                if (roleDir != RoleDir.right)
                {
                    allAnimation.rotation = Quaternion.identity;
                    roleDir = RoleDir.right;
                    ChangePlayAnimation();
                }
                break;
        }

        SetShadowScale();

        if (IsShowRoleReflection)
        {
            reflection.SetDirection(dir);
        }
    }

    public static RoleDir DirectionReverse(RoleDir dir)
    {
        // nullDir and any other value map to nullDir.
        switch (dir)
        {
            case RoleDir.up: return RoleDir.down;
            case RoleDir.down: return RoleDir.up;
            case RoleDir.left: return RoleDir.right;
            case RoleDir.right: return RoleDir.left;
        }
        return RoleDir.nullDir;
    }

    public int Distance(RoleBase role)
    {
        // Same row or column gives the exact tile gap. Otherwise the Euclidean length is rounded:
        // dx=1, dy=2 gives √5≈2.236, so 2.
        if (role.tX == tX)
        {
            return Mathf.RoundToInt(Mathf.Abs(role.tY - tY));
        }
        else if (role.tY == tY)
        {
            return Mathf.RoundToInt(Mathf.Abs(role.tX - tX));
        }
        else
        {
            return Mathf.RoundToInt(new Vector2(role.tX - tX, role.tY - tY).magnitude);
        }
    }

    public float DistanceF(RoleBase role)
    {
        // Same rule as Distance, returned as a float.
        if (role.tX == tX)
        {
            return Mathf.Round(Mathf.Abs(role.tY - tY));
        }
        else if (role.tY == tY)
        {
            return Mathf.Round(Mathf.Abs(role.tX - tX));
        }
        else
        {
            return Mathf.Round(new Vector2(role.tX - tX, role.tY - tY).magnitude);
        }
    }

    public RoleDir TowardToRole(RoleBase role)
    {
        int dX = role.tX - tX;
        int dY = role.tY - tY;
        RoleDir dir = RoleDir.nullDir;
        // The larger axis offset wins. Ties go horizontal: (2,2) gives right, (-2,2) left, (2,-2)
        // right, (-2,-2) left. The same tile (0,0) gives right. The role is also turned to the
        // result.
        if (dY >= 0 && dX >= 0)
        {
            if (dY > dX)
            {
                dir = RoleDir.up;
            }
            else
            {
                dir = RoleDir.right;
            }
        }
        else if (dY >= 0 && dX < 0)
        {
            if (dY > Mathf.Abs(dX))
            {
                dir = RoleDir.up;
            }
            else
            {
                dir = RoleDir.left;
            }
        }
        else if (dY < 0 && dX >= 0)
        {
            if (Mathf.Abs(dY) > dX)
            {
                dir = RoleDir.down;
            }
            else
            {
                dir = RoleDir.right;
            }
        }
        else
        {
            if (dY < dX)
            {
                dir = RoleDir.down;
            }
            else
            {
                dir = RoleDir.left;
            }
        }

        SetDirection(dir);

        return dir;
    }

    public void ChangePlayState(PlayState state)
    {
        // The old state's animator is hidden before playState changes, because SetAObjActive reads
        // playState. Calling with the current state replays its clip.
        SetAObjActive(false);
        this.playState = state;
        SetAObjActive(true);

        SetShadowScale();
        SetStepTime();
        ChangePlayAnimation();
        // The shadow is hidden only for swim.
        shadow.gameObject.SetActive(playState != PlayState.swim);
        
        if (IsShowRoleReflection)
        {
            reflection.ChangePlayState(state);
        }
        if (changeStateFinish != null)
        {
            changeStateFinish(state);
        }
    }

    private void SetAObjActive(bool bA)
    {
        // States not listed here, such as swim_idle, toggle no object.
        switch (playState)
        {
            case PlayState.idle:
                HandleAnimObjShow(tkSAnimIdle, bA);
                break;
            case PlayState.walk:
                HandleAnimObjShow(tkSAnimWalk, bA);
                break;
            case PlayState.run:
                HandleAnimObjShow(tkSAnimRun, bA);
                break;
            case PlayState.bicycle_idle:
                HandleAnimObjShow(tkSAnimBicycleIdle, bA);
                break;
            case PlayState.bicycle:
                HandleAnimObjShow(tkSAnimBicycle, bA);
                break;
            case PlayState.fishing:
                HandleAnimObjShow(tkSAnimFishing, bA);
                break;
            case PlayState.fishing_finish:
                HandleAnimObjShow(tkSAnimFishingFinish, bA);
                break;
            case PlayState.swim:
                HandleAnimObjShow(tkSAnimSwim, bA);
                break;
        }
    }

    private void HandleAnimObjShow(tk2dSpriteAnimator tkSAnim,bool bShow)
    {
        if (tkSAnim != null)
        {
            tkSAnim.gameObject.SetActive(bShow);
        }
    }

    /// <summary>
    /// Zero until Start assigns them.
    /// </summary>
    Vector3 ssNormal;
    Vector3 ssBicycle;
    private void SetShadowScale()
    {
        // The wider bicycle shadow is used only when facing sideways. States not listed, such as
        // fishing and swim, keep the last scale.
        switch (playState)
        {
            case PlayState.idle:
            case PlayState.walk:
            case PlayState.run:
                shadow.localScale = ssNormal;
                break;
            case PlayState.bicycle_idle:
            case PlayState.bicycle:
                if (roleDir == RoleDir.left || roleDir == RoleDir.right)
                {
                    shadow.localScale = ssBicycle;
                }
                else
                {
                    shadow.localScale = ssNormal;
                }
                break;
        }
    }

    protected void SetStepTime()
    {
        // Walk takes 0.3 s per tile, run and swim take half that, and bicycle a quarter. Other
        // states keep the last value, which RoleJump relies on.
        switch (playState)
        {
            case PlayState.walk:
                stepTime = 0.3f;
                break;
            case PlayState.run:
            case PlayState.swim:
                stepTime = 0.15f;
                break;
            case PlayState.bicycle:                
                stepTime = 0.075f;
                break;
        }
    }

    private void ChangePlayAnimation()
    {
        // Up plays "_forward", down "_back", and left or right "_right"; nullDir plays nothing.
        switch (playState)
        {
            case PlayState.idle:
                if (tkSAnimIdle != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimIdle.Play("idle_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimIdle.Play("idle_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimIdle.Play("idle_right");
                            break;
                    }
                }
                break;
            case PlayState.walk:
                if (tkSAnimWalk != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimWalk.Play("walk_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimWalk.Play("walk_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimWalk.Play("walk_right");
                            break;
                    }
                }
                break;
            case PlayState.run:
                if (tkSAnimRun != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimRun.Play("run_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimRun.Play("run_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimRun.Play("run_right");
                            break;
                    }
                }
                break;
            case PlayState.bicycle_idle:
                if (tkSAnimBicycleIdle != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimBicycleIdle.Play("bicycle_idle_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimBicycleIdle.Play("bicycle_idle_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimBicycleIdle.Play("bicycle_idle_right");
                            break;
                    }
                }
                break;
            case PlayState.bicycle:
                if (tkSAnimBicycle != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimBicycle.Play("bicycle_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimBicycle.Play("bicycle_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimBicycle.Play("bicycle_right");
                            break;
                    }
                }
                break;
            case PlayState.fishing:
                if (tkSAnimFishing != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimFishing.Play("fishing_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimFishing.Play("fishing_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimFishing.Play("fishing_right");
                            break;
                    }
                }
                break;
            case PlayState.fishing_finish:
                if (tkSAnimFishingFinish != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimFishingFinish.Play("fishing_finish_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimFishingFinish.Play("fishing_finish_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimFishingFinish.Play("fishing_finish_right");
                            break;
                    }
                    // The handler is assigned, not added, so replaying the state does not stack
                    // callbacks.
                    tkSAnimFishingFinish.AnimationCompleted = HandleFishingFinish;
                }
                break;
            case PlayState.swim:
                if (tkSAnimSwim != null)
                {
                    switch (roleDir)
                    {
                        case RoleDir.up:
                            tkSAnimSwim.Play("swim_forward");
                            break;
                        case RoleDir.down:
                            tkSAnimSwim.Play("swim_back");
                            break;
                        case RoleDir.left:
                        case RoleDir.right:
                            tkSAnimSwim.Play("swim_right");
                            break;
                    }
                }
                break;
        }
    }

    private void HandleFishingFinish(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
    {
        if (fishingfinish != null)
        {
            fishingfinish();
        }
    }
    #endregion

    #region Move_Role

    public bool MoveRole(RoleDir dir)
    {
        // The role turns even when the step is later rejected, so a blocked role still faces the
        // way it tried. Returns whether a step started.
        if (roleDir != dir)
        {
            SetDirection(dir);
        }

        // Both offsets start at 0, since GetOffset sets only one axis.
        int x = 0;
        int y = 0;
        GetOffset(dir, ref x, ref y);

        GetStartID(x, y);

        return CheckBeforeMove(x, y);
    }

    public bool MoveRoleDR(RoleDir dir)
    {
        // The role faces opposite to dir but moves along dir, a backward step.
        RoleDir reverseDir = DirectionReverse(dir);

        if (roleDir != reverseDir)
        {
            SetDirection(reverseDir);
        }

        int x = 0;
        int y = 0;
        GetOffset(dir, ref x, ref y);
        GetStartID(x, y);

        return CheckBeforeMove(x, y);
    }

    public bool MoveRoleUseDR(RoleDir dir)
    {
        if (isBackset)
        {
            return MoveRoleDR(dir);
        }
        return MoveRole(dir);
    }

    private bool CheckBeforeMove(int x,int y)
    {
        // No hook means no veto; a hook returning false stops the step before collision is
        // checked.
        if (beforeMove == null)
        {
            return MoveRoleCheck(x, y);
        }
        else if (beforeMove())
        {
            return MoveRoleCheck(x, y);
        }
        return false;
    }

    /// <summary>
    /// Virtual so subclasses can add conditions. The target is (tX+x, tY+y). Scripted paths only
    /// call this once bMove is false.
    /// </summary>
    protected virtual bool MoveRoleCheck(int x,int y)
    {
        if (roleMar.CheckRoleCollision(this, tX + x, tY + y))
        {
            return false;
        }

        MoveRole(x, y);

        return true;
    }
    #endregion

    #region 脚本相关

    protected void GetOffset(RoleDir dir,ref int x,ref int y)
    {
        switch (dir)
        {
            case RoleDir.up: y = 1; break;
            case RoleDir.down: y = -1; break;
            case RoleDir.left: x = -1; break;
            case RoleDir.right: x = 1; break;
        }
    }

    protected void GetStartID(int x,int y)
    {
        // Ids are recorded even when the step is then refused.
        currEventIdS = mapMar.GetNodeEvent(this.tX, this.tY, 11);
        nextEventIdS = mapMar.GetNodeEvent(this.tX + x, this.tY + y, 11);
        nextSwitchIdS = mapMar.GetNodeEvent(this.tX + x, this.tY + y, 7);
    }

    protected void GetEndID()
    {
        currEventIdE = mapMar.GetNodeEvent(this.tX, this.tY, 11);
        currStoryIdE = mapMar.GetNodeEvent(this.tX, this.tY, 10);
        currFightIdE = mapMar.GetNodeEvent(this.tX, this.tY, 9);
    }
    #endregion

    #region Contorl_by_write
    public void StartMove(MoveCtrlNode node)
    {
        StartMove(node, null);
    }

    public virtual void StartMove(MoveCtrlNode node,System.Action finishPath)
    {
        if (node != null)
        {
            // This also stops CheckContinueMove and any earlier path, but not a tween in flight.
            // Reset rewinds the cursor according to bReverse.
            this.StopAllCoroutines();
            currMNode = node;
            currMNode.Reset();
            bMoveToPoint = false;
            this.StartCoroutine(HandleMove(finishPath));
        }
        else
        {
            // A null node completes immediately through finishPath.
            if (finishPath != null)
            {
                finishPath();
            }
        }
    }

    public void StopMove()
    {
        // A tween already running still finishes and fires moveFinish.
        currMNode = null;
        this.StopAllCoroutines();
        bMoveToPoint = false;
    }

    protected IEnumerator HandleMove(System.Action finishPath)
    {
        MoveCtrlData mcData;
        while (true)
        {
            // Polls every frame and fetches the next entry only after the entry coroutine clears
            // bMoveToPoint.
            if (!bMoveToPoint)
            {
                bMoveToPoint = true;
                mcData = currMNode.Next();
                // Only Order mode, or an empty list, yields null. Loop and PingPong run until
                // StopMove or a new StartMove. currMNode is cleared only when finishPath is
                // supplied.
                if(mcData==null)
                {
                    if (finishPath != null)
                    {
                        currMNode = null;
                        finishPath();
                    }
                    break;
                }

                // Runs on this MonoBehaviour, so StopAllCoroutines ends it along with HandleMove.
                this.StartCoroutine(HandleMoveToPoint(mcData.roleDir, mcData.step, mcData.standTime));
            }

            yield return null;
        }
    }

    protected virtual IEnumerator HandleMoveToPoint(RoleDir dir, int step,float sdTime)
    {
        // nullDir defaults to up. A negative step flips the direction, so -3 with up means 3 tiles
        // down.
        if (dir == RoleDir.nullDir)
        {
            dir = RoleDir.up;
        }
        if (step < 0)
        {
            step = Mathf.Abs(step);
            dir = DirectionReverse(dir);
        }

        // A zero-step entry only turns the role and waits standTime seconds.
        if (step == 0)
        {
            if (roleDir != dir)
            {
                SetDirection(dir);
            }
            yield return new WaitForSeconds(sdTime);
            bMoveToPoint = false;
        }
        else
        {
            // mpCount counts attempts, and a blocked attempt is taken back, so the role retries
            // every frame until the tile frees. With step 2, counts 1 and 2 move, and 3 ends once
            // the second tween has landed.
            int mpCount = 0;
            while (true)
            {
                if (!bMove)
                {
                    mpCount += 1;
                    if(mpCount>step)
                    {
                        bMoveToPoint = false;
                        break;
                    }
                    else 
                    {
                        if (!MoveRoleUseDR(dir))
                        {
                            mpCount -= 1;
                        }
                    }
                }
                yield return null;
            } 
        }
    }
    #endregion
}

/// <summary>
/// A serializable scripted path. index is the cursor Next advances, and bReverse both flips the
/// walk order and reflects the stored directions.
/// </summary>
[System.Serializable]
public class MoveCtrlNode
{
    public PlayStyle playStyle;
    public List<MoveCtrlData> moveDatas;
    public MoveCtrlNode()
    {
        moveDatas = new List<MoveCtrlData>();
    }

    public int index { get; set; }
    public bool bReverse { get; set; }
    public void Reset()
    {
        if (bReverse)
        {
            // A reversed walk starts at Count so the first Next returns Count-1; a forward walk
            // starts at -1 so it returns 0.
            index = moveDatas.Count;    // 倒序：角色被阻挡后，最后一个已走过，会跳过该节点。起始设为Count[+1]
        }
        else
        {
            index = -1;
        }
    }

    public MoveCtrlData Next()
    {
        // An empty list always ends the path.
        if (moveDatas.Count < 1)
        {
            return null;
        }

        // 一定要从-1开始！
        if (playStyle == PlayStyle.Order)
        {
            if (!bReverse)
            {
                index += 1;
                if (index >= moveDatas.Count)
                {
                    return null;
                }
            }
            else
            {
                index -= 1;
                if (index < 0)
                {
                    return null;
                }
            }
        }
        else if (playStyle == PlayStyle.Loop)
        {
            if (!bReverse)
            {
                index += 1;
                if (index >= moveDatas.Count)
                {
                    index = 0;
                }
            }
            else
            {
                index -= 1;
                if (index < 0)
                {
                    index = moveDatas.Count-1;
                }
            }
        }
        else if (playStyle == PlayStyle.PingPong)
        {
            // With 3 entries it visits 0, 1, 2, then 2 again with its direction flipped, then 1
            // and 0 flipped, then 0 unflipped. The path retraces itself.
            if (!bReverse)
            {
                index += 1;
                if (index >= moveDatas.Count)
                {
                    index = moveDatas.Count-1;
                    Reverse();
                }
            }
            else
            {
                index -= 1;
                if (index < 0)
                {
                    index = 0;
                    Reverse();
                }
            }
        }
        return moveDatas[index];
    }

    public void Reverse()
    {
        // Directions are flipped on the stored entries themselves; Clone copies each entry, so
        // reversing a clone leaves the source alone.
        bReverse = !bReverse;
        foreach (MoveCtrlData data in moveDatas)
        {
            data.roleDir = RoleBase.DirectionReverse(data.roleDir);
        }
    }

    public MoveCtrlNode Clone()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.playStyle = playStyle;
        foreach (MoveCtrlData data in moveDatas)
        {
            node.moveDatas.Add(data.Clone());
        }
        // The cursor and direction are copied too, so a clone continues where the source stood.
        node.index = index;
        node.bReverse = bReverse;

        return node;
    }
}

[System.Serializable]
public class MoveCtrlData:System.Object
{
    public RoleDir roleDir;
    public int step;
    public float standTime;
    /// <summary>
    /// standTime defaults to 0.1 s and is used only as the wait of a zero-step entry.
    /// </summary>
    public MoveCtrlData(RoleDir dir, int step, float sdTime = 0.1f)
    {
        this.roleDir = dir;
        this.step = step;
        this.standTime = sdTime;
    }

    public MoveCtrlData Clone()
    {
        return new MoveCtrlData(this.roleDir, this.step,this.standTime);
    }
}

public class IgnoreCollision
{
    public bool bIgnore;
    public bool bApplyAll;
    public List<RoleBase> ignoreList;
    public IgnoreCollision()
    {
        // Starts empty, so bIgnore without bApplyAll exempts nobody until a list is set.
        ignoreList = new List<RoleBase>();
    }
}
