/*
 * Drives the LAN battle lobby screen, switching between a main page, a wait/tips page, a
 * searched-room list, the room's player list, a bag viewer and a recovery-item picker, with only
 * one page shown at a time through SetCurrPage. Button handlers run checks, confirmation boxes and
 * RoomMgr/RPCInRoom calls, and those calls answer through delegates that pick the next page. While
 * the room page is open, RPCInRoom.refreshPlayers is bound to UpdatePlayers; flows that leave the
 * room page unbind it and rebind it on return, moving the room state between Idle, Lock, SendGift,
 * Ready and Battle. Every list is rebuilt by trimming or adding prefab children and then refilling
 * them by index. Textures are all loaded under one group id that OnDestroy unloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 局域网战斗
/// </summary>
public class UILanSystem : UISingleton<UILanSystem> {
    /// <summary>
    /// Pages of the lobby; GetPageRoot maps each one to its root object, except GetGift, which has
    /// no root, so showing or hiding it does nothing.
    /// </summary>
    private enum Page {
        Main,       // 局域网主界面
        Wait,       // 等待界面
        Search,     // 房间列表
        Room,       // 房间
        LookUp,     // 放大列表
        UseItem,    // 使用背包物品
        GetGift,    // 接受礼物
    }

    /// <summary>
    /// Selects which UITable CleanTabList empties.
    /// </summary>
    private enum Tabs {
        RoomList,   // 房间列表子页面
        PlayerList, // 玩家列表子页面
        PkmList,    // 精灵列表子页面
        ItemList,   // 物品列表子页面
    }

    /// <summary>
    /// Texture names loaded in Awake and picked by GetPlayerIcon.
    /// </summary>
    public const string BoyIcon = "icon_Leadboy";
    public const string GirlIcon = "icon_Leadgirl";

    /// <summary>
    /// Localization keys; each is passed to Localization.Get before being shown.
    /// </summary>
    private const string LvNotEnoughToCreateRoom = "k8324";
    private const string NumNotEnoughToCreateRoom = "k8325";
    private const string HpNotEnoughToCreateRoom = "k8326";
    private const string AskForCreateRoom = "k8327";
    private const string AcceptIt = "k8008";
    private const string CancelIt = "k8007";
    private const string CreatingRoomTipsFormat = "k8328";
    private const string AskForRetryCreateRoom = "k8329";
    private const string YES = "k100";
    private const string NO = "k101";
    private const string DeleteLanText = "k8330";
    private const string ExitLanText = "k8331";
    private const string EnterRoomFailed = "k8332";
    private const string OnlineNumFormat = "k8333";
    private const string PlayerNumFormat = "k8334";
    private const string LookUpFailed = "k8338";
    private const string WaitForBattleStart = "k8339";
    private const string LookUpTileFormat = "k8340";
    private const string LookUpTile = "k8341";
    private const string LvNotEnoughToJoinRoom = "k8342";
    private const string NumNotEnoughToJoinRoom = "k8343";
    private const string HpNotEnoughToJoinRoom = "k8344";
    private const string AlreadyFullHPAndPPTips = "k8345";
    private const string GoToShopTips = "k8346";
    private const string AcceptGoToShop = "k8062";
    private const string PkmNumNotEnough = "k8347";
    private const string TargetExitedRoom = "k8348";
    private const string AskForSendGift = "k6161";
    private const string SendingGift = "k8350";
    private const string SendGiftOk = "k8351";
    private const string UseItemOk = "k8352";
    private const string UseItemFailed = "k8353";

    /// <summary>
    /// Group id shared by every texture load on this screen, so the single UnLoad in OnDestroy
    /// releases the player icons and every bag and item icon loaded later.
    /// </summary>
    private const int TexGroupId = 777;

    // 【主页】
    [SerializeField]
    private GameObject mainPage;
    [SerializeField]
    private GameObject btnMakeRoom;     // 创建房间按钮
    [SerializeField]
    private GameObject btnRoomList;     // 打开房间列表按钮
    [SerializeField]
    private GameObject btnExitMainPage; // 离开界面

    // 【提示】
    [SerializeField]
    private GameObject tips;
    [SerializeField]
    private UILabel labTips;            // 提示Text

    // 【房间列表】
    [SerializeField]
    private GameObject roomList;
    [SerializeField]
    private GameObject prefabRoomItem;
    [SerializeField]
    private GameObject btnExitRoomList; // 退出房间列表
    [SerializeField]
    private UIScrollView svRoomList;
    [SerializeField]
    private UITable tabRoomList;

    // 【房间】
    [SerializeField]
    private GameObject room;
    [SerializeField]
    private GameObject prefabPlayerItem;
    [SerializeField]
    private GameObject btnExitRoom;     // 退出房间
    [SerializeField]
    private UILabel labExitRoom;        // 标题
    [SerializeField]
    private UIScrollView svPlayerList;
    [SerializeField]
    private UITable tabPlayerList;
    [SerializeField]
    private UILabel labRoomTitle;       // 房间判断

    // 【查看其他玩家背包】
    [SerializeField]
    private GameObject lookUp;
    [SerializeField]
    private UILabel labLookUpTitle;     // 查看标题
    [SerializeField]
    private GameObject btnExitLookUp;   // 退出查看
    [SerializeField]
    private UIScrollView svPkmList;
    [SerializeField]
    private UITable tabPkmList;
    [SerializeField]
    private GameObject prefabPkmItem;

    // 【使用回复道具】
    [SerializeField]
    private GameObject useItem;
    [SerializeField]
    private GameObject btnExitUseItem;  // 退出使用回复道具
    [SerializeField]
    private GameObject prefabItem;
    [SerializeField]
    private UIScrollView svItemList;
    [SerializeField]
    private UITable tabItemList;

    // 【其他】
    [SerializeField]
    private Texture[] attributeIcons;
    [SerializeField]
    private GameObject shade;

    /// <summary>
    /// Bag pokemon picked in ResetPkmHpAndPP; UseItem applies the chosen item to it.
    /// </summary>
    private PokemonData useItemTarget;      // 需要恢复体力的精灵数据
    /// <summary>
    /// Gift recipient stored by OpenSendGiftPanel and read later by SendPkmGift.
    /// </summary>
    private NetworkPlayer sendGiftTarget;   // 需要发送精灵的目标

    /// <summary>
    /// Only SetCurrPage writes these; currPage is the page hidden by the next switch.
    /// </summary>
    private Page prevPage;                  // 上个页面
    private Page currPage;                  // 当前页面

    /// <summary>
    /// The NetworkView is added before anything else runs, and the screen starts on the main page.
    /// </summary>
    private void Awake() {
        // 添加NetworkView组件
        base.gameObject.AddComponent<NetworkView>();

        // 绑定按钮功能
        UIEventListener.Get(btnMakeRoom).onClick = ClickBtnMakeRoom;
        UIEventListener.Get(btnRoomList).onClick = ClickBtnRoomList;
        UIEventListener.Get(btnExitMainPage).onClick = ClickBtnExitMainPage;
        UIEventListener.Get(btnExitRoomList).onClick = ClickBtnExitRoomList;
        UIEventListener.Get(btnExitRoom).onClick = ClickBtnExitRoom;
        UIEventListener.Get(btnExitLookUp).onClick = ClickBtnExitLookUp;
        UIEventListener.Get(btnExitUseItem).onClick = ClickBtnExitUseItem;

        SetCurrPage(Page.Main);

        // 加载图片
        TextureMgr.Instance.LoadUncompressed(new List<string>() {
            BoyIcon, GirlIcon
        }, TexGroupId);
    }

    /// <summary>
    /// Drops references and releases the shared texture group; the TextureMgr null check covers the
    /// manager already being gone during teardown.
    /// </summary>
    private void OnDestroy() {
        useItemTarget = null;

        for (int i = 0, max = attributeIcons.Length; i < max; ++i) {
            this.attributeIcons[i] = null;
        }
        this.attributeIcons = null;

        // 移除图片
        if (TextureMgr.Instance != null) TextureMgr.Instance.UnLoad(TexGroupId);
    }

    /// <summary>
    /// 清空Tab列表GameObject的子GameObject
    /// </summary>
    /// <param name="tabs">要搞的Tab</param>
    /// <returns>false则为tabs不存在</returns>
    private bool CleanTabList(Tabs tabs) {
        // Stays null if no case matches, which is the only way this returns false.
        Transform trans = null;

        switch (tabs) {
            case Tabs.RoomList:
            trans = tabRoomList.transform;
            break;

            case Tabs.PlayerList:
            trans = tabPlayerList.transform;
            break;

            case Tabs.PkmList:
            trans = tabPkmList.transform;
            break;

            case Tabs.ItemList:
            trans = tabItemList.transform;
            break;
        }

        if (trans == null) return false;

        // Walks backwards so removing a child does not shift the indices still to visit.
        for (int i = trans.childCount - 1; i >= 0; --i) {
            GameObject.Destroy(trans.GetChild(i).gameObject);
        }

        return true;
    }

    /// <summary>
    /// Returns null for pages without a root, which GetPageState and SetPageState treat as hidden
    /// or no-op.
    /// </summary>
    private GameObject GetPageRoot(Page page) {
        switch (page) {
            case Page.Main:
            return mainPage;

            case Page.Search:
            return roomList;

            case Page.Room:
            return room;

            case Page.LookUp:
            return lookUp;

            case Page.Wait:
            return tips;

            case Page.UseItem:
            return useItem;
            default:
            return null;
        }
    }

    /// <summary>
    /// 获得当前页面状态
    /// </summary>
    /// <param name="page">页面</param>
    /// <returns>显示或隐藏</returns>
    private bool GetPageState(Page page) {
        // A page with no root reports hidden.
        GameObject pageRoot = GetPageRoot(page);

        if (pageRoot == null) return false;
        return pageRoot.activeSelf;
    }

    /// <summary>
    /// 设置页面的显出隐藏状态
    /// </summary>
    /// <param name="page">页面</param>
    /// <param name="show">显示或隐藏</param>
    private bool SetPageState(Page page, bool show) {
        // Returns true only when the active state really changed; a missing root or an unchanged
        // state returns false.
        GameObject pageRoot = GetPageRoot(page);

        if (pageRoot != null && pageRoot.activeSelf != show) {
            pageRoot.SetActive(show);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 设置当前页面，自动隐藏上个页面
    /// </summary>
    /// <param name="page">页面</param>
    private void SetCurrPage(Page page, bool show = true) {
        // Hides the old page first unless it is the same page, so re-selecting the current page
        // never flickers it off. Passing show=false makes the page current but hidden:
        // SetCurrPage(Page.Wait, false) hides the wait page yet records it, so the next switch
        // hides it again harmlessly.
        prevPage = currPage;
        if (prevPage != page) SetPageState(prevPage, false);

        currPage = page;
        SetPageState(currPage, show);
    }

    /// <summary>
    /// Linear scan of the serialized textures by name against the name BattleAttributeUtil gives
    /// for the attribute; returns null when none matches.
    /// </summary>
    private Texture GetAttributeIcon(int battleAttribute) {
        string name = BattleAttributeUtil.GetIconName(battleAttribute);
        for (int ii = 0, max = attributeIcons.Length; ii < max; ++ii) {
            Texture tex = attributeIcons[ii];

            if (tex.name == name)
                return tex;
        }
        return null;
    }

    /// <summary>
    /// 按键: 返回
    /// </summary>
    private void ClickBtnExitMainPage(GameObject go) {
        // Sets the load-save flag before loading the Play scene, then removes this panel.
        HandleLoadScene.bLoadSave = true;
        LoadSceneManager.Instance.LoadSceneByName("Play");
        GameUIControl.Instance.DeletePanel(this.gameObject);
    }

    /// <summary>
    /// 按键: 创建房间
    /// </summary>
    private void ClickBtnMakeRoom(GameObject go) {
        // Checks run in a fixed order, so only the first failure is reported: pokemon count, then
        // level, then all-HP-empty.
        RoomMgr rMgr = RoomMgr.Instance;
        UIConfirmationBox box = UIConfirmationBox.Instance;
        GameData gd = DataManager.I.currData;

        if (!IsNumEnough()) {
            box.Show(Localization.Get(NumNotEnoughToCreateRoom));
            return;
        }

        if (!IsLvEnough()) {
            box.Show(Localization.Get(LvNotEnoughToCreateRoom));
            return;
        }

        if (gd.IsAllHealthEmpty()) {
            box.Show(Localization.Get(HpNotEnoughToCreateRoom));
            return;
        }

        // Runs only after the player confirms creation; cancelling passes null and does nothing.
        System.Action yes = delegate () {
            // Timeout path: hides the wait page and offers a retry, which re-enters
            // ClickBtnMakeRoom and so repeats every check and the confirmation box.
            System.Action askForRetry = delegate() {
                SetCurrPage(Page.Wait, false);
                box.Show(
                    Localization.Get(AskForRetryCreateRoom),
                    Localization.Get(YES), Localization.Get(NO),
                    delegate() {    // yes
                        ClickBtnMakeRoom(btnMakeRoom);
                    },
                    delegate() {    // no
                        SetCurrPage(Page.Main);
                    }
                    );
            };

            // Counts down from 30, updating the tips once a second, and calls askForRetry after
            // about 30 seconds if no answer has stopped it.
            StartCoroutine(TipsCounter(Localization.Get(CreatingRoomTipsFormat), 30, askForRetry));
            SetCurrPage(Page.Wait);

            // StopAllCoroutines cancels the countdown so a late timeout cannot fire a retry box
            // over the opened room.
            System.Action<bool> openThePanelOrAskForRetry = delegate(bool success) {
                StopAllCoroutines();

                if (success) OpenRoomPanel();
                else askForRetry();
            };

            rMgr.CreateRoom(gd.playerName, openThePanelOrAskForRetry);
        };

        box.Show(Localization.Get(AskForCreateRoom), Localization.Get(AcceptIt), Localization.Get(CancelIt), yes, null);
    }

    /// <summary>
    /// 判断是否到达等级要求
    /// </summary>
    private bool IsLvEnough() {
        // True if any bag pokemon is level 30 or higher; an empty bag gives false.
        List<PokemonData> pkms = DataManager.I.currData.GetPokemons();
        for (int i = 0, max = pkms.Count; i < max; ++i) {
            if (pkms[i].lv >= 30) return true;
        }
        return false;
    }

    /// <summary>
    /// 判断精灵数量是否达到要求 1只
    /// </summary>
    private bool IsNumEnough() {
        return DataManager.I.currData.GetPokemonSize() >= 1;
    }

    /// <summary>
    /// Shows format with the remaining count, e.g. count 3 shows 3, 2, 1 at one-second steps, then
    /// calls callback; a null callback is skipped.
    /// </summary>
    private IEnumerator TipsCounter(string format, int count, System.Action callback) {
        for (int i = count; i >= 1; --i) {
            SetupWaitTips(string.Format(format, i));
            yield return new WaitForSeconds(1f);
        }

        if (callback != null) callback();
    }

    /// <summary>
    /// 设置等待界面的消息
    /// </summary>
    private void SetupWaitTips(string tips) {
        labTips.text = tips;
    }

    /// <summary>
    /// 打开房间
    /// </summary>
    private void OpenRoomPanel() {
        // Clears leftover search entries before showing the room; the exit label depends on
        // whether this machine hosts.
        CleanTabList(Tabs.RoomList);

        labExitRoom.text = Localization.Get(Network.isServer ? DeleteLanText : ExitLanText);
        SetCurrPage(Page.Room);

        // The player list is drawn once now, and after that RPCInRoom pushes updates and gift
        // offers through the two bound delegates.
        RPCInRoom rpc = RPCInRoom.Instance;
        UpdatePlayers(rpc.GetPlayerNodes());

        rpc.refreshPlayers = UpdatePlayers;
        rpc.tryReceiveGift = TryReceiveGift;
    }

    /// <summary>
    /// 根据PlayerNode信息更新UIPlayerNode
    /// </summary>
    private void UpdatePlayers(List<PlayerNode> list) {
        // Skips the update while the room page is hidden, so pushes arriving during other pages
        // are ignored.
        if (!room.activeSelf) return;

        // Reconciles child count with the player count: surplus nodes are destroyed from the end,
        // missing ones are instantiated from the prefab.
        List<UIPlayerNode> nodes = new List<UIPlayerNode>();
        nodes.AddRange(tabPlayerList.GetComponentsInChildren<UIPlayerNode>());

        int playerCount = list.Count;
        while (nodes.Count > playerCount) {
            UIPlayerNode target = nodes[nodes.Count - 1];
            nodes.Remove(target);

            GameObject.Destroy(target.gameObject);
        }
        for (int i = nodes.Count; i < playerCount; ++i) {
            NGUITools.AddChild(tabPlayerList.gameObject, prefabPlayerItem);
        }
        tabPlayerList.Reposition();

        nodes.Clear();
        // Children are fetched again so node i is filled from list[i]; state 1 is passed as the
        // node's flag.
        nodes.AddRange(tabPlayerList.GetComponentsInChildren<UIPlayerNode>());
        for (int i = 0; i < playerCount; ++i) {
            UIPlayerNode uiNode = nodes[i];
            PlayerNode node = list[i];

            uiNode.UpdatePanel(
                node.id,
                GetPlayerIcon(node.icon),
                node.nick,
                node.pkmNum,
                node.state == 1);
        }

        nodes.Clear();
        nodes = null;

        svPlayerList.ResetPosition();
        // Empties the list passed in, so callers must not reuse the list they handed over.
        list.Clear();
        list = null;

        // Title shows the current player count and RoomMgr.mode * 2 as the second value, e.g. 3
        // players with mode 2 formats 3 and 4.
        labRoomTitle.text = string.Format(
            Localization.Get(Network.isServer ? OnlineNumFormat : PlayerNumFormat),
            RPCInRoom.Instance.GetPlayerNodeSize(), RoomMgr.mode * 2
        );
    }

    /// <summary>
    /// 打开房间列表界面
    /// </summary>
    private void ClickBtnRoomList(GameObject go) {
        // Joining uses the same three checks and order as creating, with the join-specific
        // messages.
        UIConfirmationBox box = UIConfirmationBox.Instance;

        if (!IsNumEnough()) {
            box.Show(Localization.Get(NumNotEnoughToJoinRoom));
            return;
        }

        if (!IsLvEnough()) {
            box.Show(Localization.Get(LvNotEnoughToJoinRoom));
            return;
        }

        GameData gd = DataManager.I.currData;
        if (gd.IsAllHealthEmpty()) {
            box.Show(Localization.Get(HpNotEnoughToJoinRoom));
            return;
        }

        RoomMgr.Instance.CleanRooms();
        OpenRoomListPanel();
    }

    private void OpenRoomListPanel() {
        // 只允许搜索一个房间
        StopAllCoroutines();
        SetCurrPage(Page.Search);

        StartCoroutine(SearchRoomLoop());
    }

    /// <summary>
    /// Starts a search, then refreshes the list 10 times at 0.8-second steps, so a new search
    /// starts about every 8 seconds until coroutines are stopped.
    /// </summary>
    private IEnumerator SearchRoomLoop() {
        while (true) {
            RoomMgr.Instance.SearchRooms();
            for (int i = 0; i < 10; ++i) {
                UpdateRoomList();
                yield return new WaitForSeconds(0.8f);
            }
            Debug.LogWarning("[Info] 再次搜索房間");
        }
    }

    /// <summary>
    /// 搜索到的房间列表信息产生UISearchNode
    /// </summary>
    private void UpdateRoomList() {
        // Skips the refresh while the list page is hidden and only logs a warning.
        if (!roomList.activeSelf) {
            Debug.LogWarning("[Error] 在隱藏物體獲取組件將會引起不可預測的結果");
            return;
        }

        List<CacheRoom> rooms = RoomMgr.Instance.GetRooms();
        List<UISearchNode> nodes = new List<UISearchNode>();
        nodes.AddRange(tabRoomList.GetComponentsInChildren<UISearchNode>());

        // Same reconcile as UpdatePlayers: trim or add prefab children until there is one node per
        // cached room.
        int roomCount = rooms.Count;
        while (nodes.Count > roomCount) {
            UISearchNode node = nodes[nodes.Count - 1];
            nodes.Remove(node);
            GameObject.Destroy(node.gameObject);
        }
        for (int i = nodes.Count; i < roomCount; ++i) {
            NGUITools.AddChild(tabRoomList.gameObject, prefabRoomItem);
        }
        tabRoomList.Reposition();

        nodes.Clear();
        nodes.AddRange(tabRoomList.GetComponentsInChildren<UISearchNode>());

        for (int i = 0; i < roomCount; ++i) {
            UISearchNode node = nodes[i];
            CacheRoom room = rooms[i];

            // Icon comes from the part of extraMsg before the first '+', e.g. "1+x" gives 1 and
            // the boy icon; an empty or unparsable value keeps 0, which GetPlayerIcon turns into
            // the girl icon.
            int icon = 0;
            if (!string.IsNullOrEmpty(room.extraMsg)) {
                string[] roomExtraMsg = room.extraMsg.Split('+');
                try {
                    icon = System.Convert.ToInt32(roomExtraMsg[0]);
                } catch (System.Exception ex) {
                    Debug.LogWarning("[Error] 讀取房間圖標失敗, extraMsg:[" + room.extraMsg + "]");
                    Debug.LogWarning(ex.ToString());
                }
            } else {
                Debug.LogWarning("[Error] 讀取房間圖標失敗, extraMsg == string.Empty");
            }
            
            // The room is marked full when currNum equals maxNum.
            node.UpdatePanel(
                GetPlayerIcon(icon),
                string.Format("{0}（{1}/{2}）", room.roomName, room.currNum, room.maxNum),
                room.currNum == room.maxNum);
        }

        nodes.Clear();
        nodes = null;

        svRoomList.ResetPosition();
        // Clears the list GetRooms returned.
        rooms.Clear();
        rooms = null;
    }

    /// <summary>
    /// 按键: 退出房间列表
    /// </summary>
    private void ClickBtnExitRoomList(GameObject go) {
        // Stops the search loop and the UDP search before clearing cached rooms, so a pending
        // refresh cannot repopulate the list.
        StopAllCoroutines();
        UDPSearch.Instance.CloseSearch();
        RoomMgr.Instance.CleanRooms();
        CleanTabList(Tabs.RoomList);

        SetCurrPage(Page.Main);
    }

    /// <summary>
    /// 按键: 进入某一个房间
    /// </summary>
    public void TryToJoinRoom(UISearchNode ui) {
        // Stops the search loop so the list does not change while joining.
        StopAllCoroutines();

        RoomMgr rMgr = RoomMgr.Instance;
        UIConfirmationBox box = UIConfirmationBox.Instance;
        // Index of the clicked node among the list's children, matching the order UpdateRoomList
        // used to fill them from the cached rooms.
        int idx = GetRoomIndex(ui);

        // When CheckRoomVersion rejects the room, the cache is cleared and the error box restarts
        // the search page once dismissed.
        if (!rMgr.CheckRoomVersion(idx)) {
            rMgr.CleanRooms();
            CleanTabList(Tabs.RoomList);
            box.Show(Localization.Get(EnterRoomFailed), OpenRoomListPanel);
            return;
        }

        SetupWaitTips(Localization.Get("k5004"));
        SetCurrPage(Page.Wait);

        // UDP search is closed on either outcome; a failure clears the cache and returns to
        // searching after the error box.
        System.Action<bool> openThePanelOrShowErr = delegate (bool success) {
            UDPSearch.Instance.CloseSearch();

            if (success) OpenRoomPanel();
            else {
                SetPageState(Page.Wait, false);
                rMgr.CleanRooms();
                CleanTabList(Tabs.RoomList);
                box.Show(Localization.Get(EnterRoomFailed), OpenRoomListPanel);
            }
        };

        // Third callback to EnterRoom; it resets to the main page and then shows a message.
        System.Action forceToMainPage = delegate() {
            ForceToMainPage();
            box.Show(Localization.Get("k5005"));
        };

        rMgr.EnterRoom(idx, openThePanelOrShowErr, forceToMainPage);
    }

    /// <summary>
    /// 强制跳转到主页面，并清除所有的子页面
    /// </summary>
    public void ForceToMainPage() {
        // Reactivates the root first, since CleanAndHide may have hidden it.
        if (!root.activeSelf) {
            root.SetActive(true);
        }

        StopAllCoroutines();

        CleanTabList(Tabs.ItemList);
        CleanTabList(Tabs.PkmList);
        CleanTabList(Tabs.PlayerList);
        CleanTabList(Tabs.RoomList);

        SetCurrPage(Page.Main);
    }

    /// <summary>
    /// 按键: 退出房间,如果是room是server,那么删除房间
    /// </summary>
    private void ClickBtnExitRoom(GameObject go) {
        // Lets RoomMgr leave the room before the UI clears the player list and returns to the main
        // page.
        RoomMgr.Instance.ExitRoom();

        CleanTabList(Tabs.PlayerList);
        SetCurrPage(Page.Main);
    }

    /// <summary>
    /// 按键: 查看对方
    /// </summary>
    public void LookUpPlayer(UIPlayerNode ui) {
        LookUpPlayer(ui.id);
    }

    /// <summary>
    /// 查看对方的背包
    /// </summary>
    /// <param name="id">对方</param>
    private void LookUpPlayer(NetworkPlayer id) {
        RPCInRoom rpc = RPCInRoom.Instance;
        UIConfirmationBox box = UIConfirmationBox.Instance;

        // When the target is no longer in the room, the player list is redrawn after the message
        // is dismissed.
        if (!rpc.HasPlayerNode(id)) {
            box.Show(Localization.Get(TargetExitedRoom), delegate() {
                UpdatePlayers(rpc.GetPlayerNodes());
            });
            return;
        }

        // Unbinds live refresh and locks the room state while the bag is fetched; openRoomPanel
        // undoes both on failure.
        RoomMgr rMgr = RoomMgr.Instance;
        rpc.refreshPlayers = null;
        rMgr.SetState(RoomState.Lock, true);

        System.Action openRoomPanel = delegate() {
            UpdatePlayers(rpc.GetPlayerNodes());
            rpc.refreshPlayers = UpdatePlayers;
            rMgr.SetState(RoomState.Idle, true);
        };

        System.Action<bool, List<PkmNode>> openOrErr =
            delegate(bool success, List<PkmNode> data) {
                if (success) {
                    CleanTabList(Tabs.PlayerList);
                    OpenPkmListPanel(id, data, false);
                } else {
                    box.Show(Localization.Get(LookUpFailed), openRoomPanel);
                }
        };

        // Looking at one's own bag uses the local nodes and needs no network round trip.
        if (id == Network.player) {
            openOrErr(true, rpc.GetThisPkmNodes());
            return;
        }

        rpc.TryGetPkmNodes(id, openOrErr);
    }

    /// <summary>
    /// 创建背包
    /// </summary>
    /// <param name="id">房间里的人</param>
    /// <param name="pkms">要创建的背包</param>
    /// <param name="giftSelect">是否是礼物选择</param>
    private void OpenPkmListPanel(NetworkPlayer id, List<PkmNode> pkms, bool giftSelect) {
        // Icon, attribute and name lists are built from the database entry of each pokemon id; ids
        // with no database entry are skipped.
        SetCurrPage(Page.LookUp);

        int len = pkms.Count;
        List<string> icons = new List<string>();
        List<int> attributes = new List<int>();
        List<string> names = new List<string>();

        for (int i = 0; i < len; ++i) {
            PokemonDataInDB pdb = PokemonMgr.Instance.GetPokemonDataInDB(pkms[i].id);
            if (pdb == null) continue;

            icons.Add(pdb.icon);
            attributes.Add(pdb.battleAttribute);
            names.Add(pdb.GetName());
        }

        // The title is the self-view text for one's own bag, otherwise formatted with the owner's
        // nick; if that player is gone, the old title remains.
        bool lookUpSelf = id == Network.player;
        if (lookUpSelf) {
            labLookUpTitle.text = Localization.Get(LookUpTile);
        } else {
            PlayerNode node = RPCInRoom.Instance.GetPlayerNode(id);
            if (node != null) {
                labLookUpTitle.text = string.Format(Localization.Get(LookUpTileFormat), node.nick);
            }
        }

        TextureMgr tMgr = TextureMgr.Instance;
        // Runs after the icons finish loading, then reconciles and fills the pkm nodes the same
        // way as the other lists.
        System.Action createPkmPaneel = delegate () {
            List<UIPkmNode> _nodes = new List<UIPkmNode>();
            _nodes.AddRange(tabPkmList.GetComponentsInChildren<UIPkmNode>());

            while (_nodes.Count > len) {
                UIPkmNode target = _nodes[_nodes.Count - 1];
                _nodes.Remove(target);

                GameObject.Destroy(target.gameObject);
            }
            for (int i = _nodes.Count; i < len; ++i) {
                NGUITools.AddChild(tabPkmList.gameObject, prefabPkmItem);
            }
            tabPkmList.Reposition();

            _nodes.Clear();
            _nodes.AddRange(tabPkmList.GetComponentsInChildren<UIPkmNode>());
            for (int i = 0; i < len; ++i) {
                UIPkmNode node = _nodes[i];
                PkmNode data = pkms[i];

                Texture icon = tMgr.Get2(icons[i], TexGroupId);
                Texture battleAttribute = GetAttributeIcon(attributes[i]);

                // Own bag outside gift mode sets the first flag, own bag in gift mode sets the
                // second, and another player's bag sets neither.
                node.UpdatePanel(
                    icon, i + 1, names[i],
                    data.curLv, data.curHp, data.maxHp,
                    battleAttribute,
                    lookUpSelf && !giftSelect, giftSelect && lookUpSelf);
            }

            _nodes.Clear();
            _nodes = null;

            svPkmList.ResetPosition();
        };

        tMgr.LoadUncompressed(icons, TexGroupId, createPkmPaneel);
    }

    /// <summary>
    /// 按键: 离开背包查看界面
    /// </summary>
    private void ClickBtnExitLookUp(GameObject go) {
        // Leaving the bag view returns the room to Idle and rebuilds the room page, which rebinds
        // live refresh.
        CleanTabList(Tabs.PkmList);

        RoomMgr.Instance.SetState(RoomState.Idle, true);
        OpenRoomPanel();
    }

    /// <summary>
    /// 选择需要恢复HP跟PP的精灵
    /// </summary>
    public void ResetPkmHpAndPP(UIPkmNode ui) {
        // Position of the clicked node among bag nodes, used directly as the bag index in the
        // player's own data.
        int idx = GetPkmIndex(ui);

        GameData gd = DataManager.I.currData;
        useItemTarget = gd.GetPokemon(idx);
        if (useItemTarget == null) {
            Debug.LogWarning("[Error] 不是背包裏的精靈？");
            return;
        }

        UIConfirmationBox box = UIConfirmationBox.Instance;
        if (useItemTarget.IsFullHpAndPP()) {
            box.Show(Localization.Get(AlreadyFullHPAndPPTips));
            return;
        }

        // With no HP or PP items owned, the player is offered the shop; accepting loads the mall,
        // then shows the money panel, loading it only if no instance exists.
        List<ItemData> items = gd.GetItems(gd.GetHPAndPPItemIds());
        if (items.Count == 0) {
            System.Action yes = delegate() {
                GameUIControl.Instance.LoadUINP(GameUIType.panel_Mall, delegate(GameObject ggg) {
                    if (UISingleton<Panel_Money>.Instance == null) /*錢*/ {
                        GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_Money, delegate(GameObject gu) {
                            Panel_Money things = gu.GetComponent<Panel_Money>();
                            if (things != null) {
                                things.Show();
                            }
                        });
                    } else {
                        UISingleton<Panel_Money>.Instance.Show();
                    }
                });
            };

            box.Show(Localization.Get(GoToShopTips), Localization.Get(AcceptGoToShop), Localization.Get(CancelIt), yes, null);
            return;
        }

        // 打开道具选择器
        CleanTabList(Tabs.PkmList);
        SetCurrPage(Page.UseItem);

        // Collects each distinct non-empty item icon so every texture is requested once.
        List<string> icons = new List<string>();
        for (int i = 0, max = items.Count; i < max; ++i) {
            string icon = items[i].Get().database.icon;

            if (!icons.Contains(icon) && !string.IsNullOrEmpty(icon)) {
                icons.Add(icon);
            }
        }

        TextureMgr tMgr = TextureMgr.Instance;
        // Runs after the icons load; each item node gets the item's hashId, which UseItem later
        // reads back as the item id.
        System.Action createItemPaneel = delegate () {
            List<UIItemNode> _nodes = new List<UIItemNode>();
            _nodes.AddRange(tabItemList.GetComponentsInChildren<UIItemNode>());

            int itemCount = items.Count;
            while (_nodes.Count > itemCount) {
                UIItemNode target = _nodes[_nodes.Count - 1];
                _nodes.Remove(target);

                GameObject.Destroy(target.gameObject);
            }
            for (int i = _nodes.Count; i < itemCount; ++i) {
                NGUITools.AddChild(tabItemList.gameObject, prefabItem);
            }
            tabItemList.Reposition();

            _nodes.Clear();
            _nodes.AddRange(tabItemList.GetComponentsInChildren<UIItemNode>());
            for (int i = 0; i < itemCount; ++i) {
                UIItemNode node = _nodes[i];
                ItemData data = items[i];
                Item final = data.Get();

                node.UpdatePanel(data.hashId, tMgr.Get2(final.database.icon, TexGroupId), final.GetName(), data.amount, final.GetDesc());
            }

            _nodes.Clear();
            _nodes = null;

            svItemList.ResetPosition();
            items.Clear();
            items = null;
        };

        tMgr.LoadUncompressed(icons, TexGroupId, createItemPaneel);
    }

    /// <summary>
    /// 使用道具
    /// </summary>
    /// <param name="ui"></param>
    public void UseItem(UIItemNode ui) {
        // HP medicine is tried first, then PP medicine; any other item type counts as failure and
        // nothing is changed.
        Item item = ItemMgr.Instance.GetItem(ui.id);

        bool usefine = true;
        HPMedicine hpItem = item as HPMedicine;
        if (hpItem != null) {
            useItemTarget.ChangeHP(hpItem.GetHPUpPer());
        } else {
            PPMedicine ppItem = item as PPMedicine;
            if (ppItem != null) {
                useItemTarget.ChangePP(ppItem.GetPPUpPer());
            } else {
                usefine = false;
            }
        }


        UIConfirmationBox box = UIConfirmationBox.Instance;
        // On success one unit is removed from the item count and the own bag view is reopened to
        // show the new HP or PP.
        if (usefine) {
            DataManager.I.currData.UpdateItemAmount(ui.id, -1);
            
            CleanTabList(Tabs.ItemList);

            LookUpPlayer(Network.player);
            box.Show(Localization.Get(UseItemOk));
        } else {
            box.Show(Localization.Get(UseItemFailed));
        }
    }

    /// <summary>
    /// 按键: 离开使用回复道具的界面
    /// </summary>
    private void ClickBtnExitUseItem(GameObject go) {
        // The load mask stays up until saving finishes, then the own bag is shown again.
        GameUIControl.Instance.ShowLoadMask(true);

        System.Action onSaved = delegate() {
            CleanTabList(Tabs.ItemList);

            LookUpPlayer(Network.player);
            GameUIControl.Instance.ShowLoadMask(false);
        };

        DataManager.I.TrySaveGameData(onSaved);
    }

    /// <summary>
    /// 选择精灵发送礼物
    /// </summary>
    public void OpenSendGiftPanel(UIPlayerNode ui) {
        UIConfirmationBox box = UIConfirmationBox.Instance;
        RoomMgr rMgr = RoomMgr.Instance;
        RPCInRoom rpc = RPCInRoom.Instance;

        // Stored before the checks so SendPkmGift knows the recipient; the room switches to
        // SendGift state at once and each failure path sets it back to Idle.
        sendGiftTarget = ui.id;

        rMgr.SetState(RoomState.SendGift, true);
        System.Action openRoomPanel = delegate() {
            UpdatePlayers(rpc.GetPlayerNodes());
            rMgr.SetState(RoomState.Idle, true);
        };

        PlayerNode pn = rpc.GetPlayerNode(sendGiftTarget);
        if(pn == null) {
            box.Show(
                Localization.Get(TargetExitedRoom),
                openRoomPanel
                );
            return;
        }

        // A gift needs at least two pokemon in the sender's bag.
        if(DataManager.I.currData.GetPokemonSize() < 2) {
            box.Show(
                Localization.Get(PkmNumNotEnough),
                openRoomPanel
                );
            return;
        }

        // Both the recipient's get5014 value must be non-zero and the sender's achievement 5014
        // must be obtained.
        if(pn.get5014 == 0 || !AchievementTool.Instance.GetAchiDataByID(5014).isGet) {
            box.Show(
                Localization.Get("k900045"),
                openRoomPanel
                );
            return;
        }

        // Live refresh is unbound only after all checks pass, then the own bag opens in
        // gift-select mode.
        rpc.refreshPlayers = null;

        CleanTabList(Tabs.PlayerList);
        OpenPkmListPanel(Network.player, rpc.GetThisPkmNodes(), true);
    }

    public void SendPkmGift(UIPkmNode ui) {
        int idx = GetPkmIndex(ui);
        RoomMgr rMgr = RoomMgr.Instance;
        UIConfirmationBox box = UIConfirmationBox.Instance;

        // Rejects a node index outside the bag, including -1 for a node not found.
        if (idx < 0 || idx >= DataManager.I.currData.GetPokemonSize()) {
            box.Show("[Error] 贈送精靈失敗, Out of range");
            return;
        }

        System.Action backToRoom = delegate() {
            rMgr.SetState(RoomState.Idle, true);
            OpenRoomPanel();
        };

        // Hides the wait page and shows either the success text or the error string passed back,
        // then returns to the room in Idle state.
        System.Action<bool, string> sendGiftEnd = delegate (bool success, string error) {
            SetPageState(Page.Wait, false);
            box.Show(success ? Localization.Get(SendGiftOk) : error, backToRoom);
        };

        System.Action start = delegate() {
            CleanTabList(Tabs.PkmList);

            SetupWaitTips(Localization.Get(SendingGift) + Localization.Get("k5006"));
            SetCurrPage(Page.Wait);

            RPCInRoom.Instance.TrySendGiftToOtherPlayer(sendGiftTarget, idx, sendGiftEnd);
        };

        box.Show(
            Localization.Get(AskForSendGift),
            Localization.Get(AcceptIt), Localization.Get(CancelIt),
            start, null
            );
    }

    /// <summary>
    /// Called through RPCInRoom when another player offers a pokemon. It records the room state and
    /// current page, locks the room, and unbinds live refresh if it was Idle, then restores all of
    /// that when the flow ends.
    /// </summary>
    private void TryReceiveGift(NetworkPlayer other, PokemonData pkm) {
        RPCInRoom rpc = RPCInRoom.Instance;
        UIConfirmationBox box = UIConfirmationBox.Instance;

        PokemonDataInDB pkm_db = pkm.GetDatabase();
        PlayerNode otherP = rpc.GetPlayerNode(other);

        // 記錄原本狀態
        int prevState = RoomMgr.state;
        Page pPage = currPage;

        RoomMgr rMgr = RoomMgr.Instance;
        if (prevState == RoomState.Idle) {
            rpc.refreshPlayers = null;
        }
        rMgr.SetState(RoomState.Lock, true);

        // 根據找到對方決定是否還原之前狀態
        System.Action backToPrevPage = delegate() {
            // 根據在此房間與否決定是否要還原房間列表
            SetCurrPage(pPage, true);
            rMgr.SetState(prevState, true);

            if (prevState == RoomState.Idle) {
                UpdatePlayers(rpc.GetPlayerNodes());
                rpc.refreshPlayers = UpdatePlayers;
            }
        };

        // 接受對方
        System.Action yes = delegate () {
            // The sender is looked up again because they may have left while the box was open; if
            // so, the error box is shown one frame later.
            otherP = rpc.GetPlayerNode(other);
            if (otherP == null) {
                System.Action forceError = delegate () {
                    box.Show(Localization.Get("k5007"), delegate () {
                        backToPrevPage();
                    });
                };
                LogicHelper.WaitOneFrame(forceError);
                return;
            }

            SetupWaitTips(Localization.Get("k5008"));
            SetCurrPage(Page.Wait, true);

            System.Action success = delegate () {
                otherP = rpc.GetPlayerNode(other);
                if (otherP == null) {
                    // 因為多半都是前置玩家掉了
                    box.Show(Localization.Get("k5007"), backToPrevPage);
                    return;
                }

                System.Action<GameObject> lodF = delegate (GameObject g) {
                    g.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, pkm, backToPrevPage, true);
                };

                System.Action f = delegate () {
                    GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, lodF);
                };
                // Confirms receipt over RPC; its callback opens the captured-pokemon panel, which
                // returns to the previous page when closed.
                rpc.TryReceiveGiftSuccess(other, pkm, f);
            };
            // Waits a random 1 to 2 seconds on the wait page before completing, then checks the
            // sender is still present.
            LogicHelper.WaitForSeconds(success, Random.Range(1f, 2f));
        };

        // 拒绝对方
        System.Action no = delegate () {
            // Declining always restores the previous page; the refusal is sent only if the sender
            // is still in the room, otherwise the list is redrawn.
            otherP = rpc.GetPlayerNode(other);

            backToPrevPage();
            if (otherP == null) {
                // 因為多半都是前置玩家掉了
                UpdatePlayers(rpc.GetPlayerNodes());
                Debug.LogWarning(Localization.Get("k5007"));
            } else {
                rpc.TryReceiveGiftFailed(other);
            }
        };

        box.Show(
            string.Format(Localization.Get("k5009"), otherP.nick, pkm_db.GetName()), 
            Localization.Get("k5010"), Localization.Get("k5011"), 
            yes, no); 
    }

    /// <summary>
    /// 按键: 准备进入战斗
    /// </summary>
    public void ReadyForBattle() {
        RoomMgr rMgr = RoomMgr.Instance;
        RPCInRoom rpc = RPCInRoom.Instance;
        UIConfirmationBox box = UIConfirmationBox.Instance;

        string errTips;
        // CanReadyForBattle supplies the message shown when readying is refused.
        if (!rpc.CanReadyForBattle(out errTips)) {
            box.Show(errTips);
            return;
        }

        // Enters Ready, unbinds live refresh and clears the player list, then shows the wait page.
        rMgr.SetState(RoomState.Ready, true);
        SetupWaitTips(Localization.Get("k5012"));

        UIEventListener ui = UIEventListener.Get(this.shade);
        rpc.refreshPlayers = null;
        CleanTabList(Tabs.PlayerList);

        // A click on the shade cancels readying: back to the room page, live refresh rebound,
        // state Idle, and the handler removes itself so it fires once.
        ui.onClick = delegate(GameObject go) {
            SetCurrPage(Page.Room);
            UpdatePlayers(rpc.GetPlayerNodes());

            rpc.refreshPlayers = UpdatePlayers;
            rMgr.SetState(RoomState.Idle, true);
            ui.onClick = null;
        };
        SetCurrPage(Page.Wait, true);
    }

    public void StartBattle() {
        RPCInRoom rpc = RPCInRoom.Instance;
        // Only a failure reaches this callback, which shows the error string.
        rpc.TryStartBattleOnServer(delegate(string error) {
            UIConfirmationBox.Instance.Show(error);
        });
    }

    /// <summary>
    /// Unbinds both room callbacks, notifies RPCInRoom, sets the Battle state, empties every list
    /// and hides the whole screen; ReopenRoomPanel shows it again and rebinds through
    /// OpenRoomPanel.
    /// </summary>
    public void CleanAndHide() {
        RPCInRoom rpc = RPCInRoom.Instance;
        rpc.refreshPlayers = null;
        rpc.tryReceiveGift = null;
        rpc.AllPlayersInBattle();

        RoomMgr rMgr = RoomMgr.Instance;
        rMgr.CleanRooms();
        rMgr.SetState(RoomState.Battle, false);

        CleanTabList(Tabs.ItemList);
        CleanTabList(Tabs.PkmList);
        CleanTabList(Tabs.PlayerList);
        CleanTabList(Tabs.RoomList);

        root.SetActive(false);
    }

    public void ReopenRoomPanel() {
        root.SetActive(true);

        OpenRoomPanel();
    }

    /// <summary>
    /// Type 0 picks the girl icon and every other value the boy icon.
    /// </summary>
    private Texture GetPlayerIcon(int type) {
        return TextureMgr.Instance.Get2((type == 0 ? GirlIcon : BoyIcon), TexGroupId);
    }

    /// <summary>
    /// 获得房间在List中的下标
    /// </summary>
    private int GetRoomIndex(UISearchNode ui) {
        // Returns -1 if the node is not a child of the room table.
        List<UISearchNode> list = new List<UISearchNode>();
        list.AddRange(tabRoomList.GetComponentsInChildren<UISearchNode>());

        return list.IndexOf(ui);
    }

    /// <summary>
    /// Bag index is the node's position under the pkm table, or -1 if absent.
    /// </summary>
    private int GetPkmIndex(UIPkmNode ui) {
        List<UIPkmNode> list = new List<UIPkmNode>();
        list.AddRange(tabPkmList.GetComponentsInChildren<UIPkmNode>());

        return list.IndexOf(ui);
    }
}
