/*
 * Turns touch input into grid movement and handles the on-screen buttons for the field map. A
 * press on the free move area or on the cross key fixes an anchor point. Each frame, Update
 * measures the drag from that anchor and picks one of four directions for HandleMovePlayer, which
 * turns the player on a short tap and keeps walking while held. The Y and B buttons toggle bicycle
 * and running, and each one switches the other off. A is the action key that checks the tile in
 * front of the player, and step events show or remove the fishing rod panel.
 */
using UnityEngine;
using System.Collections;

public class Panel_Control : MonoBehaviour
{
    public GameObject btnY; 
    public GameObject btnB;
    public GameObject btnA;
    public UITexture arrows;
    public GameObject btnMove;
    public GameObject crosskey;

    public CrossKey btnUp;
    public CrossKey btnLeft;
    public CrossKey btnDown;
    public CrossKey btnRight;
    public Transform arrowsCK;

    /// <summary>
    /// Last direction shown on the cross key, so its highlight is redrawn only when the direction
    /// changes.
    /// </summary>
    private RoleDir recordDir = RoleDir.nullDir;
    private PlayerControl playerCtrl;
    private MapManager mapMar;
    private bool bBicycle = false;
    private bool bRun = false;
    /// <summary>
    /// The two press flags for the move area and the cross key; each press callback ignores its own
    /// press while the other flag is set, so only one steers at a time.
    /// </summary>
    private bool bCtrlPass = false;
    /// <summary>
    /// Time spent holding in one press, and whether this press has already done its first turn or
    /// step; both are cleared on every press or release.
    /// </summary>
    private float timeCount = 0;
    private bool bHandle = false;

    private bool bCrossPass = false;

    public static Panel_Control Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        // The listener is added here and removed in OnDestroy, so step events reach only a live
        // panel.
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        EventManager.AddEventListener("MOE_PLAYER_STEP", ShowFishingRod);
    }

    void OnDestroy()
    {
        Instance = null;
        EventManager.RemoveEventListener("MOE_PLAYER_STEP", ShowFishingRod);
    }

    // Use this for initialization
    void Start()
    {
        playerCtrl = PlayerControl.Instance;
        mapMar = MapManager.Instance;
        recordDir = RoleDir.nullDir;
        UIEventListener.Get(btnY).onClick = BtnYCB;
        UIEventListener.Get(btnB).onClick = BtnBCB;
        UIEventListener.Get(btnA).onClick = BtnACB;
        UIEventListener.Get(btnMove).onPress = BtnMoveCB;
        UIEventListener.Get(crosskey).onPress = BtnCrossCB;
        arrows.gameObject.SetActive(false);
        // Both radii are in this panel's local units: drags shorter than 15 are ignored and the
        // arrow graphic stops growing at 230.
        ignoreRadius = 15f;
        maxRadius = 230f;

        // Buttons start grayed; CheckShow lifts the gray once loading ends if the player is
        // already biking or running.
        CheckButtonAction();
        SetGray(btnB, true);
        SetGray(btnY, true);
        UseCrossKey(Panel_SystemSetting.GetIsOldOperate());
        StartCoroutine(CheckShow());
    }

    public void CheckButtonAction()
    {
        var dataMgr = DataManager.I.currData;
        // Each button is shown only if the current data holds the matching item id.
        ActionRunShoes(dataMgr.HasItem(3037));
        ActionBicycle(dataMgr.HasItem(3038));
    }

    IEnumerator CheckShow()
    {
        // Waits a frame at a time until scene loading ends, so the player's state has settled
        // before the buttons copy it.
        while (HandleLoadScene.bLoading)
            yield return null;
        if (playerCtrl.playState == PlayState.bicycle_idle ||
            playerCtrl.playState == PlayState.bicycle)
        {
            bBicycle = true;
            SetGray(btnY, false);
        }
        else
        {
            bRun = playerCtrl.bRun;
            SetGray(btnB, !playerCtrl.bRun);
        }
    }

    public void ResetBicycleBtn(bool bAct)
    {
        // Nothing happens when the state is unchanged, so repeated calls don't redo the tint.
        if (bBicycle == bAct)
            return;

        bBicycle = bAct;
        SetGray(btnY, !bAct);
    }

    public void ResetRunBtn(bool bAct)
    {
        if (bRun == bAct)
            return;
        if (PlayerControl.Instance == null)
            return;
        
        bRun = bAct;
        // Unlike ResetBicycleBtn, this also writes the running flag back into the player
        // controller.
        PlayerControl.Instance.bRun = bAct;
        SetGray(btnB, !bAct);
    }

    public void UseCrossKey(bool bUse)
    {
        crosskey.SetActive(bUse);
    }

    void BtnMoveCB(GameObject go, bool state)
    {
        if (bCrossPass)
            return;
        bCtrlPass = state;
        timeCount = 0;
        bHandle = false;
        if(state){
            // The anchor is the world point of the press, and the arrow graphic is drawn from
            // there.
            fixedPoint = UICamera.lastWorldPosition;
            arrows.transform.position = fixedPoint;
        }else
            arrows.gameObject.SetActive(false);
    }

     void BtnCrossCB(GameObject go, bool state)
    {
        if (bCtrlPass)
            return;
        bCrossPass = state;
        timeCount = 0;
        bHandle = false;
        if (state)
            fixedPoint = crosskey.transform.position;
        else{
            ResetCrossKey();
            recordDir = RoleDir.nullDir;
        }
    }
    
    void Update()
    {
        if (mapMar.currMap.eventMap == null)
            return;

        if (MonoSingleton<BattleMgr>.Instance.battling)
            return;
        
        // Screen position of the chosen touch; it is moved into world space below only while a
        // press is active.
        Vector3 nearPos = GetNearTouchPos();
        float distance = 0;

        if (bCtrlPass || bCrossPass)
        {
            nearPos = GameUIControl.Instance.mCamera.ScreenToWorldPoint(nearPos);
            Vector3 pos1 = this.transform.InverseTransformPoint(nearPos);
            Vector3 pos2 = this.transform.InverseTransformPoint(fixedPoint);
            // Both points are taken into this transform's local space, so the radii compare
            // against UI units, not world units.
            distance = (pos1 - pos2).magnitude;

            if (distance >= ignoreRadius)
            {
                float atan = Mathf.Atan2(nearPos.y - fixedPoint.y, nearPos.x - fixedPoint.x);
                // Radians to degrees; the arrow gets 90 less, so a straight upward drag (90°)
                // gives it no rotation.
                float ratan = atan / 3.1415926f * 180;
                if (bCtrlPass)
                {
                    arrows.transform.rotation = Quaternion.AngleAxis(ratan - 90, Vector3.forward);
                    if (distance > maxRadius)
                        distance = maxRadius;
                    // The arrow stretches with the drag, e.g. a distance of 300 is drawn with
                    // height 230.
                    arrows.height = (int)distance;
                }
                else if (bCrossPass)
                {
                    arrowsCK.transform.rotation = Quaternion.AngleAxis(ratan, Vector3.forward);
                }
            }
            else if (bCtrlPass)
            {
                if (arrows.gameObject.activeSelf)
                    arrows.gameObject.SetActive(false);
            }else{
                ResetCrossKey();
                recordDir = RoleDir.nullDir;
            }
        }

        // Direction is chosen only while the player is idle, so a step in progress or a transfer,
        // push or fishing isn't broken into.
        if (playerCtrl.bMove || playerCtrl.bTransfer || playerCtrl.bPushing || playerCtrl.bFishing)
            return;
        
        if (bCtrlPass || bCrossPass)
        {
            // This offset is in world space, while the distance check used local space.
            Vector3 diff = nearPos - fixedPoint;
            if (distance < ignoreRadius)
                return;
            if (bCtrlPass && !arrows.gameObject.activeSelf)
                arrows.gameObject.SetActive(true);
            // Splits the plane into four quarters by the larger axis. For (3, 5) up wins; for (5,
            // 5) the tie goes to right; in the left half a tie goes to left.
            if (diff.y >= 0 && diff.x >= 0)
            {
                if (diff.y > diff.x)
                {
                    HandleMovePlayer(RoleDir.up);
                }
                else
                {
                    HandleMovePlayer(RoleDir.right);
                }
            }
            else if (diff.y >= 0 && diff.x < 0)
            {
                if (diff.y > Mathf.Abs(diff.x))
                {
                    HandleMovePlayer(RoleDir.up);
                }
                else
                {
                    HandleMovePlayer(RoleDir.left);
                }
            }
            else if (diff.y < 0 && diff.x >= 0)
            {
                if (Mathf.Abs(diff.y) > diff.x)
                {
                    HandleMovePlayer(RoleDir.down);
                }
                else
                {
                    HandleMovePlayer(RoleDir.right);
                }
            }
            else
            {
                // Both parts are negative here, so diff.y < diff.x means the drop is larger: (-2,
                // -5) gives down, (-5, -2) gives left.
                if (diff.y < diff.x)
                {
                    HandleMovePlayer(RoleDir.down);
                }
                else
                {
                    HandleMovePlayer(RoleDir.left);
                }
            }
        }
    }

    void HandleMovePlayer(RoleDir dir)
    {
        if (bCrossPass)
        {
            if (recordDir != dir)
            {
                SetCrossKey(dir);
            }
            recordDir = dir;
        }
        // After 0.12 s of holding, every idle frame starts a new step.
        if (timeCount > 0.12f)
        {
            playerCtrl.MoveRole(dir);
        }
        else
        {
            // During the first 0.12 s only the first call of a press acts: a new facing only turns
            // the player, while the same facing takes one step and adds a full second to the
            // timer, so the hold goes straight into walking.
            timeCount += Time.deltaTime;
            if (!bHandle)
            {
                if (playerCtrl.roleDir != dir)
                {
                    playerCtrl.SetDirection(dir);
                }
                else
                {
                    playerCtrl.MoveRole(dir);
                    timeCount++;
                }
                bHandle = true;
            }
        }
    }

    void SetCrossKey(RoleDir dir)
    {
        // Clears all four keys first, so only one direction is lit.
        ResetCrossKey();
        switch (dir)
        {
            case RoleDir.up:
                btnUp.Pass(true);
                break;
            case RoleDir.left:
                btnLeft.Pass(true);
                break;
            case RoleDir.down:
                btnDown.Pass(true);
                break;
            case RoleDir.right:
                btnRight.Pass(true);
                break;
        }
        
    }

    void ResetCrossKey()
    {
        btnUp.Pass(false);
        btnLeft.Pass(false);
        btnDown.Pass(false);
        btnRight.Pass(false);
    }

    /// <summary>
    /// Picks the touch nearest the bottom-left corner of the screen by squared length of its
    /// position. With no touches the default Touch is kept and its position, zero, is returned.
    /// </summary>
    private Vector3 GetNearTouchPos()
    {
        Touch minTouch = new Touch();

        float mindis = float.PositiveInfinity;
        float dis = 0;
        for (int i = 0; i < Input.touches.Length; i++)
        {
            dis = Input.touches[i].position.sqrMagnitude;
            if (dis < mindis)
            { 
                 mindis = dis;
                 minTouch = Input.touches[i];
            }
        }

        return minTouch.position;
    }

    void BtnYCB(GameObject go)
    {
        if (!bicycleAction)
            return;
        // Henchman and swimming block the bicycle with the same tip as the run button.
        if (playerCtrl.henchman != null || playerCtrl.bSwim)
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k130017"));
            return;
        }

        if (!TransferManager.Instance.IsAllowBicycle())
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k130018"));
            return;
        }

        if (playerCtrl.playState != PlayState.bicycle &&
            playerCtrl.playState != PlayState.bicycle_idle)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.BicycleBellPlay(SoundType.BicycleBell);
            playerCtrl.ChangePlayState(PlayState.bicycle_idle);
            SetGray(btnY, false);
            bBicycle = true;
            // Getting on the bicycle while running calls the run toggle, which turns running off;
            // that call does not call back here, since running is then off.
            if (playerCtrl.bRun)
                BtnBCB(null);
        }
        else
        {
            playerCtrl.ChangePlayState(PlayState.idle);
            SetGray(btnY, true);
            bBicycle = false;
        }
    }

    void BtnBCB(GameObject go)
    {
        if (!runAction)
            return;
        if (playerCtrl.henchman != null || playerCtrl.bSwim)
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k130017"));
            return;
        }

        // Toggles the player's own flag and mirrors it here and in the tint.
        playerCtrl.bRun = !playerCtrl.bRun;
        bRun = playerCtrl.bRun;
        
        SetGray(btnB, !playerCtrl.bRun);
        // Starting to run while biking calls the bicycle handler, which takes the dismount branch.
        if (playerCtrl.bRun && bBicycle)
        {
            BtnYCB(null);
        }
    }

    void BtnACB(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);

        int x, y;
        playerCtrl.GetForwardPoint(out x, out y);
        // Tile in front of the player, adjusted by the map before every check below uses it.
        mapMar.CheckOffset(ref x, ref y);

        // These calls are all made in turn with no early exit, one after another on the same tile.
        mapMar.OpenZhiliaoyiqi(x, y);
        mapMar.LanSysOpen(x, y);
        mapMar.GameCenterPlay(x, y);
        mapMar.OpenPokeStore(x, y);
        mapMar.CelestialMonsterChallange(x, y);
        mapMar.OpenPokemonChoasBattle(x, y);
        mapMar.OpenCompositionPokemonPanel(x, y);
        if (DataManager.I.currData.isCanClickTiaoheJiqi)
            mapMar.OpenItemComposition(x, y);
        mapMar.OpenSuperEvolutionPanel(x,y);
        mapMar.ClickFruitTreeOrLand(x,y);

        // Opens the fishing rod panel on A only when the step listener has not already opened it.
        if (mapMar.AllowFishingAction() && !isInstanceFishingRod && !isFirstInstanceFishingRod && Panel_UseItems.Instance == null)
        {
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_UseItems, (gg) =>
            {
                gg.GetComponent<Panel_UseItems>().UseFishingRod();
            });
        }

        if (mapMar.TryTriggerTimeSpaceGateEvent(x, y))
            return; //时空之门
        if (mapMar.TryOpenTSUIMenu(x, y))
            return; //时空遗留系统交互点
        if (MonoSingleton<TileMapTipsMgr>.Instance.CheckTips(x, y, TransferManager.Instance.currGameArea, TransferManager.Instance.currMapArea))
            return;
        if (mapMar.AskMutualObject(x, y))
            return;
        // NPC talk is reached only when no check above claimed the tile and the player is on layer
        // 9.
        if (playerCtrl.inLayer != 9)
            return;

        NPCBase npc = RoleManager.Instance.GetRoleInPoint(x, y) as NPCBase;
        if (npc != null)
        {
            // A walking NPC gets this as its move-finish callback, so it stops and faces the
            // player after its step; the callback clears itself.
            System.Action action = () =>
            {
                npc.IsStopMove = true;
                npc.TowardToRole(playerCtrl);
                npc.moveFinish = null;
            };
            if (!npc.bMove)
            {
                action();
            }
            else
            {
                npc.moveFinish = action;
            }
            ShowUI(false);
            // The callback lets the NPC move again; the controls come back only when it reports
            // true.
            MonoSingleton<UIDialogMenu>.Instance.Open(npc, isDef =>
            {
                npc.IsStopMove = false;
                if (isDef)
                {
                    ShowUI(true);
                }
            });
        }
    }

    public void ShowUI(bool bShow)
    {
        this.gameObject.SetActive(bShow);
        if (!bShow)
        {
            // Clears both press flags and visuals so steering does not resume from a stale press
            // when the panel is shown again.
            bCtrlPass = false;
            bCrossPass = false;
            ResetCrossKey();
            arrows.gameObject.SetActive(false);
        }
    }

    public void ActionRunShoes(bool bAct)
    {
        runAction = bAct;
        btnB.SetActive(bAct);
    }

    public void ActionBicycle(bool bAct)
    {
        bicycleAction = bAct;
        btnY.SetActive(bAct);
    }

    void SetGray(GameObject go, bool bUse)
    {
        UISprite spr = go.GetComponent<UISprite>();
        Color col = spr.color;
        // Only the red channel changes: 0 when bUse is true, 1 otherwise; green, blue and alpha
        // stay as they are.
        col.r = bUse ? 0 : 1;
        spr.color = col;
    }

    /// <summary>
    /// Anchor of the current press, set by BtnMoveCB or BtnCrossCB.
    /// </summary>
    private Vector3 fixedPoint;
    private float ignoreRadius;
    private float maxRadius;
    private bool runAction = false;
    private bool bicycleAction = false;
    private AudioManager audioMgr;

    /// <summary>
    /// Fishing rod flags: the first is set while the rod panel was opened by the step listener, the
    /// last allows that opening; both are reset on leaving a fishing area.
    /// </summary>
    public bool isInstanceFishingRod = false;
    //判断视野里是否有种植类交互点
    public bool isInstanceSeed = false;      
    public bool isFirstInstanceFishingRod = true;


    /// <summary>
    /// Runs on every player step. In a fishing area it opens the rod panel once, and the flags keep
    /// it from reopening on later steps. Outside one, and with no planting point flagged, it
    /// re-arms the flags and removes any open panel.
    /// </summary>
    private void ShowFishingRod(object sender, InfoEventArgs info)
    {
        if (playerCtrl.inLayer != 9)
        {
            return;
        }

        if (mapMar.AllowFishingAction() && !isInstanceFishingRod && isFirstInstanceFishingRod)
        {
            if(Panel_UseItems.Instance == null){
				isInstanceFishingRod = true;
                isFirstInstanceFishingRod = false;
                GameUIControl.Instance.LoadUIToPoolNP (GameUIType.Panel_UseItems, (gg) => {
                    gg.GetComponent<Panel_UseItems> ().UseFishingRod ();
                });
			}   
        }else if(!mapMar.AllowFishingAction() && !isInstanceSeed)
        {
            isInstanceFishingRod = false;
            isFirstInstanceFishingRod  = true;
            if (Panel_UseItems.Instance != null)
            {
				Destroy (Panel_UseItems.Instance.gameObject);
			}
        }
    }

}
