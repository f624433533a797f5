/*
 * Runs the fight club selection panel. Awake wires the buttons and unlocks the level buttons up to
 * FightClub.maxLayer, and Start hooks MyHttpHandler and begins a network time check. The fetched
 * timestamp is compared by day with the saved FightClubTime: a new day resets the daily count and
 * progress, and the same day with an unfinished run offers to resume or forfeit it. Level buttons
 * call ClickLvBtn, which shows a tip priced by FightClubCount; once it is confirmed, InfightClub
 * builds today's NPC list and enters the fight club. Callbacks only set the connectOBJActive and
 * refreshBtnActive flags, and the SetActiveOne coroutine applies them to the scene each frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIFightClub : UISingleton<UIFightClub>
{
    /// <summary>
    /// NPCs picked for today by InfightClub; this same list object is then stored as
    /// curData.FightClub.npcList.
    /// </summary>
    public List<NPCLoadData> npcList = new List<NPCLoadData>();
    [SerializeField]
    private UILabel netLabel;
    [SerializeField]
    private GameObject refreshBtn;
    [SerializeField]
    private GameObject closeConnectOBJ;

    [SerializeField]
    private GameObject btnBack;
    [SerializeField]
    private UILabel labHighest;
    [SerializeField]
    private GameObject btnExchange;
    [SerializeField]
    private GameObject cdTip;
    [SerializeField]
    private UILabel cdTimeLabel;
    [SerializeField]
    private TweenScale cdTimeTS;
    [SerializeField]
    private GameObject cdTimeOBJ;
    [SerializeField]
    private GameObject reStart;

    /// <summary>
    /// Level chosen on a level button; ClickLvBtn writes it at once for a free attempt and only
    /// after payment for a paid one, and InfightClub copies it into FightClub.inLV.
    /// </summary>
    private int num;//区域
    /// <summary>
    /// Gold price of the current paid attempt, set in ClickLvBtn and read when the tip is clicked.
    /// </summary>
    private int i = 1;
    /// <summary>
    /// Timestamp digits from the network; GetURL3 pads them with zeros before they are saved.
    /// </summary>
    private string netTimeStr = string.Empty;
    /// <summary>
    /// Picks which saved time GetURL3 compares against and how many zeros pad the network value;
    /// GetTime1 sets it to 1.
    /// </summary>
    private int curUseTime=1;

    /// <summary>
    /// GetURL3 sets this to true once a time arrives, which ends the AddWaitTime loop.
    /// </summary>
    private bool isNet = false;

    public static bool OpenUIfight = false;

    /// <summary>
    /// Seconds left on the cooldown; ProcessTime counts it down, and ShowCDTip and TipClick price
    /// it.
    /// </summary>
    private int totalSeconds;
    /// <summary>
    /// Layer passed to TimeSpaceMgr.GetCD; the value 31 makes TipClick enter the god room instead
    /// of the fight club.
    /// </summary>
    private int uiLayer;

    [SerializeField]
    private GameObject connectOBJ;
    /// <summary>
    /// Wanted visibility of connectOBJ; callbacks set it and SetActiveOne applies it.
    /// </summary>
    private bool connectOBJActive = true;
    private GameData curData;
    [SerializeField]
    private UILabel tipLabel;
    [SerializeField]
    private GameObject tipClick;
    [SerializeField]
    private GameObject closeTip;

    #region UIBase
    void Awake()
    {
        UIEventListener.Get(btnBack).onClick = ClickBtnBack;
        UIEventListener.Get(closeConnectOBJ).onClick = ClickBtnBack;
        UIEventListener.Get(btnExchange).onClick = ClickBtnExchange;
        UIEventListener.Get(closeTip).onClick = this.TipClose;
        // The tip stays hidden until a level button opens it.
        cdTip.gameObject.SetActive(false);
        OpenUIfight = true;
        curData = DataManager.I.currData;

        // The highest-level label is formatted with a fixed 5, not with maxLayer.
        int MaxTotal = 5;
        labHighest.text = string.Format(Localization.Get("k5041"), MaxTotal);

        var lvBtns = GetComponentsInChildren<UIFightClubLvBtn>();
        for (int i = 0, imax = lvBtns.Length; i < imax; i++)
        {
            // Button index i shows level i+1 and is locked when maxLayer is below that level; with
            // maxLayer 2, buttons 1 and 2 are open and the rest are locked.
            int num = i + 1;
            lvBtns[i].UpdatePanel(num, curData.FightClub.maxLayer < num);
        }
    }

    void Start()
    {
        // The handler is initialised before its result callback is replaced, and only then does
        // the time check start.
        MyHttpHandler.GetInstance.init();
        MyHttpHandler.GetInstance.httpRecMsg = this.HtttpResult;
        CDTime();
    }


    /// <summary>
    /// Logs the raw HTTP response and passes it to a new PokemonAreaSettings through GetStampTime.
    /// </summary>
    private void HtttpResult(string result)
    {
        Debug.Log("result22=" + result);
        PokemonAreaSettings pas = new PokemonAreaSettings();
        pas.GetStampTime(result);
    }

    /// <summary>
    /// Closes this panel and hands control back through GameUIControl.AllowControl.
    /// </summary>
    private void ClickBtnBack(GameObject go)
    {
        GameUIControl.Instance.DeletePanel(GameUIType.pnl_fightClub);
        GameUIControl.Instance.AllowControl();
    }

    /// <summary>
    /// Opens the exchange panel without a mask and deletes this panel right after the load request;
    /// the load callback shows the money bar and calls Show2.
    /// </summary>
    private void ClickBtnExchange(GameObject go)
    {
        GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_FC_Exchange,
            (go1)=> 
            {
                UISingleton<Panel_Money>.Instance.Show(true, 0);
                go1.GetComponent<Panel_FC_Exchange>().Show2();
            });
        GameUIControl.Instance.DeletePanel(GameUIType.pnl_fightClub);
        GameUIControl.Instance.AllowControl();
    }

    /// <summary>
    /// After confirmation, charges 500 gold and replaces the saved NPC list and battle states with
    /// empty lists; the cancel action does nothing.
    /// </summary>
    private void ReStart(GameObject go)
    {
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1827"), ()=> 
        {
            curData.ChangeGold(-500);
            curData.FightClub.npcList = new List<NPCLoadData>();
            curData.FightClub.npcBattleState = new List<NPCBattleState>();
        }, () => { });
    }

    /// <summary>
    /// Checked before any run starts: a MapManager.date of -1 fires HttpGetRequest_fix, shows a
    /// message and returns false; any other date returns true.
    /// </summary>
    private bool isContinue()
    {
        if (MapManager.Instance.date == -1)
        {
            MyHttpHandler.GetInstance.HttpGetRequest_fix();
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k900024"), null);
            return false;
        }
        return true;
    }
    #endregion

    #region 点击挑战任意难度按钮
    /// <summary>
    /// With FightClubCount up to 3 the attempt is free. Above that it costs (FightClubCount - 3) *
    /// 1000 gold, capped at 5000: a count of 5 costs 2000, and a count of 9 gives 6000, which is
    /// capped to 5000.
    /// </summary>
    public void ClickLvBtn(UIFightClubLvBtn ui)
    {
        if (!isContinue()) return;
        if (curData.FightClubCount <= 3)
        {
            cdTip.SetActive(true);
            tipLabel.text = Localization.Get("k1824");
            num = ui.num;
            // The tip's click handler is replaced on each press, so it always enters with the
            // level chosen last.
            UIEventListener.Get(tipClick).onClick = InfightClub;
        }
        else
        {
            cdTip.SetActive(true);

            if ((curData.FightClubCount - 3) * 1000 > 5000)
            {
                i = 5000;
                tipLabel.text = string.Format(Localization.Get("k1825"), 5000);
            }
            else {
                tipLabel.text = string.Format(Localization.Get("k1825"), (curData.FightClubCount - 3) * 1000);
                i = (curData.FightClubCount - 3) * 1000;
            }
            // Gold is checked and taken only when the tip is clicked, and num is set only after
            // payment; without enough gold a message box appears, and its confirm closes the tip.
            UIEventListener.Get(tipClick).onClick = delegate (GameObject go)
            {
                if (curData.GetGold() >= i)
                {
                    curData.ChangeGold(-i);
                    num = ui.num;
                    InfightClub(go);
                }else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k4005"), () => { TipClose(null); });
                }
            };
        }
    }

    /// <summary>
    /// Marks the club as in fight, asks FightClubDataMgr for its NPC keys and reads the first six,
    /// so GetNpcNamekey must return at least six.
    /// </summary>
    public void InfightClub(GameObject go)
    {
        MonoSingleton<FightClubDataMgr>.Instance.FightClubPkm = true;
        curData.FightClub.InFight = true;
        MonoSingleton<FightClubDataMgr>.Instance.InitList();
        string[] npcs = MonoSingleton<FightClubDataMgr>.Instance.GetNpcNamekey();
        for (int i = 0; i < 6; i++)
        {
            NPCLoadData npc = curData.GetNPCLoadData(npcs[i], GameAreaType.FT_T1_H3_L1);
            if (npc != null)
            {
                // An NPC loads only when MapManager.date is in its schedule list. Mismatches
                // before a match leave battleState as DoNotBattle, and an NPC with an empty
                // schedule keeps its previous states and is not added.
                List<int> date = MonoSingleton<FightClubDataMgr>.Instance.FightClubDatetime(i);//判断每日上下班
                for (int j = 0, jmax = date.Count; j < jmax; j++)
                {
                    if (MapManager.Instance.date == date[j])
                    {
                        npc.loadState = LoadState.LoadAndActive;
                        npcList.Add(npc);
                        break;
                    }
                    else
                    {
                        npc.loadState = LoadState.DoNotLoad;
                        npc.battleState = NPCBattleState.DoNotBattle;
                    }
                }
            }
        }
        // The saved battle state list is replaced with a new empty one.
        curData.FightClub.npcList = npcList;
        curData.FightClub.npcBattleState = new List<NPCBattleState>();
        // Runs before fightSucces and inLV are updated on the next lines, so its check sees the
        // values saved from the previous run.
        LoadNpcBattleState();
        curData.FightClub.fightSucces = false;
        curData.FightClub.inLV = num;
        // The panel is deleted only when EnterFightClub reports success; otherwise it stays open.
        if (TimeSpaceMgr.Instance.EnterFightClub())
        {
            GameUIControl.Instance.DeletePanel(GameUIType.pnl_fightClub);
        }
    }
    #endregion

    #region CD时间
    /// <summary>
    /// When offline, only the offline text is shown and no request or coroutine starts; when
    /// online, GetTime1 fetches the time.
    /// </summary>
    void CDTime()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string format = Localization.Get("k900022");
            netLabel.text = format;
        }
        else
        {
            GetTime1();
        }
    }
    /// <summary>
    /// Resets to mode 1, shows the connecting overlay and requests a timestamp whose callback goes
    /// to GetURL1, then starts the SetActiveOne polling coroutine by name.
    /// </summary>
    void GetTime1()
    {
        refreshBtnActive = false;
        curUseTime = 1;
        connectOBJ.gameObject.SetActive(true);
        netLabel.text = Localization.Get("k900024");
        DateTimeHelper.GetTimeStamp(ba =>
        {
            GetURL1(ba);
        });
        StartCoroutine("SetActiveOne");
    }

    /// <summary>
    /// Runs every frame and applies the flags that callbacks set: connectOBJ visibility, the start
    /// of ProcessTime, and the refresh button, whose click hides itself and calls GetTime1 again.
    /// </summary>
    IEnumerator SetActiveOne()
    {
        while (true)
        {
            if (connectOBJActive != connectOBJ.activeSelf)
            {
                connectOBJ.gameObject.SetActive(connectOBJActive);
            }
            if (processTime)
            {
                processTime = false;
                StartCoroutine(ProcessTime());
            }
            if (refreshBtnActive)
            {
                refreshBtn.SetActive(refreshBtnActive);
                refreshBtnActive = false;
                netLabel.text = Localization.Get("k900026");
                UIEventListener.Get(refreshBtn).onClick = go =>
                {
                    refreshBtn.gameObject.SetActive(false);
                    refreshBtnActive = false;
                    GetTime1();
                };
            }
            yield return null;
        }
    }

    /// <summary>
    /// A null timestamp raises the refresh flag. Otherwise the first two characters are dropped, so
    /// the string needs at least two, and GetURL3 runs.
    /// </summary>
    void GetURL1(string ba)
    {
        if (ba == null)
        {
            refreshBtnActive = true;
        }
        else
        {
            string text = ba;
            netTimeStr = text.Substring(2);
            GetURL3();
        }
    }

    /// <summary>
    /// Hides the overlay through its flag and marks the network as reached, then compares the
    /// network time with the saved time by whole days.
    /// </summary>
    private void GetURL3()
    {
        connectOBJActive = false;
        isNet = true;
        System.TimeSpan netTS = new System.TimeSpan();
        System.TimeSpan gameTS = new System.TimeSpan();

        // The network digits are padded before parsing, and the padded string is what gets stored,
        // so a saved value can later be parsed with no padding. Mode 2 pads with one zero and
        // compares against timeSpaceCDTime instead.
        if (curUseTime == 1)
        {
            netTS = DecomposeTime(netTimeStr, "0000");
            gameTS = DecomposeTime(curData.FightClubTime, string.Empty);
            netTimeStr = netTimeStr + "0000";
        }
        else if (curUseTime == 2)
        {
            netTS = DecomposeTime(netTimeStr, "0");
            gameTS = DecomposeTime(curData.timeSpaceCDTime, string.Empty);
            netTimeStr = netTimeStr + "0";
        } else if (curUseTime == 3)
        {
            netTS = DecomposeTime(netTimeStr, "0000");
            gameTS = DecomposeTime(curData.FightClubTime, string.Empty);
            netTimeStr = netTimeStr + "0000";
        }

        // Both values are tick counts, so (int)TotalDays gives the day number; a different day
        // resets the daily count and progress and stores the new time.
        if ((int)netTS.TotalDays != (int)gameTS.TotalDays)
        {
            Debug.Log("当天第一次进入，清空击杀进度");
            curData.FightClubTime = netTimeStr;
            curData.FightClubCount = 0;
            curData.FightClub.npcList = null;
            curData.FightClub.npcBattleState = null;
            curData.FightClub.fightSucces = true;
        }
        else
        {
            // The same day with fightSucces false means an unfinished run; the box either resumes
            // it at the saved level or forfeits it.
            if (!curData.FightClub.fightSucces)
            {
                if (!isContinue())
                {
                    GameUIControl.Instance.DeletePanel(GameUIType.pnl_fightClub);
                    return;
                }
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1823"), Localization.Get("k8200"), Localization.Get("k1822"),
                () =>
                {
                    if (TimeSpaceMgr.Instance.EnterFightClub())
                    {
                        // num is set to inLV before LoadNpcBattleState, so its level check passes
                        // for the resumed run.
                        num = curData.FightClub.inLV;
                        LoadNpcBattleState();
                        GameUIControl.Instance.DeletePanel(GameUIType.pnl_fightClub);
                    }
                },
                () =>
                {
                    Debug.Log("放弃进度LOG");
                    curData.FightClub.npcList = null;
                    curData.FightClub.npcBattleState = null;
                    // A forfeited run still counts, which raises the price of the next paid
                    // attempt in ClickLvBtn.
                    curData.FightClubCount++;
                    curData.FightClub.inLV = 0;
                    curData.FightClub.fightSucces = true;
                });
            }
        }
    }

    /// <summary>
    /// Needs FightClub.npcList to be non-null. Every NPC is made active; NPCs still at DoNotBattle
    /// keep that state only when inLV equals num and fightSucces is false, and all others are set
    /// to BattleAndGetAwards.
    /// </summary>
    private void LoadNpcBattleState()
    {
        for (int i = 0; i < curData.FightClub.npcList.Count; i++)
        {
            NPCLoadData npc = curData.FightClub.npcList[i];
            if ((int)npc.battleState == (int)NPCBattleState.DoNotBattle && curData.FightClub.inLV == num && !curData.FightClub.fightSucces)
            {
                npc.loadState=LoadState.LoadAndActive;
            }
            else
            {
                npc.loadState = LoadState.LoadAndActive;
                npc.battleState = NPCBattleState.BattleAndGetAwards;
            }
        }
    }

    /// <summary>
    /// Takes the 16 characters after the first double quote; with no quote, IndexOf gives -1 and
    /// the first 16 are taken, and a string too short for that throws.
    /// </summary>
    void GetURL2(string ba)
    {
        if (ba == null)
        {
            refreshBtnActive = true;
        }
        else
        {
            string text = ba;
            int index = text.IndexOf("\"");
            netTimeStr = text.Substring(index + 1, 16);
            GetURL3();
        }
    }

    /// <summary>
    /// Parses str plus addStr as a tick count, so "123" with "0000" gives 1230000 ticks;
    /// non-numeric text makes long.Parse throw.
    /// </summary>
    private TimeSpan DecomposeTime(string str, string addStr)
    {
        //把时间从string类型转换成 long类型然后转换成 TimeSpan类型
        long nowTimeLong = long.Parse(str + addStr);
        TimeSpan ts = new TimeSpan(nowTimeLong);
        return ts;
    }

    private bool refreshBtnActive;

    /// <summary>
    /// Decrements before displaying, so 125 seconds first shows 2 minutes 4 seconds; it ticks once
    /// per second until zero.
    /// </summary>
    IEnumerator ProcessTime()
    {
        while (totalSeconds > 0)
        {
            totalSeconds--;
            int min = totalSeconds / 60;
            int second = totalSeconds % 60;
            cdTimeLabel.text = string.Format(Localization.Get("k900020"), min, second);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// While isNet is false, adds 0.1 every 0.1 seconds and, once the total reaches 0.3, shows the
    /// offline refresh button.
    /// </summary>
    IEnumerator AddWaitTime()
    {
        float waitTime = 0;
        while (!isNet)
        {
            waitTime += 0.1f;
            if (waitTime >= 0.3f)
            {
                ShowCantNet();
                StopCoroutine("AddWaitTime");
                StopCoroutine("GetTime");
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    #endregion

    /// <summary>
    /// The price is rounded up to whole minutes and multiplied by the cdTimeMoney that GetCD
    /// returns for uiLayer and timeSpaceInCount; 61 seconds counts as 2 minutes.
    /// </summary>
    private void ShowCDTip()
    {
        cdTip.gameObject.SetActive(true);
        int minutes = Mathf.CeilToInt(totalSeconds / 60f);
        TimeSpaceCD cd = TimeSpaceMgr.Instance.GetCD(uiLayer, curData.timeSpaceInCount);
        int gold = cd.cdTimeMoney * minutes;
        tipLabel.text = string.Format(Localization.Get("k900023"), gold);
    }

    /// <summary>
    /// Computes the same price as ShowCDTip. Without enough gold it shows a mall tip and charges
    /// nothing; after payment the cooldown ends and the current network time is saved as
    /// timeSpaceCDTime.
    /// </summary>
    private void TipClick(GameObject go)
    {
        MonoSingleton<AchievementTool>.Instance.CatchTimeSpace();
        int minutes = Mathf.CeilToInt(totalSeconds / 60f);
        TimeSpaceCD cd = TimeSpaceMgr.Instance.GetCD(uiLayer, curData.timeSpaceInCount);
        int gold = cd.cdTimeMoney * minutes;
        if (curData.GetGold() < gold)
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k900027"));
            return;
        }
        curData.ChangeGold(-gold);
        totalSeconds = 0;
        // Incremented after GetCD was read, so this purchase is priced on the count before it.
        curData.timeSpaceInCount++;
        curData.timeSpaceCDTime = netTimeStr;
        // A uiLayer of 31 enters the god room and any other value enters the fight club; the
        // time-space panel is deleted only when the entry succeeds.
        if (uiLayer == 31)
        {
            if (TimeSpaceMgr.Instance.EnterGodRoom())
            {
                GameUIControl.Instance.DeletePanel(GameUIType.pnl_timespace);
            }
        }
        else
        {
            if (TimeSpaceMgr.Instance.EnterFightClub())
            {
                GameUIControl.Instance.DeletePanel(GameUIType.pnl_timespace);
            }
        }
    }

    private void TipClose(GameObject go)
    {
        cdTip.gameObject.SetActive(false);
    }

    private bool processTime;
    /// <summary>
    /// Shows the offline text and a refresh button that hides itself and calls GetTime1 again.
    /// </summary>
    private void ShowCantNet()
    {
        netLabel.text = Localization.Get("k900026");
        refreshBtn.gameObject.SetActive(true);
        UIEventListener.Get(refreshBtn).onClick = go =>
        {
            refreshBtn.gameObject.SetActive(false);
            GetTime1();
        };
    }
}



/// <summary>
/// UpdatePanel either sets this button's level or locks it, and an unlocked button forwards its
/// clicks to UIFightClub.ClickLvBtn.
/// </summary>
public class UIFightClubLvBtn:MonoBehaviour
{
    [SerializeField]
    UISprite spIcon;
    [SerializeField]
    UILabel labNum;

    public int num { get; private set; }
    bool locked;

    /// <summary>
    /// A locked button shows the lock2 sprite, no text and num 0; an unlocked one shows its level
    /// in bold.
    /// </summary>
    public void UpdatePanel(int num, bool locked)
    {
        this.locked = locked;
        if (locked)
        {
            spIcon.spriteName = "lock2";
            labNum.text = string.Empty;
            this.num = 0;
        }
        else
        {
            spIcon.spriteName = string.Empty;
            labNum.text = "[b]" + num.ToString() + "[/b]";
            this.num = num;
        }
        spIcon.MakePixelPerfect();
    }

    /// <summary>
    /// Handles NGUI's press message; a locked button keeps the lock sprite, while an unlocked one
    /// swaps between its pressed and released sprites.
    /// </summary>
    void OnPress(bool flag)
    {
        if (locked)
            return;
        spIcon.spriteName = flag ? "timespace_9" : "timespace_7";
        spIcon.MakePixelPerfect();
    }

    void OnClick()
    {
        if (!locked)
            UISingleton<UIFightClub>.Instance.ClickLvBtn(this);
    }
}
