/*
 * Finds, creates, joins and leaves rooms, and holds the static room status (state, left, mode)
 * that RPCInRoom reads. Joining and creating are asynchronous. Each stores its callback and
 * listens on EventManager for the connect or server-init event, then removes those listeners once
 * the result comes in. Found rooms are cached from UDPSearch results and addressed by list index
 * in CheckRoomVersion and EnterRoom.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// system manager
/// 主要处理roomNode通信
/// 寻找房间, 创建房间, 进入房间, 离开房间
/// </summary>
public class RoomMgr : MonoSingleton<RoomMgr> {
    /// <summary>
    /// True for the host and false for a joining client; set when a room is created or joined.
    /// </summary>
    public static bool left { get; private set; }
    /// <summary>
    /// Room size factor, default 1: a full room needs mode * 2 players, and the server accepts 2 *
    /// mode - 1 connections besides itself.
    /// </summary>
    public static int mode { get; private set; }
    /// <summary>
    /// -1 outside a room and 0 right after joining or creating; SetState sets other values, and
    /// RPCInRoom treats 4 as in battle.
    /// </summary>
    public static int state { get; private set; }
    /// <summary>
    /// 存储从UDPSearch得到的房间; 
    /// 用户手动刷新房间列表时才会清除; 
    /// 进入房间\创建房间时也会清除.
    /// </summary>
    List<CacheRoom> cacheRooms = new List<CacheRoom>();
    /// <summary>
    /// 回调, 主要用来返回进入房间成功或者失败
    /// </summary>
    Action<bool> createRoomEnd, enterRoomEnd;
    /// <summary>
    /// 回调, 强制退出的时候被触发.
    /// </summary>
    Action forceExitRoom;

    /// <summary>
    /// Static values outlive an earlier instance, so each new manager resets them here.
    /// </summary>
    void Awake() {
        mode = 1;
        state = -1;
    }

    void OnDestroy() {
        cacheRooms.Clear();
        this.cacheRooms = null;
        this.forceExitRoom = null;
        MonoSingleton<RoomMgr>._instance = null;
    }

    //获取保存的房间列表
    public List<CacheRoom> GetRooms() {
        List<CacheRoom> rooms = new List<CacheRoom>();
        rooms.AddRange(this.cacheRooms);
        return rooms;
    }

    //清空房间列表
    public void CleanRooms() {
        this.cacheRooms.Clear();
    }

    /// <summary>
    /// 检测客户端是否与主机版本匹配
    /// </summary>
    /// <param name="roomIndex"></param>
    /// <returns></returns>
    public bool CheckRoomVersion(int roomIndex) {
        // extraMsg must have exactly two parts joined by '+', as CreateRoom builds it, and the
        // second part must equal this build's version string. For example, "3+2.2.2" splits into
        // two parts and matches, while a message with no '+' has one part and fails. A bad index
        // or an empty message also returns false.
        if (roomIndex >= 0 && roomIndex < this.cacheRooms.Count) {
            CacheRoom c = this.cacheRooms[roomIndex];
            if (!string.IsNullOrEmpty(c.extraMsg)) {
                string[] msg = c.extraMsg.Split('+');
                if (msg.Length == 2) {
                    bool b = "2.2.2" == msg[1];
                    if (!b) {
                        Debug.LogWarning("[Error] 版本不一致");
                    }
                    return b;
                }
                else {
                    Debug.LogWarning("[Error] 檢測版本失敗, extraMsg.Length = " + msg.Length);
                }
            }
            else {
                Debug.LogWarning("[Error] 檢測版本失敗, extraMsg == string.Empty, roomIndex = " + roomIndex);
            }
        }
        else {
            Debug.LogWarning("[Error] 房間列表越界, roomIndex = " + roomIndex);
        }
        return false;
    }

    /// <summary>
    /// 寻找房间，存储房间信息到cacheRooms
    /// </summary>
    public void SearchRooms() {
        // Merges the current UDPSearch results into cacheRooms. A room that matches a cached one
        // replaces it at the same index, so existing indexes keep pointing at that room; the flag
        // is set when such a replacement happens. Unmatched rooms are appended.
        SearchNode[] nodes = UDPSearch.Instance.searchNodeArr;
        for (int i = 0, size = nodes.Length; i < size; i++) {
            SearchNode p = nodes[i];
            bool isNew = false;
            for (int m = cacheRooms.Count - 1; m >= 0; m--) {
                CacheRoom r = cacheRooms[m];
                if (r == p) {
                    Debug.LogWarning("[Info] 刷新已有房間信息");
                    cacheRooms.RemoveAt(m);
                    cacheRooms.Insert(m, new CacheRoom(p));
                    isNew = true;
                    break;
                }
            }
            if (!isNew) {
                Debug.LogWarning("[Info] 記錄新出現的房間");
                this.cacheRooms.Add(new CacheRoom(p));
            }
        }
        // Starts the next search, whose results the following call will merge.
        UDPSearch.Instance.SearchOfGame();
    }

    /// <summary>
    /// 进入房间的方法
    /// </summary>
    /// <param name="room">房间</param>
    /// <param name="callback">回调,(bool) 是否进入房间会回调函数</param>
    /// <param name="forceExit">回调,(void) 被强制断开后的回调函数</param>
    public void EnterRoom(int room, Action<bool> callback, Action forceExit) {
        // The index refers to cacheRooms. Listeners for both connect outcomes are added, and
        // whichever handler fires removes both of them.
        this.enterRoomEnd = callback;
        this.forceExitRoom = forceExit;
        CacheRoom c = this.cacheRooms[room];
        EventManager.AddEventListener((int)MyEvents.ConnectToServerSucceed, EnterRoomSuccess);
        EventManager.AddEventListener((int)MyEvents.FailConnectToServer, EnterRoomFailed);
        ConnectManager.Instance.Connect(c.IP, c.port);
    }

    //与主机断开连接的回调, 不是主动与主机断开的
    public void DisconnectedFromServer() {
        if (state < 0) {
            return;
        }
        // Saves first; only after the save completes are the forced-exit callback run and state
        // and rooms cleared.
        DataManager.I.TrySaveGameData(delegate () {
            if (forceExitRoom != null) {
                forceExitRoom();
            }
            ForceClean();
        });
    }

    //强制清掉所有数据
    public void ForceClean() {
        forceExitRoom = null;
        state = -1;
        CleanRooms();
    }

    //成功进入房间
    void EnterRoomSuccess(object sender, InfoEventArgs info) {
        // The joining client announces itself to the room before reporting success; the host
        // answers by sending every node it holds.
        state = 0;
        left = false;
        RPCInRoom.Instance.SendPlayerNodeToOthers();
        if (enterRoomEnd != null) {
            enterRoomEnd(true);
            enterRoomEnd = null;
        }
        CleanRooms();
        EventManager.RemoveEventListener((int)MyEvents.ConnectToServerSucceed, EnterRoomSuccess);
        EventManager.RemoveEventListener((int)MyEvents.FailConnectToServer, EnterRoomFailed);
    }

    //进入房间失败了
    void EnterRoomFailed(object sender, InfoEventArgs info) {
        // The first event datum is the connection error passed with the failure event.
        Debug.LogWarning((NetworkConnectionError)info.datas[0]);
        if (enterRoomEnd != null) {
            enterRoomEnd(false);
            enterRoomEnd = null;
        }
        forceExitRoom = null;
        EventManager.RemoveEventListener((int)MyEvents.ConnectToServerSucceed, EnterRoomSuccess);
        EventManager.RemoveEventListener((int)MyEvents.FailConnectToServer, EnterRoomFailed);
    }

    /// <summary>
    /// 退出房间的方法
    /// </summary>
    public void ExitRoom() {
        // Resets local state, disconnects, and clears RPCInRoom's player list and UI callbacks; no
        // leave RPC is sent, so the host learns of the exit through the disconnect.
        state = -1;
        CleanRooms();
        ConnectManager.Instance.Disconnect();
        RPCInRoom i = RPCInRoom.Instance;
        i.refreshPlayers = null;
        i.tryReceiveGift = null;
        i.CleanPlayerNodes();
        
    }

    /// <summary>
    /// 创建房间的方法
    /// </summary>
    public void CreateRoom(string name, Action<bool> callback, int mode = 1) {
        RoomMgr.mode = mode;
        this.createRoomEnd = callback;
        // The advertised extraMsg is the player type number, a '+', and the version string, which
        // is the format CheckRoomVersion parses.
        string str = ((int)DataManager.I.currData.mType) + "+" + "2.2.2";
        UDPSearch.Instance.extraMsg = str;
        Debug.LogWarning("[Info] 創建房間, extraMsg:[" + str + "]");
        EventManager.AddEventListener((int)MyEvents.ServerInitialized, ServerInitialized);
        ConnectManager cm = ConnectManager.Instance;
        cm.SetGameRoomMsg(name);
        // 2 * mode - 1 connections plus the host gives mode * 2 players; for example, mode 2
        // allows 3 clients. If initialization returns false, failure is reported at once and the
        // listener is removed.
        if (!cm.InitializeServer(string.Empty,2*RoomMgr.mode - 1, false)) {
            HandleCreateRoom(false);
        }   
    }

    //处理房间创建的结果
    void HandleCreateRoom(bool success) {
        // On success the host is set to state 0 on the left team and adds its own node without
        // broadcasting, since nobody has joined yet.
        if (createRoomEnd != null) {
            if (success) {
                state = 0;
                left = true;
                RPCInRoom.Instance.AddThisPlayerNode();
            }
            createRoomEnd(success);
            createRoomEnd = null;
        }
        EventManager.RemoveEventListener((int)MyEvents.ServerInitialized, ServerInitialized);
    }

    //创建房间服务器初始化完成之后的回调
    void ServerInitialized(object sender, InfoEventArgs info) {
        HandleCreateRoom(true);
    }

    //设置房间状态, 用在战斗中,
    public void SetState(int _state, bool sendToOther = true) {
        // Stores the new state and, unless told not to, rebroadcasts this player's whole node so
        // others see the change.
        state = _state;
        if (sendToOther)
            RPCInRoom.Instance.SendPlayerNodeToOthers();
    }
}
