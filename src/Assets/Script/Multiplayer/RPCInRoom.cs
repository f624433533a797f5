/*
 * Keeps the room's player list and carries room traffic over NetworkView RPCs: players joining and
 * leaving, pet-list lookups, the server's pre-battle check, and pet gifts between two players.
 * PlayerNode holds one player's room state, and PkmNode is a small pet summary sent as JSON. Each
 * request that waits for an answer stores one callback field (lookUpPlayer, tryStartBattleFailed,
 * sendGiftFinish). The matching reply RPC invokes that callback once and clears it, so a second
 * request made before the reply replaces the first callback. UI code hooks in through
 * refreshPlayers and tryReceiveGift.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DG.Tweening;

/// <summary>
/// Its public fields are what JsonConvert writes and reads when a pet list travels as a string over
/// RPC.
/// </summary>
[System.Serializable]
public class PkmNode {
    public int id;
    public int curLv;
    public int curHp;
    public int maxHp;
}

/// <summary>
/// One player's room entry, matched by NetworkPlayer id; AddThisPlayerNode and
/// ReceiveOtherPlayerNode copy into an existing node with the same id instead of adding a second
/// one.
/// </summary>
public class PlayerNode {
    public PlayerNode(NetworkPlayer id, int state, bool left, int icon, int pkmNum, string nick, int get5014) {
        this.id = id;
        this.state = state;
        this.left = left;
        this.icon = icon;
        this.pkmNum = pkmNum;
        this.nick = nick;
        this.get5014 = get5014;
    }

    public NetworkPlayer id { get; private set; }
    /// <summary>
    /// Room state value: ReceivePlayerStateOnServer requires 1 from each other player before a
    /// battle can start, and AllPlayersInBattle sets 4.
    /// </summary>
    public int state { get; set; }
    /// <summary>
    /// Team side; over RPC it travels as an int, 0 for true and 1 for false, and is decoded with
    /// left == 0.
    /// </summary>
    public bool left { get; set; }
    public int icon { get; private set; }
    public int pkmNum { get; set; }
    public string nick { get; private set; }
    public int get5014 { get; private set; }

    /// <summary>
    /// Overwrites every field, id included, so a stored node is refreshed in place and lists
    /// already handed out by GetPlayerNodes see the new values.
    /// </summary>
    public void Copy(PlayerNode other) {
        this.id = other.id;
        this.state = other.state;
        this.left = other.left;
        this.icon = other.icon;
        this.pkmNum = other.pkmNum;
        this.nick = other.nick;
        this.get5014 = other.get5014;
    }
}

/// <summary>
/// 房间内通信, 保存所有玩家信息
/// </summary>
public class RPCInRoom : MonoSingleton<RPCInRoom> {
    /// <summary>
    /// Invoked with a fresh copy of the list whenever a remote player's node is added, refreshed or
    /// removed.
    /// </summary>
    public Action<List<PlayerNode>> refreshPlayers;
    /// <summary>
    /// Raised by ReceiveGift once a gift passes its checks; the sender keeps waiting until
    /// TryReceiveGiftSuccess or TryReceiveGiftFailed sends back a reply.
    /// </summary>
    public Action<NetworkPlayer, PokemonData> tryReceiveGift;

    /// <summary>
    /// 回调, 如果查看宠物列表失败, 可能有三种情况:
    /// 1.没有查看自己的
    /// 2.玩家在战斗阶段
    /// 3.这个玩家不存在
    /// </summary>
    Action<bool, List<PkmNode>> lookUpPlayer;
    /// <summary>
    /// 回调, 发起战斗的时候如果人数少,准备状态不完全会回调
    /// </summary>
    Action<string> tryStartBattleFailed;
    /// <summary>
    /// 存储所有玩家的数据
    /// </summary>
    List<PlayerNode> players = new List<PlayerNode>();
    /// <summary>
    /// Gift sender's pending callback: called once with (true, empty) on success or (false,
    /// message) on failure, then cleared.
    /// </summary>
    Action<bool,string> sendGiftFinish;
    /// <summary>
    /// 用来计数是否客户端准备战斗的时候
    /// </summary>
    int playerCounter;

    /// <summary>
    /// Index in this player's pet list of the gift in flight; ReceiveGiftSuccess removes the pet at
    /// this index, so the list order must not change before the reply arrives.
    /// </summary>
    int cacheGift;


    /// <summary>
    /// Nulls the static singleton field that points at this object and drops every callback along
    /// with it.
    /// </summary>
    void OnDestroy() {
        MonoSingleton<RPCInRoom>._instance = null;
        this.refreshPlayers = null;
        this.lookUpPlayer = null;
        this.tryReceiveGift = null;
        this.tryStartBattleFailed = null;
        this.sendGiftFinish = null;
    }

    /// <summary>
    /// 同步宠物数据
    /// </summary>
    public List<PkmNode> GetThisPkmNodes() {
        // One PkmNode is built per pet, so the result has the same count and order as the save's
        // pet list.
        List<PokemonData> thisPlayerPkmList = DataManager.I.currData.GetPokemons();
        List<PkmNode> pkmNodes = new List<PkmNode>();
        for (int i = 0, size = thisPlayerPkmList.Count; i < size; i++) {
            pkmNodes.Add(thisPlayerPkmList[i].GetPkmNode());
        }
        thisPlayerPkmList.Clear();
        thisPlayerPkmList = null;
        return pkmNodes;
    }

    /// <summary>
    /// 根据json反序列化出List<PkmNode>
    /// </summary>
    /// <param name="pkmStr"></param>
    /// <returns></returns>
    public List<PkmNode> GetPkmNodes(string pkmStr) {
        // A JSON text of null deserializes to null; it is replaced with an empty list so callers
        // can always iterate.
        List<PkmNode> pkml = JsonConvert.DeserializeObject<List<PkmNode>>(pkmStr);
        if (pkml==null) {
            return new List<PkmNode>();
        }
        return pkml;
    }

    /// <summary>
    /// 序列化自己的pkmnodes
    /// </summary>
    /// <returns></returns>
    public string GetThisPkmNodesStr() {
        List<PkmNode> thispkmList = GetThisPkmNodes();
        if (thispkmList == null) {
            return string.Empty;
        }
        return JsonConvert.SerializeObject(thispkmList);
    }

    /// <summary>
    /// 直接返回存有玩家的list的拷贝
    /// </summary>
    public List<PlayerNode> GetPlayerNodes() {
        // The new list holds the same PlayerNode objects: callers can add or remove entries
        // without touching players, but changes to a node's fields are shared.
        List<PlayerNode> ls = new List<PlayerNode>();
        ls.AddRange(this.players);
        return ls;
    }

    /// <summary>
    /// 玩家节点数目
    /// </summary>
    /// <returns></returns>
    public int GetPlayerNodeSize() {
        return this.players.Count;
    }

    /// <summary>
    /// 判断是这个玩家是否存在于players中
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasPlayerNode(NetworkPlayer id) {
        for (int i = 0, size = this.players.Count; i < size; i++) {
            PlayerNode np = this.players[i];
            if (np.id == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 查询这个玩家的PlayerNode
    /// 如果没有搜索到, 则返回null
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public PlayerNode GetPlayerNode(NetworkPlayer id) {
        // Returns the stored node itself, so callers such as ReceivePlayerStateOnServer change the
        // room list directly.
        for (int i = 0, size = this.players.Count; i < size; i++) {
            PlayerNode np = this.players[i];
            if (np.id == id) {
                return np;
            }
        }
        return null;
    }

    /// <summary>
    /// 获取自己的PlayerNode
    /// </summary>
    /// <returns></returns>
    public PlayerNode GetThisPlayerNode() {
        GameData p = DataManager.I.currData;
        // Built fresh from the local save and RoomMgr's static fields on each call; the last
        // argument is 1 if the achievement with id 5014 is obtained, else 0.
        return new PlayerNode(Network.player, RoomMgr.state, RoomMgr.left, (int)p.mType, p.GetPokemonSize(),p.playerName, MonoSingleton<AchievementTool>.Instance.GetAchiDataByID(5014).isGet ? 1 : 0);
    }

    /// <summary>
    /// Sets every stored node to state 4, the same value that RoomMgr.state is compared against to
    /// detect a running battle.
    /// </summary>
    public void AllPlayersInBattle() {
        for (int i = 0, size = this.players.Count; i < size; i++) {
            this.players[i].state = 4;
        }
    }

    /// <summary>
    /// 清除所有PlayerNode
    /// </summary>
    public void CleanPlayerNodes() {
        this.players.Clear();
    }

    /// <summary>
    /// 移除节点
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    bool RemovePlayerNode(NetworkPlayer id) {
        // Removes the first match found from the end and reports whether anything was removed;
        // callers skip the broadcast and refresh when it returns false.
        for (int i = this.players.Count - 1; i >= 0; i--) {
            PlayerNode p = this.players[i];
            if (p.id == id) {
                this.players.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 玩家断开回调
    /// 删除PlayerNode
    /// 并广播向其他玩家广播
    /// </summary>
    /// <param name="other"></param>
    void OnPlayerDisconnected(NetworkPlayer other) {
        // Runs on the host when a client drops. The host relays the exit to the remaining clients
        // through OtherPlayerExitRoom so their lists match, and a drop during battle (state 4)
        // force-ends it.
        if (RemovePlayerNode(other)) {
            GetComponent<NetworkView>().RPC("OtherPlayerExitRoom", RPCMode.Others,other);
            if (this.refreshPlayers != null) {
                refreshPlayers(GetPlayerNodes());
            }
            Debug.Log("other.ipAddress" + other.ipAddress);
            if (RoomMgr.state == 4) {
                MonoSingleton<LBattleMgr>.Instance.ForceEndBattle(Localization.Get("k5174"),false);
            }
        }
    }

    /// <summary>
    /// 被断开连接回调
    /// </summary>
    /// <param name="error"></param>
    void OnDisconnectedFromServer(NetworkDisconnection error) {
        // Called on this machine when its own connection ends; the UDP room search is stopped
        // first.
        UDPSearch.Instance.CloseSearch();
        if (RoomMgr.state == 4) {
            MonoSingleton<LBattleMgr>.Instance.ForceEndBattle(Localization.Get("k5175"),true);
        }
        else {
            // Outside battle, RoomMgr saves the game and then runs its forced-exit callback; it
            // returns early if no room was joined (state below 0).
            MonoSingleton<RoomMgr>.Instance.DisconnectedFromServer();
        }

        this.refreshPlayers = null;
        this.tryReceiveGift = null;
        CleanPlayerNodes();
    }

    //接收到其他玩家退出房间, 删除相关信息
    //仅在客户端生效
    [RPC]
    void OtherPlayerExitRoom(NetworkPlayer other) {
        // Mirrors OnPlayerDisconnected on clients but does not rebroadcast, because only
        // OnPlayerDisconnected sends this RPC, and that runs on the host.
        if (RemovePlayerNode(other)) {
            if (this.refreshPlayers != null) {
                refreshPlayers(GetPlayerNodes());
            }
            Debug.Log("other.ipAddress" + other.ipAddress);
            if (RoomMgr.state == 4) {
                MonoSingleton<LBattleMgr>.Instance.ForceEndBattle(Localization.Get("k5174"),false);
            }
        }
    }

    /// <summary>
    /// 添加本机数据到节点
    /// 仅添加, 不广播
    /// </summary>
    public PlayerNode AddThisPlayerNode() {
        // If a node for Network.player already exists it is updated in place and the fresh,
        // unstored object is returned; otherwise the fresh object itself is stored. So the
        // returned object is not always the one held in players.
        PlayerNode thisPlayer = GetThisPlayerNode();
        PlayerNode storedPlayer = GetPlayerNode(Network.player);
        if (storedPlayer != null) {
            storedPlayer.Copy(thisPlayer);
        }
        else {
            players.Add(thisPlayer);
        }
        return thisPlayer;
    }

    /// <summary>
    /// 向其他人广播玩家自身
    /// </summary>
    public void SendPlayerNodeToOthers() {
        PlayerNode thisPlayer = AddThisPlayerNode();

        // Fields go as separate RPC arguments because NetworkView RPCs take only simple types;
        // left is sent as 0 for true, matching the left == 0 decode on the receiver.
        GetComponent<NetworkView>().RPC("ReceiveOtherPlayerNode", RPCMode.Others, thisPlayer.id, thisPlayer.state, (thisPlayer.left ? 0 : 1), thisPlayer.icon, thisPlayer.pkmNum, thisPlayer.nick, thisPlayer.get5014);
    }


    /// <summary>
    /// 接受其他玩家自身信息
    /// 如果是本机存储一份, 服务器转发给其他人
    /// </summary>
    /// <param name="other"></param>
    /// <param name="state"></param>
    /// <param name="left"></param>
    [RPC]
    void ReceiveOtherPlayerNode(NetworkPlayer other, int state, int left, int icon, int pkmNum, string nick, int get5014) {
        // Existing player: its values are copied in place and nothing is sent.
        bool l = (left == 0);
        PlayerNode otherPlayer = new PlayerNode(other, state, l, icon, pkmNum, nick, get5014);
        PlayerNode storedPlayer = GetPlayerNode(other);
        if (storedPlayer != null) {
            storedPlayer.Copy(otherPlayer);
        }
        else {
            // New player seen by the host: before storing it, the host sends each node it already
            // holds, its own included, straight to the newcomer. For example, a host holding
            // {host, A} receives B's node, sends host and A to B, and then adds B; A gets B's node
            // through the RPCMode.Others relay and simply adds it.
            if (Network.isServer) {
                for (int i = 0, size = players.Count; i < size; i++) {
                    storedPlayer = players[i];
                    GetComponent<NetworkView>().RPC("ReceiveOtherPlayerNode", other, storedPlayer.id, storedPlayer.state, (storedPlayer.left ? 0 : 1), storedPlayer.icon, storedPlayer.pkmNum, storedPlayer.nick, storedPlayer.get5014);
                }
            }
            players.Add(otherPlayer);
        }
        if (this.refreshPlayers != null) {
            refreshPlayers(GetPlayerNodes());
        }
    }

    /// <summary>
    /// 查询一个玩家的宠物列表
    /// </summary>
    /// <param name="id"></param>
    public void TryGetPkmNodes(NetworkPlayer id, Action<bool, List<PkmNode>> callback) {
        // Only one lookup can be pending: a second call overwrites lookUpPlayer, and the first
        // caller's callback is never run. The target answers through SendPkmNodesToOther and then
        // ReceivePkmNodes, addressed back to Network.player.
        this.lookUpPlayer = callback;
        GetComponent<NetworkView>().RPC("SendPkmNodesToOther", id, Network.player);
    }

    //向指定玩家, 发送pkmNodes
    [RPC]
    void SendPkmNodesToOther(NetworkPlayer other) {
        // Runs on the queried player and answers only the requester, with its own pet summaries as
        // JSON.
        GetComponent<NetworkView>().RPC("ReceivePkmNodes", other, GetThisPkmNodesStr());
    }

    //获得目标玩家的pkmNodes
    [RPC]
    void ReceivePkmNodes(string pkmStr) {
        // A reply that arrives with no pending lookup is dropped.
        if (lookUpPlayer != null) {
            this.lookUpPlayer(true, GetPkmNodes(pkmStr));
            this.lookUpPlayer = null;
        }
    }

    //检查是否可以开始准备战斗
    public bool CanReadyForBattle(out string error) {
        // Checks run in this order, and the first failure sets error and returns false: at least
        // one pet, a full room, and at least one pet with HP above 0.
        error = string.Empty;
        List<PkmNode> thisPlayerPkmNodes = GetThisPkmNodes();
        if (thisPlayerPkmNodes.Count == 0) {
            error = Localization.Get("k5176");
            return false;
        }
        // A full room is mode * 2 players; for example, with mode 2 and three stored players, this
        // check fails.
        if (players.Count < RoomMgr.mode * 2) {
            error = Localization.Get("k5177");
            return false;
        }
        bool allFaint = true;
        for (int i = 0, size = thisPlayerPkmNodes.Count; i < size; i++) {
            if (thisPlayerPkmNodes[i].curHp>0) {
                allFaint = false;
                break;
            }
        }
        if (allFaint) {
            error = Localization.Get("k5178");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Every stored node, the host's included, is counted on one side according to its left flag.
    /// </summary>
    void GetTeamMemberNum(out int left, out int right) {
        left = 0;
        right = 0;
        for (int i = 0, size = players.Count; i < size; i++) {
            if (players[i].left) {
                left++;
            }
            else {
                right++;
            }
        }
    }

    /// <summary>
    /// 尝试开始战斗, 向其他玩家发起请求
    /// </summary>
    public void TryStartBattleOnServer(Action<string> callback) {
        // Local checks run first; if they fail, the callback gets the message at once and no RPC
        // is sent.
        string s;
        if (!CanReadyForBattle(out s)) {
            if (callback != null) {
                callback(s);
            }
            return;
        }
        tryStartBattleFailed = callback;
        // The host waits for one reply per other player; for example, 4 stored players means the
        // counter starts at 3.
        playerCounter = players.Count -1;
        GetComponent<NetworkView>().RPC("SendPlayerStateToServer", RPCMode.Others);
    }

    //服务器端收到确认收到的信息
    void TryStartBattleSuccessOnServer() {
        MonoSingleton<RPCInBattle>.Instance.StartBattle();
    }

    //将本机状态发送给服务器
    [RPC]
    void SendPlayerStateToServer() {
        // Reports this client's RoomMgr state and side to the server, with left sent as 0 for
        // true.
        GetComponent<NetworkView>().RPC("ReceivePlayerStateOnServer", RPCMode.Server, Network.player, RoomMgr.state,(RoomMgr.left ? 0 : 1));
    }

    //服务器端收到确认消息
    [RPC]
    void ReceivePlayerStateOnServer(NetworkPlayer id,int state,int left) {
        // Replies are ignored unless a start attempt is pending. Each reply updates the stored
        // node, and the first player not in state 1 cancels the attempt. After the last reply, the
        // left and right counts must match. For example, with 4 players, the host and one client
        // on the left and two on the right gives 2 and 2, so the battle starts.
        if (this.tryStartBattleFailed!=null) {
            PlayerNode p = GetPlayerNode(id);
            if (p != null) {
                p.state = state;
                p.left = (left==0);
                if (p.state != 1) {
                    tryStartBattleFailed(Localization.Get("k5179"));
                    tryStartBattleFailed = null;
                    return;
                }
                // When the counter reaches 0, every expected reply has arrived and the attempt is
                // settled either way.
                playerCounter--;
                if (playerCounter == 0) {
                    int leftNum, rightNum;
                    GetTeamMemberNum(out leftNum, out rightNum);
                    if (leftNum != rightNum) {
                        tryStartBattleFailed(Localization.Get("k5180"));
                    }
                    else {
                        TryStartBattleSuccessOnServer();
                    }
                    tryStartBattleFailed = null;
                }
            }
            else {
                Debug.LogWarning("the player is not in room : " + id.ipAddress);
            }
        }
        else {
            Debug.LogWarning("can not start battle : " + id.ipAddress);
        }
    }

    //赠送攻击队员激活技能的辅助宠物 start
    /// <summary>
    /// 将赠送宠物数据发送给指定玩家
    /// </summary>
    /// <param name="player"></param>
    /// <param name="gift"></param>
    public void TrySendGiftToOtherPlayer(NetworkPlayer player, int gift, Action<bool,string> callback) {
        // The gift is a clone of the pet at index gift, with its status, sleep counter and held
        // item cleared before serializing. The original stays in the save until ReceiveGiftSuccess
        // removes it.
        PlayerNode p = GetPlayerNode(player);
        if (p == null) {
            if (callback != null) {
                callback(false, Localization.Get("k5181"));
            }
            return;
        }
        DataManager d = DataManager.I;
        PokemonData pkm = d.currData.GetPokemons()[gift].Clone();
        pkm.abnormal = AbnormalState.None;
        pkm.sleepCounter = 0;
        pkm.itemId = 0;
        cacheGift = gift;
        sendGiftFinish = callback;
        // The receiver gets the sender's id so it can answer with ReceiveGiftSuccess or
        // ReceiveGiftFailed directly.
        GetComponent<NetworkView>().RPC("ReceiveGift", p.id, Network.player, JsonConvert.SerializeObject(pkm));
        
    }

    [RPC]
    void ReceiveGift(NetworkPlayer other,string pkm) {
        // Each check has its own error code: unknown sender gives 4; a receiver in state 2 or 3,
        // or with a confirmation box open, gives 0; JSON that deserializes to null gives 2; a pet
        // with no database entry gives 3. Passing every check only raises tryReceiveGift; saving
        // and replying come later.
        PlayerNode p = GetPlayerNode(other);
        if (p==null) {
            GetComponent<NetworkView>().RPC("ReceiveGiftFailed", other, 4);
            return;
        }
        if (RoomMgr.state == 3 || RoomMgr.state == 2 || UISingleton<UIConfirmationBox>.Instance.root.activeSelf) {
            GetComponent<NetworkView>().RPC("ReceiveGiftFailed", other, 0);
            return;
        }
        PokemonData pd = JsonConvert.DeserializeObject<PokemonData>(pkm);
        if (pd == null) {
            GetComponent<NetworkView>().RPC("ReceiveGiftFailed", other, 2);
            return;
        }
        PokemonDataInDB db = pd.GetDatabase();
        if (db==null) {
            GetComponent<NetworkView>().RPC("ReceiveGiftFailed", other, 3);
        }
        else {
            if (this.tryReceiveGift!=null) {
                this.tryReceiveGift(other, pd);
            }
            Debug.Log("tryReceiveGift, other.ipAddress = " + other.ipAddress);
        }
    }

    /// <summary>
    /// 收到宠物数据之后检测是否能够存储,通知对方
    /// 服务器端添加宠物数据, 立即保存, 回复对方结果
    /// 仅在持有方可以保存游戏的情况下才可进行
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pkm"></param>
    public void TryReceiveGiftSuccess(NetworkPlayer id, PokemonData pkm,Action callback) {
        // Adds the pet to the local save and then saves; only after the save completes is the
        // sender told to remove its copy.
        DataManager d = DataManager.I;
        d.currData.CapturePokemon(pkm);
        Action over = delegate () {
            GetComponent<NetworkView>().RPC("ReceiveGiftSuccess", id);
            //由于保存数据的时候会清掉roomMgr的事件, 因此要将回调写在之后
            if (callback!=null) {
                callback();
            }
        };
        d.TrySaveGameData(over);
        
    }
    /// <summary>
    /// 存储数据失败后调用
    /// </summary>
    /// <param name="id"></param>
    /// <param name="error"></param>
    public void TryReceiveGiftFailed(NetworkPlayer id, int error = 1) {
        // Resets this machine's room state to 0 and broadcasts it before sending the sender the
        // error code, which is 1 by default.
        MonoSingleton<RoomMgr>.Instance.SetState(0, true);
        GetComponent<NetworkView>().RPC("ReceiveGiftFailed", id, error);
    }

    /// <summary>
    /// 收到赠送失败的消息, 打印错误, 并回调相关方法
    /// </summary>
    /// <param name="error"></param>
    [RPC]
    void ReceiveGiftFailed(int error) {
        // Maps the error code to a localized message, with a fallback key for unknown codes; when
        // no send is pending, the message is only logged.
        string msg = string.Empty;
        switch (error) {
            case 0:
                msg = Localization.Get("k5182");
                break;
            case 1:
                msg = Localization.Get("k5183");
                break;
            case 2:
                msg = Localization.Get("k5184");
                break;
            case 3:
                msg = Localization.Get("k5185");
                break;
            case 4:
                msg = Localization.Get("k5186");
                break;
            default:
                msg = Localization.Get("k5187");
                break;
        }
        if (sendGiftFinish == null) {
            Debug.LogWarning("[Error] " + msg);
        }
        else {
            sendGiftFinish(false, msg);
            sendGiftFinish = null;
        }
    }

    /// <summary>
    /// 收到服务器返回可以存储的信息
    /// 本机删除宠物数据, 立即保存, 回复消息
    /// </summary>
    [RPC]
    void ReceiveGiftSuccess() {
        DataManager d = DataManager.I;
        // Runs on the sender: it unequips and removes the pet at cacheGift, then saves and reports
        // success. For example, giving pet 2 out of five leaves four pets, and the former pets 3
        // and 4 move to indexes 2 and 3.
        PokemonData p = d.currData.pokemons[cacheGift];
        p.UnEquipItem();
        d.currData.pokemons.RemoveAt(cacheGift);
        Action over = delegate () {
            if (sendGiftFinish != null) {
                sendGiftFinish(true, string.Empty);
                sendGiftFinish = null;
            }
        };
        d.TrySaveGameData(over);
    }
    //赠送攻击队员激活技能的辅助宠物 end
}
