/*
 * Runs a seven-slot sliding puzzle panel in which three right-facing blocks and three left-facing
 * blocks around one empty slot must swap sides, plus the serializable records used for saved data.
 * Start loads the board from DataManager's current data, or builds the starting layout, wires
 * every button, and disables world input while the panel is open. Each block click moves that
 * block into the empty slot, writes the change into braingamedata, checks for a win, and in
 * quick-pass mode checks the click against a fixed 15-step solution held in static fields.
 * OnDestroy then moves the player forward or back. CopyBossDataMgr loads an asset holding a list
 * of CopyBossData records from Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BrainGame : MonoBehaviour
{
    [SerializeField]
    private GameObject RuleIntroduction_btn;
    [SerializeField]
    private GameObject RestarGame_btn;
    [SerializeField]
    private GameObject QuickPass_btn;
    [SerializeField]
    private GameObject Return_btn;

    [SerializeField]
    private GameObject RuleIntroductionTip;
    [SerializeField]
    private GameObject RuleIntroductionConfirm_btn;
    [SerializeField]
    private List<GameObject> DirectionBlock = new List<GameObject>();
    private bool quickpass = false;

    [SerializeField]
    private GameObject Tips;

    /// <summary>
    /// Step number into TipsArray for quick-pass mode; it is static, so every BrainGame instance
    /// shares it, and only ResetData sets it back to zero.
    /// </summary>
    private static int index = 0;
    /// <summary>
    /// Slot indexes to click, in order, for the hint sequence; e.g. from R R R _ L L L, clicking
    /// slot 4 gives R R R L _ L L, then slot 2 jumps over slot 3 into slot 4, giving R R _ L R L L.
    /// </summary>
    private static int[] TipsArray = new int[15] {4,2,1,3,5,6,4,2,0,1,3,5,4,2,3 };
    /// <summary>
    /// Per-slot direction state in the same order as DirectionBlock; Swap updates it and
    /// SaveGameState writes it into the save data.
    /// </summary>
    private List<BrainGameData>  braingamedata = new List<BrainGameData>();
    private AudioManager audioMgr;
    private Action JudgeSucess;

    /// <summary>
    /// 回调
    /// </summary>
    public Action OnFinished;

    void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        // Called after every block click; on a win it marks the fire city as passed, gives control
        // back and deletes this panel.
        JudgeSucess = () => {
            if (this.Pass())
            {
                DataManager.I.currData.isPassFireCity = true;
                GameUIControl.Instance.AllowControl();
                GameUIControl.Instance.DeletePanel(this.gameObject);
            }
        };
        // Input stays disabled while the panel is open; the Return button, a win and OnDestroy
        // turn it back on.
        GameUIControl.Instance.NotAllowControl();     
        braingamedata = DataManager.I.currData.brainGameData;

        // An empty saved list means no game in progress, so the starting layout is built before
        // the blocks are drawn; otherwise the saved layout is drawn as it is.
        if (braingamedata.Count == 0)
        {
            ResetData();
            InitData();
        }
        else
        {
            InitData();
        }

        /// <summary>
        /// 规则说明回调
        /// </summary>
        UIEventListener.Get(RuleIntroduction_btn).onClick = (go) =>
        {
            audioMgr.PlaySound(SoundType.Click);
            RuleIntroductionTip.SetActive(true);
        };

        /// <summary>
        /// 规则说明回调
        /// </summary>
        UIEventListener.Get(RuleIntroductionConfirm_btn).onClick = (go) => {
            audioMgr.PlaySound(SoundType.Click);
            RuleIntroductionTip.SetActive(false);
        };


        /// <summary>
        /// 重新开始游戏回调
        /// </summary>
        UIEventListener.Get(RestarGame_btn).onClick = (go) =>
        {
            audioMgr.PlaySound(SoundType.Click);
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6079"), Localization.Get("k8008"), Localization.Get("k8007"), () => {               
                ResetData();
                InitData();
            });
        };

        /// <summary>
        /// 快速通过回调
        /// </summary>
        UIEventListener.Get(QuickPass_btn).onClick = (go) =>
        {
            audioMgr.PlaySound(SoundType.Click);
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6080"), Localization.Get("k8008"), Localization.Get("k8007"), () => {
                // Quick pass costs 10 diamonds; the reset and first hint are handed to
                // TrySaveGameData as its callback, with a waiting tip shown in the meantime.
                if (DataManager.I.currData.GetDiamond() >= 10)
                {

                    DataManager.I.currData.ChangeDiamond(-10);
                    System.Action action = () =>
                    {
                        GameUIControl.Instance.ShowTips(false, string.Empty);
                        ResetData();
                        InitData();
                        // quickpass is only ever set to true in this class, so later restarts keep
                        // checking clicks against the hints.
                        quickpass = true;
                        ShowTip();
                    };

                    GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
                    DataManager.I.TrySaveGameData(action);

                }
                else
                {
                    StartCoroutine(OpenShop());
                }
            });
        };


        /// <summary>
        /// 点击返回回调
        /// </summary>
        UIEventListener.Get(Return_btn).onClick = (go) =>
        {
            audioMgr.PlaySound(SoundType.Click);
            // The layout is written into the save data before the panel is deleted, so the next
            // Start reads this layout instead of building a new one.
            SaveGameState();
            GameUIControl.Instance.DeletePanel(this.gameObject);
            GameUIControl.Instance.AllowControl();
        };


        /// <summary>
        /// 方块控件点击事件
        /// </summary>
        for (int i = 0, max = DirectionBlock.Count; i < max; i++)
        {
            // Every block gets the same handler, which finds the slot by the block's position in
            // DirectionBlock, so this list's order must match braingamedata's order.
            UIEventListener.Get(DirectionBlock[i]).onClick = ClickDirectionBlock;
        }

    }

    /// <summary>
    /// 点击方块触发事件
    /// </summary>
    /// <param name="block"></param>
    public void ClickDirectionBlock(GameObject block)
    {
        audioMgr.PlaySound(SoundType.Click);

        // A block only moves toward the side its arrow points: one slot if the neighbour is empty,
        // or two if it jumps one block into the empty slot beyond; a blocked move changes nothing
        // but still reaches the win and hint checks.
        DirType dirType = block.GetComponent<BrainBlock>().dirtype;

        // This local index shadows the static hint counter, which is why the counter is written as
        // BrainGame.index below.
        int index = DirectionBlock.IndexOf(block);      
        if (dirType == DirType.Left) {
            // Slot 1 can only step to slot 0, and a left-facing block in slot 0 has nowhere to go,
            // so that click returns before any win or hint check.
            if (index > 1)
            {
                if (DirectionBlock[index - 1].GetComponent<BrainBlock>().dirtype == DirType.None)
                {                   
                    this.Swap(DirectionBlock[index - 1],block);       
                }
                else if (DirectionBlock[index - 2].GetComponent<BrainBlock>().dirtype == DirType.None)
                {
                    this.Swap(DirectionBlock[index - 2], block);
                }
            }
            else if (index == 1) {
                if (DirectionBlock[index - 1].GetComponent<BrainBlock>().dirtype == DirType.None)
                {
                    this.Swap(DirectionBlock[index - 1], block);
                }
            }
            else {
                return;
            }
        }
        if (dirType == DirType.Right)
        {
            // Mirror of the left case: slot 5 can only step to slot 6, and a right-facing block in
            // slot 6 returns early.
            if (index < 5)
            {
                if (DirectionBlock[index + 1].GetComponent<BrainBlock>().dirtype == DirType.None)
                {
                    this.Swap(DirectionBlock[index + 1], block);
                }
                else if (DirectionBlock[index + 2].GetComponent<BrainBlock>().dirtype == DirType.None)
                {
                    this.Swap(DirectionBlock[index + 2], block);
                }
            }
            else if (index == 5)
            {
                if (DirectionBlock[index + 1].GetComponent<BrainBlock>().dirtype == DirType.None)
                {
                    this.Swap(DirectionBlock[index + 1], block);
                }
            }
            else {
                return;
            }
        }


        JudgeSucess();

        // In quick-pass mode the clicked slot must equal the current hint; e.g. at step 0 the hint
        // is slot 4, and clicking any other slot, blocked moves included, opens the restart
        // prompt.
        if (quickpass)
        {
            if (WhetherClickRight(index))
            {
                BrainGame.index += 1;
                // After the 15th correct click the counter equals the array length, and returning
                // here keeps ShowTip from reading past the end.
                if (BrainGame.index == BrainGame.TipsArray.Length)
                {
                    return;

                }
                ShowTip();
            }
            else
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6081"), this.RestartGame);

            }
        }

    }


    /// <summary>
    /// 交换位置
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    private void Swap(GameObject a,GameObject b)
    {
        // The data entries are written from the component values first and the components then
        // read back from the data, so the two directions are exchanged without a temporary
        // variable.
        BrainBlock ablock = a.GetComponent<BrainBlock>();
        BrainBlock bblock = b.GetComponent<BrainBlock>();

        int Aindex = DirectionBlock.IndexOf(a);
        int Bindex = DirectionBlock.IndexOf(b);

        braingamedata[Aindex].dirtype = bblock.dirtype;
        braingamedata[Bindex].dirtype = ablock.dirtype;

        ablock.dirtype = braingamedata[Aindex].dirtype;
        bblock.dirtype= braingamedata[Bindex].dirtype;
        ablock.UpdateBlockTexture();
        bblock.UpdateBlockTexture();
    }


    /// <summary>
    /// 根据方块对象所包含的数据来更新其图片
    /// </summary>
    private void InitData()
    {
        // Assumes DirectionBlock has at least as many entries as braingamedata, which is seven
        // after ResetData.
        for (int i = 0, max = braingamedata.Count; i < max; i++)
        {
            BrainBlock block = DirectionBlock[i].GetComponent<BrainBlock>();
            block.dirtype = braingamedata[i].dirtype;
            block.UpdateBlockTexture();
        }
    }

    /// <summary>
    /// 重置数据
    /// </summary>
    private void ResetData()
    {
        braingamedata.Clear();      
        // Builds the start layout: slots 0-2 Right, slot 3 None, slots 4-6 Left; then the hint
        // counter is rewound and the hint marker hidden.
        for (int i = 0; i < 7; i++)
        {
            BrainGameData data = new BrainGameData();
            if (i < 3)
            {
                data.dirtype = DirType.Right;
                braingamedata.Add(data);
            }

            if (i == 3)
            {
                data.dirtype = DirType.None;
                braingamedata.Add(data);
            }
            if (i > 3)
            {
                data.dirtype = DirType.Left;
                braingamedata.Add(data);
            }  
        }
        index = 0;
        Tips.SetActive(false);
    }


    private bool Pass()
    {
        int count = 0;

        // Win check: slots 0-2 must all face Left and slots 4-6 Right, six matches in all; slot 3
        // is not checked.
        for (int i = 0; i < 7; i++)
        {
            DirType dirtype = DirectionBlock[i].GetComponent<BrainBlock>().dirtype;
            if (i < 3 && dirtype == DirType.Left)
            {
                count += 1;
            }

            if (i > 3 && dirtype == DirType.Right)
            {
                count += 1;
            }
        }
        return count == 6 ? true : false;
    }


    /// <summary>
    /// 显示下一步要点击的按钮
    /// </summary>
    private void ShowTip()
    {
        Tips.SetActive(true);
        // The marker is moved onto the slot named by the current hint step, e.g. step 0 puts it on
        // slot 4.
        Tips.transform.localPosition = DirectionBlock[TipsArray[index]].transform.localPosition;
    }

    /// <summary>
    /// True when the clicked slot is the one the current hint step names.
    /// </summary>
    private bool WhetherClickRight(int btnIndex)
    {
        return btnIndex == TipsArray[index] ? true : false;
    }


    /// <summary>
    /// 保存游戏进度
    /// </summary>
    private void SaveGameState()
    {
        DataManager data = DataManager.I;
        for (int i = 0, max = braingamedata.Count; i < max; i++)
        {
            // Copies entries by index into the saved list, which must already hold at least as
            // many entries as braingamedata.
            data.currData.brainGameData[i] = braingamedata[i];
        }
    }

    private System.Collections.IEnumerator OpenShop()
    {
        // Waits 0.1 seconds before the shop prompt; confirming it shows the money panel and loads
        // the mall UI, and once that loads, this panel is deleted and the diamond recharge group
        // opens.
        yield return new WaitForSeconds(0.1f);
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8009"), Localization.Get("k8010"), Localization.Get("k8007"), () =>
        {
            UISingleton<Panel_Money>.Instance.Show(true, 0);
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (gu) =>
            {
                GameUIControl.Instance.DeletePanel(gameObject);
                Panel_Mall.Instance.Show(Mall.GroupType.DiamondRecharge, true);
            });
        });
    }


    /// <summary>
    /// 重新开始游戏
    /// </summary>
    private void RestartGame()
    {
        // Used by the wrong-click prompt; unlike the restart button, it also puts the hint marker
        // back on step 0.
        ResetData();
        InitData();
        ShowTip();

    }

    void OnDestroy()
    {
        audioMgr = null;
        MoveCtrlNode node = new MoveCtrlNode();
        GameUIControl uiControl = GameUIControl.Instance;
        PlayerControl player = PlayerControl.Instance;   
        // A solved puzzle moves the player on in the facing direction and closes the stone; an
        // unsolved one moves the player the reverse way. Control comes back through StartMove's
        // callback, or at once when there is no player.
        if (DataManager.I.currData.isPassFireCity)
        {
            if (player != null)
                node.moveDatas.Add(new MoveCtrlData(player.roleDir, 1, 0.1f));
            if (StoneAnim.Instance != null)
            {
                StoneAnim.Instance.CloseStone();
            }
        }
        else if (player != null)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleBase.DirectionReverse(player.roleDir), 1, 0.1f));
        }
        if (player != null)
        {
            player.StartMove(node, () => uiControl.AllowControl());
        }
        else
        {
            uiControl.AllowControl();
        }
    }
}

[Serializable]
public class BrainGameData
{
    public DirType dirtype;

    /// <summary>
    /// Returns a new record with the same direction, so changing the copy leaves the original
    /// untouched.
    /// </summary>
    public BrainGameData Clone()
    {
        return new BrainGameData
        {
            dirtype = this.dirtype
        };
    }
}

/// <summary>
/// Plain serializable fields with no logic; the records are held in the database list of
/// CopyBossDataMgr.
/// </summary>
[Serializable]
public class CopyBossData
{
    public int selfId;
    public List<int> battlePkmIdList;
    public float pkmHp;

    public List<int> bossIdList;
    public List<string> bossImageList;
    public List<string> bossNameList;
    public List<string> bossPropertyList;
    public float bossHp;

    public List<int> awardIdList;
    public List<string> awardIconList;
    public List<string> awardNameList;
    public List<int> awardCountList;
    public List<int> awardGailvList;
    public List<int> addAwardIdList;
    public int awardPkmId;

    public int ruchangCount;
}

public class CopyBossDataMgr : ScriptableObject
{
    public List<CopyBossData> database;

    private static CopyBossDataMgr _instance;
    public static CopyBossDataMgr Instance
    {
        get
        {
            // Loaded from the Resources asset named CopyBossDataMgr on first access and cached; if
            // loading returns null, the next access tries again.
            if (_instance == null)
            {
                _instance = Resources.Load<CopyBossDataMgr>("CopyBossDataMgr");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the database list itself rather than a copy, so callers' changes affect the loaded
    /// asset's list.
    /// </summary>
    public List<CopyBossData> GetAwardDataMgr()
    {
        return database;
    }
}
