/*
 * Runs one NPC conversation panel, in one of two modes. It can play a scripted dialog line by line
 * with a typewriter effect, or show a menu of clickable task titles and function entries for an
 * NPC. Open(DialogDataInDB, Action) is the core path: the id overload and the NPC overload work
 * out which dialog or menu to show, then either call it or build the menu themselves. The NPC
 * overload wraps mission state changes and the caller's callback into onClose. Textures load
 * asynchronously, so the panel only becomes visible inside the load callback. The fields index,
 * dialog, lab, cacheText, tweening and lastDialog are shared by PlayDialog, the PlayLabel
 * coroutine, TryStopPlayLabel and ClickBtnNext, and Release resets them before Close runs onClose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.AI;

public class UIDialogMenu : MonoSingleton<UIDialogMenu>
{

    /// <summary>
    /// Every portrait in this panel is loaded and fetched under this group id, so Release can
    /// unload all of them with a single UnLoad call.
    /// </summary>
    private const int TexGroupId = 2341;     // 资源管理(纹理)
    /// <summary>
    /// Delay in seconds before each visible character in PlayLabel. A line with 30 visible
    /// characters takes about 0.9 s to type, because markup characters add no delay.
    /// </summary>
    private const float speed = 0.03f;
    /// <summary>
    /// Background height for scripted dialogs; the NPC menus use the SetBgHeight default of 380
    /// instead.
    /// </summary>
    private const int height2 = 280;

    /// <summary>
    /// ClickFunctionItem calls this static hook with the clicked id cast to FunctionUIs. If nothing
    /// is subscribed, the click only closes the panel.
    /// </summary>
    public static Action<FunctionUIs> openFunctionUI;          // 打开某个UI

    /// <summary>
    /// Close invokes this after Release. The dialog Open replaces it, while the NPC menu paths
    /// assign it directly because they never go through that Open.
    /// </summary>
    private Action onClose;

    // UI
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private GameObject leftRoot;
    [SerializeField]
    private GameObject rightRoot;
    /// <summary>
    /// One instance is created under tabLeft for each listed mission, and it must carry a
    /// UIDialogTask component.
    /// </summary>
    [SerializeField]
    private GameObject taskPrefab;
    /// <summary>
    /// One instance is created under tabLeft for each function setting, and it must carry a
    /// UIDialogFunc component.
    /// </summary>
    [SerializeField]
    private GameObject funcPrefab;
    

    [SerializeField]
    private UITable tabLeft;
    [SerializeField]
    private UILabel labLeftName;
    [SerializeField]
    private UILabel labRightName;
    [SerializeField]
    private UILabel labLeftDialog;
    [SerializeField]
    private UILabel labRightDialog;
    [SerializeField]
    private UITexture texLeftImage;
    [SerializeField]
    private UITexture texRightImage;
    /// <summary>
    /// Must have a Collider. The code switches it off while textures load and after closing, and
    /// that is what blocks clicks.
    /// </summary>
    [SerializeField]
    private GameObject btnNext;

    /// <summary>
    /// PlayTaskTips spawns this. Without a UIMissionTipAnim component the object is still added but
    /// nothing plays.
    /// </summary>
    [SerializeField]
    private GameObject tipPrefab;
    /// <summary>
    /// Only SetBgHeight changes this, to height2 for dialogs or 380 for the NPC menus.
    /// </summary>
    [SerializeField]
    private UITexture texBg;

    // Data
    private DialogDataInDB dialog;
    /// <summary>
    /// The dialog label currently being typed into. PlayLabel sets it before its first yield, so
    /// TryStopPlayLabel can always write the full text into it while tweening is true.
    /// </summary>
    private UILabel lab;
    /// <summary>
    /// Index of the next DialogItem to show. PlayDialog advances it, and once it reaches the last
    /// item it stays there.
    /// </summary>
    private int index;
    /// <summary>
    /// Full text of the current line, including the colour markup, so a skip can show the whole
    /// line at once.
    /// </summary>
    private string cacheText;
    /// <summary>
    /// True while PlayLabel is typing. A click in that time only completes the line; it does not
    /// advance to the next one.
    /// </summary>
    private bool tweening;
    /// <summary>
    /// Set once the last item starts. When that line finishes, dialog is set to null, so the next
    /// click closes the panel.
    /// </summary>
    private bool lastDialog;
    

    // public methods
    public bool opening
    {
        // True from the dialog Open until Release. A second dialog Open while it is true is
        // rejected.
        get;
        private set;
    }

    private void SetBgHeight(int h = 380)
    {
        texBg.height = h;
    }

    /// <summary>
    /// Resets the panel and loads every portrait the dialog needs, then shows the first item and
    /// enables the next button. The root stays hidden and the button collider stays off until the
    /// load callback runs, so clicks during loading do nothing. A null dialog closes at once and
    /// still runs _callback through onClose.
    /// </summary>
    public void Open(DialogDataInDB _dialog, Action _callback)
    {
        // A rejected call neither stores nor runs its callback, so the caller is never notified
        // for it.
        if (opening)
        {
            Debug.LogWarning("[Error] 有对话还没完成");
            return;
        }
        opening = true;
        // Stops any typing coroutine left from an earlier conversation before the shared fields
        // are reset below.
        StopAllCoroutines();

        index = 0;
        dialog = _dialog;
        onClose = _callback;
        lastDialog = false;
        lab = null;
        cacheText = string.Empty;
        tweening = false;

        labLeftName.text = string.Empty;
        labRightName.text = string.Empty;
        labLeftDialog.text = string.Empty;
        labRightDialog.text = string.Empty;
        texLeftImage.mainTexture = null;
        texRightImage.mainTexture = null;
        btnNext.GetComponent<Collider>().enabled = false;

        // Destroys task and function entries built by an earlier NPC menu.
        Transform tran = tabLeft.transform;
        for (int i = tran.childCount - 1; i >= 0; --i)
        {
            Destroy(tran.GetChild(i).gameObject);
        }
        tabLeft.gameObject.SetActive(false);
        leftRoot.SetActive(false);
        rightRoot.SetActive(false);

        // onClose already holds _callback at this point, so Close still notifies the caller when
        // the dialog did not resolve.
        if (dialog == null)
        {
            Close();
            return;
        }

        // 加载纹理
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(
            dialog.GetImageAssetNames(),
            TexGroupId,
            () =>
            {
                // index is still 0 here, so this fetches the first item.
                DialogItem item = dialog.GetDialogItem(index);
                if (item == null)
                {
                    Debug.LogWarning("[Error] item == null, index = 0, dialog.hashId = " + dialog.hashId);
                    Close();
                    return;
                }

                PlayDialog(item);

                // Assigning onClick replaces the handler left by an NPC menu, which closes the
                // panel instead of advancing.
                UIEventListener.Get(btnNext).onClick = ClickBtnNext;
                btnNext.GetComponent<Collider>().enabled = true;

                SetBgHeight(height2);
                root.SetActive(true);
            }
        );
    }

    /// <summary>
    /// Looks the dialog up by id. If the lookup returns null, the panel closes at once and the
    /// callback still runs.
    /// </summary>
    public void Open(int _dialogId, Action _callback = null)
    {
        Open(DialogMgr.Instance.GetDialogDataInDB(_dialogId), _callback);
    }

    // 这个_callback是当前NPC特有的，这个对话结束后会自动关闭对话UI，然后根据_callback参数来决定是否重置NPC状态（遭遇战打完后NPC状态？）
    public void Open(NPCBase _npc, Action<bool> _callback = null)
    {
        // Uses the NPC's fixed data when it has any; otherwise looks the NPC up by nameKey in the
        // current area.
        NPCCData npcCData = null;
        if (_npc.fixedData != null)
        {
            npcCData = _npc.fixedData;
        }
        else if (RoleManager.Instance != null)
        {
            npcCData = RoleManager.Instance.GetNPCDataInCurrArea(_npc.nameKey);
        }

        // Task NPCs read task load data and can show tasks and functions. All other NPCs read
        // normal load data and show either functions or a single dialog.
        if (npcCData.roleFunType == RoleFunType.Task)
        {
            NPCLoadData loadData = DataManager.I.currData.GetTaskNPCLoadData(_npc.nameKey);
            if (loadData != null)
            {
                // Runs when a task title is clicked, or directly when the NPC has exactly one
                // listed task and no functions. It picks a dialog from the mission state and opens
                // it with a callback. That callback moves the mission state forward only when the
                // dialog closes.
                Action<int> clickTaskTitle = (int taskId) =>
                {
                    Mission task = MissionManager.Instance.GetMission(taskId);
                    DialogDataInDB _dialog = null;
                    bool dialogTask = false;
                    // The Awarded state matches no case here, which leaves _dialog null. Open then
                    // closes at once, and the callback still runs.
                    switch ((MissionState)task.state)
                    {
                        // 对话：接取任务
                        case MissionState.UnAccepted:
                            _dialog = task.GetDialog(DialogType.PickUp);
                            break;

                        // 对话：任务中，完成任务
                        case MissionState.UnFinished:
                            // For a dialog mission, only the target NPC gives the mission's own
                            // dialog and completes it; any other NPC gives the Undone dialog.
                            DialogMission dialogMission = task as DialogMission;
                            if (dialogMission != null)
                            {
                                // 如果是识别Npc
                                if (npcCData.nameKey == dialogMission.npcKey)
                                {
                                    // 取未完成对话
                                    _dialog = DialogMgr.Instance.GetDialogDataInDB(dialogMission.dialogId);
                                    
                                    // 对话任务：步骤1，对话了目标npc之后 
                                    dialogMission.Step01();
                                    
                                    // Tells the close callback that this talk should move the
                                    // mission to Finished.
                                    dialogTask = true;
                                }
                                else
                                {
                                    _dialog = task.GetDialog(DialogType.Undone);
                                }
                            }
                            else
                            {
                                // 可以与其它NPC对话，从而完成此任务
                                int dialogId;
                                // Other mission types can also be completed by talking to an NPC
                                // that passes this hidden-dialog check; the out parameter gives
                                // the dialog id to show.
                                if (task.CheckHideTaskDialog(_npc.nameKey, out dialogId))
                                {
                                    // 检查是否有其它完成方式，但前提是拥有此任务
                                    // 与一个n NPC对话
                                    _dialog = DialogMgr.Instance.GetDialogDataInDB(dialogId);
                                    if (_dialog == null)
                                    {
                                        // 容错机制
                                        _dialog = task.GetDialog(DialogType.PickUp);
                                        Debug.LogWarning("[Error] 隐藏任务的对话Id填错，任务Id = " + task.hashId);
                                    }
                                    dialogTask = true;
                                }
                                else
                                {
                                    _dialog = task.GetDialog(DialogType.Undone);
                                }
                            }
                            break;
                        // 对话：完成任务，领取任务
                        case MissionState.Finished:
                            _dialog = task.GetDialog(DialogType.Success);
                            break;
                    }

                    // 把该对话对应的任务状态转换放到回调
                    Action callback = () =>
                    {
                        // Reads task.state again when the dialog closes and moves it one step.
                        // UnAccepted becomes UnFinished. UnFinished becomes Finished only when
                        // dialogTask is set. Finished becomes Awarded.
                        switch ((MissionState)task.state)
                        {
                            case MissionState.UnAccepted:
                                task.SetState(MissionState.UnFinished);
                                // The pickup tip plays only when IsFirstMissionInParent returns
                                // true.
                                if (task.IsFirstMissionInParent())
                                {
                                    PlayTaskTips(true);
                                }
                                break;
                            case MissionState.UnFinished:
                                if (dialogTask)
                                {
                                    // After the state change, the finish tip plays only once the
                                    // Awarded state is reached: by the mission itself if it has
                                    // child missions, otherwise by its parent.
                                    task.SetState(MissionState.Finished);
                                    // task.HasChildMissions 表示大任务
                                    if (task.HasChildMissions())
                                    {
                                        // 大任务已完成
                                        if (task.state == (int)MissionState.Awarded)
                                        {
                                            PlayTaskTips(false);
                                        }
                                    }
                                    else
                                    {
                                        // 所有任务已完成
                                        if (task.parent != null && task.parent.state == (int)MissionState.Awarded)
                                        {
                                            PlayTaskTips(false);
                                        }
                                    }
                                }
                                break;
                            case MissionState.Finished:
                                // A mission with child missions shows no tip at this step; a
                                // mission without children shows the finish tip.
                                task.SetState(MissionState.Awarded);
                                // task.HasChildMissions 表示大任务
                                if (!task.HasChildMissions())
                                {
                                    PlayTaskTips(false);
                                }
                                break;
                        }

                        // 执行 npc 战斗之后的回调
                        if (_callback != null)
                        {
                            // Every path that goes through a dialog or menu passes true, while the
                            // battle paths pass false without ever opening the panel.
                            _callback.Invoke(true);
                        }
                    };

                    Open(_dialog, callback);
                };

                // BattleAndSendMissionParam only hands the NPC to the mission manager and reports
                // false. Every other state goes through the dialog and menu flow below.
                switch(loadData.battleState)
                {
                    // 任务NPC对话枚举数据
                    case NPCBattleState.BattleAndSendMissionParam:
                        // 选择是否战斗之前，向任务管理器发送参数，存储任务管理器，在任务完成的时候触发此方法
                        MissionManager.Instance.SendParam(new BattleMissionParam(){ hashId = loadData.missionId, npc = _npc });

                        // 执行 npc 战斗之后的回调
                        if (_callback != null)
                        {
                            _callback.Invoke(false);
                        }
                        break;

                    default:

                        // 有任务和功能时的npc对话流程
                        List<DefaultDialogBlock> defDialogDatas = npcCData.defDialogDatas;
                        // A default block whose mission is in progress takes precedence over the
                        // menu. The first such block with a resolvable dialog is opened, and the
                        // method returns.
                        bool opened = false;
                        if (defDialogDatas != null)
                        {
                            for (int i = 0, max = defDialogDatas.Count; i < max; i++)
                            {
                                DefaultDialogBlock data = defDialogDatas[i];

                                Mission mission = MissionManager.Instance.GetMission(data.undoneMissionId);
                                // 任务过滤（进行中，并且添加了任务视图）
                                if (mission != null && mission.state == (int)MissionState.UnFinished)
                                {
                                    DialogDataInDB _dialog = DialogMgr.Instance.GetDialogDataInDB(data.undoneDialogId);
                                    if (_dialog != null)
                                    {
                                        Open(_dialog, () =>
                                        {
                                            // npc战斗之后的回调
                                            if (_callback != null)
                                            {
                                                _callback.Invoke(true);
                                            }
                                        });
                                        opened = true;
                                        break;
                                    }
                                }
                            }

                            if (opened)
                            {
                                return;
                            }
                        }

                        // Assigned here because the menu path never calls the dialog Open, which
                        // would otherwise be the one to set onClose.
                        onClose = () =>
                        {
                            if (_callback != null)
                            {
                                _callback.Invoke(true);
                            }
                        };

                        List<FunctionUISettings> funcSettings = npcCData.GetFunctions();
                        List<Mission> missions = npcCData.GetMissions();

                        // Removes missions that should not be listed, and counts this talk for
                        // TalkManyTimes missions as it removes them. Going backwards keeps
                        // RemoveAt from skipping the entry that moves into the freed slot.
                        for (int i = missions.Count - 1; i >= 0; --i)
                        {
                            Mission mission = missions[i];
                            if (!mission.ShowInDialogUI())
                            {
                                missions.RemoveAt(i);
                                // 和n次NPC对话，编辑器界面会有对话的变量次数提示。
                                if (mission.notHideType == NotHideType.TalkManyTimes)
                                {
                                    mission.UpdateDialogTimes();
                                }
                            }
                        }


                        // These counts choose the flow below. No tasks and no functions plays the
                        // default dialog. One task and no functions runs that task's dialog
                        // directly. Any other mix shows the menu.
                        int taskCount = missions.Count;
                        int funcCount = funcSettings.Count;

                        // Builds the menu. It loads the NPC bust, shows the first item of the
                        // default dialog on the left, and adds one entry per listed mission
                        // followed by one per function under tabLeft. The next button then only
                        // closes the panel, which runs onClose.
                        Action overFunc = () =>
                        {
                            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(
                                "bust_" + npcCData.type.ToString(),
                                TexGroupId,
                                () =>
                                {
                                    SetBgHeight(380);
                                    root.SetActive(true);

                                    
                                    DialogDataInDB _dialog = npcCData.GetDialog(NPCDialogType.Default);
                                    // Only item 0 of the default dialog is used, as a greeting
                                    // above the list, and it appears in full without typing.
                                    DialogItem item = _dialog.GetDialogItem(0);

                                    //左面
                                    texLeftImage.mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2("bust_" + npcCData.type.ToString(), TexGroupId);
                                    if (texLeftImage.mainTexture != null)
                                    {
                                        texLeftImage.MakePixelPerfect();
                                    }

                                    labLeftName.text = item.GetNameWithColon();
                                    //  配色方案
                                    //  3f2a2a 棕黑色文字
                                    labLeftDialog.text = string.Format("[3f2a2a]{0}[-]", item.GetContent());

                                    leftRoot.SetActive(true);
                                    tabLeft.gameObject.SetActive(true);

                                    // Task entries are added before function entries, and
                                    // tabLeft.Reposition then lays out the whole list.
                                    for (int i = 0, max = missions.Count; i < max; ++i)
                                    {
                                        GameObject tran = NGUITools.AddChild(tabLeft.gameObject, taskPrefab);
                                        UIDialogTask obj = tran.GetComponent<UIDialogTask>();
                                        Mission mission = missions[i];
                                        // Each title passes its mission id to clickTaskTitle,
                                        // which opens that task's dialog over the menu.
                                        obj.UpdatePanel(mission.hashId, mission.GetTitleWithUnderLine(), clickTaskTitle);
                                    }
                                    for (int i = 0, max = funcSettings.Count; i < max; ++i)
                                    {
                                        GameObject tran = NGUITools.AddChild(tabLeft.gameObject, funcPrefab);
                                        UIDialogFunc obj = tran.GetComponent<UIDialogFunc>();
                                        obj.UpdatePanel(funcSettings[i]);
                                    }

                                    tabLeft.Reposition();

                                    // Replaces ClickBtnNext, because in menu mode there are no
                                    // further lines to advance to.
                                    UIEventListener.Get(btnNext).onClick = (GameObject go) =>
                                    {
                                        btnNext.GetComponent<Collider>().enabled = false;
                                        Close();
                                    };

                                    btnNext.GetComponent<Collider>().enabled = true;
                                }
                            );
                        };

                        // 根据功能和任务选择是否对话框功能选项面板等
                        if (taskCount == 0)
                        {
                            if (funcCount == 0)
                            {
                                DialogDataInDB _dialog = npcCData.GetDialog(NPCDialogType.Default);
                                Open(_dialog, () =>
                                {
                                    // npc战斗之后的回调
                                    if (_callback != null)
                                    {
                                        _callback.Invoke(true);
                                    }
                                });
                            }
                            else
                            {
                                overFunc();
                            }
                        }
                        else if (taskCount == 1)
                        {
                            if (funcCount == 0)
                            {
                                // && funcCount == 0，则直接执行任务
                                // 执行任务触发器
                                clickTaskTitle(missions[0].hashId);
                                
                            }
                            else
                            {
                                overFunc();
                            }
                        }
                        else
                        {
                             overFunc(); 
                        }
                        break;
                }
            }
            else
            {
                Debug.LogWarning("该NPC没有设置任务NPC加载信息");
                Close();
            }
        }
        else
        {
            // For other NPCs, a battle state starts the fight and reports false. Otherwise,
            // functions give a menu, and no functions give a reward dialog, a gift dialog or the
            // default dialog.
            NPCLoadData loadData = DataManager.I.currData.GetNPCLoadData(npcCData.nameKey); 
            if (loadData != null)
            {
                switch (loadData.battleState)
                {
                    // 纯npc 对话流程
                    case NPCBattleState.BattleAndGetAwards:
                        // The NPC stops and turns to face the player before the fight talk; the
                        // panel itself is never opened on this path.
                        _npc.StopMove();
                        _npc.TowardToRole(PlayerControl.Instance);
                        FightTalk.Instance.AfterFight(_npc);
                        if (_callback != null)
                        {
                            _callback.Invoke(false);
                        }
                        break;
                    default:
                        List<FunctionUISettings> funcSettings = npcCData.GetFunctions();
                        int funcCount = funcSettings.Count;
                        if (funcCount == 0)
                        {
                            DialogDataInDB _dialog = npcCData.GetDialog(NPCDialogType.Default);

                            DialogDataInDB _taskDialog = npcCData.GetDialog(NPCDialogType.beforePresented);
                            List<HdData> afterTaskDats = new List<HdData>();
                            int openTask = 0;
                            // Each awarded mission in _afterTaskDats overwrites openTask with its
                            // hdDat, so the last awarded entry in list order wins. For example,
                            // with entries A→10 and B→20 where only B is awarded, dialog 20 is
                            // opened. openTask stays 0 when no entry is awarded.
                            if (npcCData.extendData._afterTaskDats.Count > 0)
                            {
                                afterTaskDats = npcCData.extendData._afterTaskDats;
                                for (int i = 0; i < afterTaskDats.Count; i++)
                                {
                                    Mission mission = MissionManager.Instance.GetMission(afterTaskDats[i].hdID);
                                    if (mission.state == (int)MissionState.Awarded)
                                    {
                                        openTask = afterTaskDats[i].hdDat;
                                    }
                                }
                                if (openTask != 0)
                                {
                                    DialogDataInDB finishDialog = npcCData.GetDialog(openTask);
                                    Open(finishDialog, () =>
                                    {
                                        if (_callback != null)
                                        {
                                            _callback.Invoke(true);
                                        }
                                    });
                                }
                                else
                                {
                                    if (_dialog == null)
                                    {
                                        Debug.LogWarning("该NPC忘记填默认对话Id？");
                                    }

                                    Open(_dialog, () =>
                                    {
                                        // npc战斗之后的回调
                                        if (_callback != null)
                                        {
                                            _callback.Invoke(true);
                                        }
                                    });
                                }
                                
                            } 
                            else if (_taskDialog != null && !_npc.loadData.presentedsBool)
                            {
                                // The gift dialog plays only while presentedsBool is false. Its
                                // close callback grants each _presenteds item and sets the flag,
                                // so later talks go to the default dialog. _callback runs only
                                // when there is at least one presented item.
                                Open(_taskDialog, () =>
                                {
                                    if (npcCData.extendData._presenteds.Count > 0)
                                    {
                                        List<HdData> presenteds = npcCData.extendData._presenteds;
                                        for (int i = 0; i < presenteds.Count; i++)
                                        {
                                            // hdID is used as the item id, and hdDat as the amount
                                            // that is both shown and added.
                                            Panel_GetAwards.Instance.Show(presenteds[i].hdDat, ItemMgr.Instance.GetItem(presenteds[i].hdID).database.icon, ItemMgr.Instance.GetItem(presenteds[i].hdID).GetName());
                                            DataManager.I.currData.UpdateItemAmount(presenteds[i].hdID, presenteds[i].hdDat);
                                        }
                                        _npc.loadData.presentedsBool = true;

                                        if (_callback != null)
                                        {
                                            _callback.Invoke(true);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                if (_dialog == null)
                                {
                                    Debug.LogWarning("该NPC忘记填默认对话Id？");
                                }

                                Open(_dialog, () =>
                                {
                                    // npc战斗之后的回调
                                    if (_callback != null)
                                    {
                                        _callback.Invoke(true);
                                    }
                                });
                            }
                            
                        }
                        else
                        {
                            // Assigned directly for the same reason as in the task branch: this
                            // menu never goes through the dialog Open.
                            onClose = () =>
                            {
                                // npc战斗之后的回调
                                if (_callback != null)
                                {
                                    _callback.Invoke(true);
                                }
                            };

                            // Same layout as overFunc, but lists function entries only.
                            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(
                                "bust_" + npcCData.type.ToString(),
                                TexGroupId,
                                () =>
                                {
                                    SetBgHeight(380);
                                    root.SetActive(true);

                                    DialogDataInDB _dialog = npcCData.GetDialog(NPCDialogType.Default);
                                    DialogItem item = _dialog.GetDialogItem(0);

                                    //左面
                                    texLeftImage.mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2("bust_" + npcCData.type.ToString(), TexGroupId);
                                    if (texLeftImage.mainTexture != null)
                                    {
                                        texLeftImage.MakePixelPerfect();
                                    }

                                    labLeftName.text = item.GetNameWithColon();
                                    // 配色方案
                                    // 3f2a2a 棕黑色文字
                                    labLeftDialog.text = string.Format("[3f2a2a]{0}[-]", item.GetContent());

                                    leftRoot.SetActive(true);
                                    tabLeft.gameObject.SetActive(true);


                                    for (int i = 0, max = funcSettings.Count; i < max; ++i)
                                    {
                                        GameObject tran = NGUITools.AddChild(tabLeft.gameObject, funcPrefab);
                                        UIDialogFunc obj = tran.GetComponent<UIDialogFunc>();
                                        obj.UpdatePanel(funcSettings[i]);
                                    }

                                    tabLeft.Reposition();

                                    UIEventListener.Get(btnNext).onClick = (GameObject go) =>
                                    {
                                        btnNext.GetComponent<Collider>().enabled = false;
                                        Close();
                                    };

                                    btnNext.GetComponent<Collider>().enabled = true;
                                }
                            );
                        }
                        break;
                }
                
            }
            else
            {
                Debug.LogWarning("没有关于该普通NPC的加载信息");
                Close();
            }
            
        }
        
    }

    /// <summary>
    /// Spawns a new tip under this panel on each call. The tip destroys itself after its animation.
    /// </summary>
    public void PlayTaskTips(bool pickupTip)
    {
        UIMissionTipAnim obj = NGUITools.AddChild(this.gameObject, tipPrefab).GetComponent<UIMissionTipAnim>();

        if (obj != null)
        {
            obj.Play(pickupTip);
        }
    }

    // private methods
    private void PlayDialog(DialogItem item)
    {
        // index moves forward before the item is shown, so afterwards it points at the next item;
        // on the last item, lastDialog is set instead. With three items, the calls show 0 (index
        // becomes 1), then 1 (index becomes 2), then 2 (lastDialog set).
        if (!dialog.IsLastDialogItem(index))
        {
            index++;
        }
        else
        {
            lastDialog = true;
        }

        // Only one side is shown at a time, so the other side's portrait, name and text are
        // cleared.
        if (item.left)
        {
            texRightImage.mainTexture = null;
            labRightName.text = string.Empty;
            labRightDialog.text = string.Empty;
            rightRoot.SetActive(false);

            leftRoot.SetActive(true);

            // 当是左边角色说话时把任务面板关了
            tabLeft.gameObject.SetActive(false);

            // Portraits are fetched from the texture group that Open loaded.
            texLeftImage.mainTexture = item.GetImage(TexGroupId);
            if (texLeftImage.mainTexture != null)
            {
                texLeftImage.MakePixelPerfect();
            }
            labLeftName.text = item.GetNameWithColon();
        }
        else
        {
            texLeftImage.mainTexture = null;
            labLeftName.text = string.Empty;
            labLeftDialog.text = string.Empty;

            // A line spoken on the right destroys any menu entries, while a line on the left only
            // hides them.
            Transform tran = tabLeft.transform;
            for (int i = tran.childCount - 1; i >= 0; --i)
            {
                Destroy(tran.GetChild(i).gameObject);
            }
            tabLeft.gameObject.SetActive(false);
            leftRoot.SetActive(false);

            rightRoot.SetActive(true);

            texRightImage.mainTexture = item.GetImage(TexGroupId);
            if (texRightImage.mainTexture != null)
            {
                texRightImage.MakePixelPerfect();
            }
            labRightName.text = item.GetNameWithColon();
        }
        // Typing runs as a coroutine so that a click can cut it short through TryStopPlayLabel.
        StartCoroutine(PlayLabel(item));
    }

    /// <summary>
    /// Reveals cacheText one visible character at a time. Text inside [ ] is NGUI markup and is
    /// passed over with no delay. Each shown prefix is cut from the full string, so the opening
    /// colour tag stays in place. For "[3f2a2a]Hi[-]", the label shows "[3f2a2a]H" and then
    /// "[3f2a2a]Hi".
    /// </summary>
    private IEnumerator PlayLabel(DialogItem item)
    {
        tweening = true;
        // 配色方案
        // 3f2a2a 棕黑色文字
        cacheText = string.Format("[3f2a2a]{0}[-]", item.GetContent());
        lab = item.left ? labLeftDialog : labRightDialog;
        lab.text = string.Empty;
        bool skip = false;
        // i counts the characters read so far, so Substring(0, i) includes the character just
        // read.
        for (int i = 1, len = cacheText.Length; i <= len; ++i)
        {
            char c = cacheText[i - 1];
            if (c == '[')
            {
                skip = true;
                continue;
            }
            else if (c == ']')
            {
                skip = false;
                continue;
            }
            if (!skip)
            {
                yield return new WaitForSeconds(speed);
                lab.text = cacheText.Substring(0, i);
            }
        }
        // Returning a plain value waits one frame before the line counts as finished.
        yield return 1;
        // Setting dialog to null after the last line makes the next ClickBtnNext close the panel.
        if (lastDialog)
        {
            dialog = null;
        }
        tweening = false;
    }

    /// <summary>
    /// Handles the next button for scripted dialogs. The null check comes first because a finished
    /// last line has already cleared dialog. Then a line still typing is completed; otherwise the
    /// next item is played.
    /// </summary>
    private void ClickBtnNext(GameObject go)
    {
        if (dialog == null)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
            Close();
            return;
        }

        // Completing a line this way plays no click sound.
        if (TryStopPlayLabel())
        {
            return;
        }

        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);

        DialogItem item = dialog.GetDialogItem(index);
        PlayDialog(item);
    }

    /// <summary>
    /// If the skipped line was the last one, this also clears dialog, just as PlayLabel does when
    /// it finishes by itself.
    /// </summary>
    private bool TryStopPlayLabel()
    {
        if (tweening)
        {
            StopAllCoroutines();
            lab.text = cacheText;
            tweening = false;
            if (lastDialog)
            {
                dialog = null;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Release also unloads the texture group. onClose is dropped here without being invoked.
    /// </summary>
    private void OnDestroy()
    {
        Release();
        onClose = null;
        MonoSingleton<UIDialogMenu>._instance = null;
    }

    /// <summary>
    /// Puts the panel back in its idle state and clears opening so the next Open is accepted. It
    /// leaves onClose alone; Close invokes it afterwards.
    /// </summary>
    private void Release()
    {
        StopAllCoroutines();
        opening = false;
        lastDialog = false;
        tweening = false;
        btnNext.GetComponent<Collider>().enabled = false;

        index = 0;
        cacheText = string.Empty;
        labLeftName.text = string.Empty;
        labRightName.text = string.Empty;
        labLeftDialog.text = string.Empty;
        labRightDialog.text = string.Empty;
        lab = null;
        dialog = null;
        texLeftImage.mainTexture = null;
        texRightImage.mainTexture = null;

        Transform tran = tabLeft.transform;
        for (int i = tran.childCount - 1; i >= 0; --i)
        {
            Destroy(tran.GetChild(i).gameObject);
        }
        tabLeft.gameObject.SetActive(false);
        leftRoot.SetActive(false);
        rightRoot.SetActive(false);

        // Checked because this also runs from OnDestroy, when the texture manager may no longer
        // exist.
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TexGroupId);
        }
    }

    
    /// <summary>
    /// Hides the root, resets, then runs onClose. A callback that opens another dialog therefore
    /// finds opening false, and its Open is accepted.
    /// </summary>
    private void Close()
    {
        root.SetActive(false);
        Release();
        if (onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// Requests the function UI first and then closes, so onClose runs after the request.
    /// </summary>
    public void ClickFunctionItem(int funcId)
    {
        if (openFunctionUI != null)
        {
            openFunctionUI((FunctionUIs)funcId);
        }

        Close();
    }

    
}
