/*
 * Runs a diamond-paid draw panel with two pages: root shows the cost or a free first draw, and
 * root2 shows the result. A buy or "again" click starts the setTime0 coroutine. It charges
 * diamonds, makes a weighted pick from the box's award lists, then swaps in a random creature id
 * from one of two fixed pools and grants it through SetAwards, refunding if the capture fails.
 * SetAwards either applies an item or captures a creature and loads its icon under groupid, which
 * OnDestroy unloads. Show has to run before buying because it sets lotterymgr and box3.
 */
using static Mall;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Panel_MonsterLottery : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static Panel_MonsterLottery Instance { get; private set; }
    [SerializeField]
    private GameObject root;//页面1
    [SerializeField]
    private GameObject root2;//页面2
    [SerializeField]
    private GameObject btn_buy;//钻石购买按钮
    [SerializeField]
    private GameObject btn_return;
    [SerializeField]
    private UILabel lab_tips; //开启提示
    [SerializeField]
    private GameObject lab_first;
    [SerializeField]
    private LotteryItem litem_pan1;
    [SerializeField]
    private GameObject btn_pan_again;
    [SerializeField]
    private GameObject btn_back;
    [SerializeField]
    private UILabel lab_diamond; //钻石
    [SerializeField]
    private ParticleSystem ps2; //宝箱图粒子
    [SerializeField]
    private ParticleSystem ps3; //连续开启粒子
    [SerializeField]
    private ParticleSystem ps4; //恭喜获得卡页粒子
    [SerializeField]
    private UILabel lab_PayNum;//钻石开启个数
    [SerializeField]
    private UISprite Mask;//遮罩
    /// <summary>
    /// Assigned in Show and read by each draw to expand box award ids.
    /// </summary>
    private LotteryManager lotterymgr;
    /// <summary>
    /// Stored with currentbox by each draw so the "again" button repeats the same box and pay type.
    /// </summary>
    private LotteryPayType currpaytype;
    private LotteryAward currentAward; //精灵
    /// <summary>
    /// Texture group for every icon this panel loads, so OnDestroy can unload them together.
    /// </summary>
    public const int groupid = 10086;
    private Lottery_box currentbox; //当前金币宝箱
    private Lottery_box box3; //砖石宝箱
    /// <summary>
    /// Charged per draw unless the first-draw flag is set, and shown as the target in ShowDiamond.
    /// </summary>
    private int cost_diamonds = 500;
    /// <summary>
    /// Set by SetAwards when a capture fails and read by setTime0 right after that call.
    /// </summary>
    private bool awardFailed;
    private AudioManager audioMgr;
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the index is 0 to 7 and each of the
    /// eight ids is equally likely.
    /// </summary>
    private int RamdomGodPkmId()
    {
        int[] godArr = new int[] { 10070, 10071, 10072, 10073, 10089, 10108, 10127, 10178 };
        return godArr[Random.Range(0, godArr.Length)];
    }
    /// <summary>
    /// Seven-id pool, used for every first draw and about 30% of paid draws.
    /// </summary>
    private int RamdomGodSuperPkmId()
    {
        int[] godArr = new int[] { 11004, 11005, 11006, 11007, 11008, 11009, 11010 };
        return godArr[Random.Range(0, godArr.Length)];
    }
    private void Awake()
    {
        Mask.gameObject.SetActive(false);
        Instance = this;
    }
    
    private void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        

        UnifiedChange.ResetShader(ps2.transform);
        UnifiedChange.ResetShader(ps3.transform);

        UIEventListener.Get(btn_buy).onClick = OnClick_btn_diamond;
        UIEventListener.Get(btn_return).onClick = OnClick_btn_return;
        UIEventListener.Get(btn_back).onClick = Onclick_btn_back;
        UIEventListener.Get(btn_pan_again).onClick = OnClick_btn_pan_again;

        UnifiedChange.ResetShader(ps4.transform);
        // A free first draw shows the first marker and a cost of "0"; otherwise the label shows
        // 500.
        if (DataManager.I.currData.isTheFirstLottery)
        {
            lab_first.SetActive(true);
            lab_diamond.text = "0";
            lab_tips.text = Localization.Get("k1796");
        }
        else
        {
            lab_first.SetActive(false);
            lab_diamond.text = cost_diamonds.ToString();
            lab_tips.text = Localization.Get("k1798");
        }
    }

    //点击钻石购买
    private void OnClick_btn_diamond(GameObject go)
    {
        // StartCoroutine runs setTime0 up to its first yield before returning, so the ShowDiamond
        // call after it already shows the deducted balance.
        LotteryOnce(box3, LotteryPayType.Diamond);
        audioMgr.ClickPlay(SoundType.Click);
        ShowDiamond(lab_PayNum);
    }
    private void OnClick_btn_return(GameObject go)
    {
        GameUIControl.Instance.DeletePanel(gameObject);
        audioMgr.ClickPlay(SoundType.Click);
    }

    private void OnClick_btn_pan_again(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        // Before any draw currentbox is null, so this only logs the box warning.
        LotteryOnce(currentbox, currpaytype);
        ShowDiamond(lab_PayNum);
    }

    private void Onclick_btn_back(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        root.SetActive(true);
        root2.SetActive(false);
        // Unlike Start, a pending free draw hides the cost label instead of showing "0".
        if (DataManager.I.currData.isTheFirstLottery)
        {
            lab_first.SetActive(true);
            lab_diamond.gameObject.SetActive(false);
            lab_tips.text = Localization.Get("k1796");
        }
        else
        {
            lab_first.SetActive(false);
            lab_diamond.gameObject.SetActive(true);
            lab_diamond.text = cost_diamonds.ToString();
            lab_tips.text = Localization.Get("k1798");
        }

    }

    /// <summary>
    /// Each call starts its own coroutine, so rapid clicks run separate draws that each charge.
    /// </summary>
    private void LotteryOnce(Lottery_box box,LotteryPayType  type)
    {
        StartCoroutine(setTime0(box, type));        
    }

    IEnumerator setTime0(Lottery_box box, LotteryPayType type)
    {
        if (box != null)
        {
            currentbox = box;
            currpaytype = type;

            int data = 0;
            // Gate: a free first draw, or a balance of at least 500. With 499 diamonds only the
            // k8229 tip appears and nothing is charged.
            data = DataManager.I.currData.GetDiamond(); if (DataManager.I.currData.isTheFirstLottery || data >= cost_diamonds)
            {
                ShowDiamond(lab_PayNum);
                root.SetActive(false);
                root2.SetActive(true);
                if (!DataManager.I.currData.isTheFirstLottery)
                {
                    DataManager.I.currData.ChangeDiamond(-cost_diamonds);
                }
                // Weighted pick: sum all weights, draw 1..sum inclusive, then walk the running
                // total. Weights 3,5,2 give sum 10; a roll of 4 passes 3, reaches 8 and selects
                // the second entry.
                int sumWeights = 0;
                List<int> ids = currentbox.boxAwardIds;
                List<LotteryAward> bagList = new List<LotteryAward>();
                int classLen = ids.Count;
                for (int i = 0; i < classLen; i++)
                {
                    bagList.AddRange(lotterymgr.GetLotteryAward(ids[i]));
                }
                int count = bagList.Count;
                for (int i = 0; i < count; i++)
                {
                    sumWeights += bagList[i].weight;
                }
                int random = Random.Range(1, sumWeights + 1);
                int tmpw = 0;
                for (int i = 0; i < count; i++)
                {
                    tmpw += bagList[i].weight;
                    if (random <= tmpw)
                    {
                        currentAward = bagList[i];
                        break;
                    }
                }
                // currentAward is a field that is not cleared before the pick, so an entry
                // selected by an earlier draw can still be here.
                if (currentAward == null)
                {
                    Debug.LogWarning("currentAward为空");
                }
                else
                {
                    if (DataManager.I.currData.isTheFirstLottery)
                    {
                        // A first draw always takes its prize from the seven-id pool; the weighted
                        // pick only decides whether a prize is given.
                        currentAward = new LotteryAward { hashId = RamdomGodSuperPkmId(), amount = 1, boxAwardId = 4 };    
                    }
                    else
                    {
                        // A float roll of 70 or more (about 30%) selects the seven-id pool; below
                        // 70 selects the eight-id pool.
                        float cc = Random.Range(0f, 100f);
                        if (cc >= 70)
                        {
                            currentAward = new LotteryAward { hashId = RamdomGodSuperPkmId(), amount = 1, boxAwardId = 4 };
                        }
                        else
                        {
                            currentAward = new LotteryAward { hashId = RamdomGodPkmId(), amount = 1, boxAwardId = 4 };
                        }
                    }
                    // The flag is cleared before granting, and the old value is kept so a failure
                    // can restore it and refund only a paid draw.
                    bool wasFirst = DataManager.I.currData.isTheFirstLottery;
                    DataManager.I.currData.isTheFirstLottery = false;
                    awardFailed = false;
                    // index 1 makes the texture callback save game data; isMuch false selects the
                    // single-result SetInfo overload.
                    SetAwards(litem_pan1, currentAward.hashId, currentAward.amount, false, 1);
                    // awardFailed is only set synchronously before SetAwards returns, so checking
                    // it straight after the call is reliable.
                    if (awardFailed)
                    {
                        DataManager.I.currData.isTheFirstLottery = wasFirst;
                        if (!wasFirst)
                        {
                            DataManager.I.currData.ChangeDiamond(cost_diamonds);
                        }
                        ShowDiamond(lab_PayNum);
                    }
                }
            }
            else
            {
                MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k8229"));
            }     
        }
        else{
            Debug.LogWarning("获取宝箱失败");
        }
        // The only yield comes after all work, so the whole draw completes in the first step of
        // the coroutine.
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// hashId is first looked up as an item; if no item matches, it is treated as a creature id.
    /// </summary>
    private void SetAwards(LotteryItem lotteyItem, int hashId, int amount, bool isMuch,int index=0)
    {

        Item item = MonoSingleton<ItemMgr>.Instance.GetItem(hashId);
        string xAmount = string.Empty;

        // An amount of 1 adds no suffix; 3 appends " x3" to the name.
        if (amount > 1)
        {
            xAmount = " x" + amount;
        }
        if (item != null)
        {
            // The callback runs when the texture arrives, so the label update and the save happen
            // later than the grant below.
            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(item.database.icon, groupid, (Texture tex) =>
            {
                if (tex != null)
                {
                    if (isMuch)
                    {
                        lotteyItem.SetInfo(tex, item.GetName() + xAmount, 120, true, true);
                    }
                    else
                    {
                        lotteyItem.SetInfo(tex, 120, item.GetName() + xAmount, true);
                    }
                    // Callers passing the default index 0 get no save from here.
                    if (index != 0)//索引不是0时才保存
                    {
                        DataManager.I.TrySaveGameData();
                    }
                }
                else
                {
                    Debug.LogWarning("图片加载失败");
                }
            });
            // Applied at once, without waiting for the icon to load.
            item.ApplyUsingInLottery(amount);
        }
        else
        {
            PokemonDataInDB pd = PokemonMgr.Instance.GetPokemonDataInDB(hashId);
            if (pd != null)
            {
                PokemonData pData = pd.RandomPokemon(100);
                pData.TryLearnNewSkill();

                // A failed capture returns to page one, sets awardFailed and exits before any icon
                // loads.
                if (DataManager.I.currData.CapturePokemon(pData) == false)
                {
                    root.SetActive(true);
                    root2.SetActive(false);

                    Debug.LogWarning("获得精灵失败");
                    awardFailed = true;
                    return;
                }

                ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(pd.image, groupid, (Texture tex) =>
                {
                    if (tex != null)
                    {
                        if (isMuch)
                        {
                            lotteyItem.SetInfo(tex, pd.GetName() + xAmount, 200, true);
                        }
                        else
                        {
                            lotteyItem.SetInfo(tex, 200, pd.GetName() + xAmount, true);
                        }
                        if (index != 0)//索引不是0时才保存
                        {
                            DataManager.I.TrySaveGameData();
                        }
                    }
                    else
                    {
                        Debug.LogWarning("加载失败");
                    }
                });
            }
            else
            {
                // Neither an item nor a creature matched; awardFailed stays false, so the caller
                // keeps the charge and the cleared first flag.
                Debug.LogWarning("奖励获取失败:hashId:" + hashId);
            }
        }
    }
    
    /// <summary>
    /// Fetches box 3 as the diamond box, restarts both chest particle effects and opens page one.
    /// </summary>
    public void Show()
    {
        lotterymgr = MonoSingleton<LotteryManager>.Instance;
        box3 = lotterymgr.GetBox(3);
        lab_diamond.text = cost_diamonds.ToString();
        ps2.Play();
        ps3.Play();
        root.SetActive(true);
        root2.SetActive(false);
    }

    /// <summary>
    /// 展示购买钻石
    /// </summary>
    private void ShowDiamond(UILabel lab_Num)
    {
        // With 1200 diamonds the label reads "1200/500".
        int diamonds = DataManager.I.currData.GetDiamond();
        lab_Num.text = diamonds + "/" + cost_diamonds;

    }
    private void OnDestroy()
    {
        Instance = null;
        // Guarded so teardown does not call UnLoad on a missing texture manager.
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupid);
        }
    }

    /// <summary>
    /// 打乱List
    /// </summary>
    /// <typeparam name="T">List里元素类型</typeparam>
    /// <param name="inputList">原List</param>
    /// <returns>乱序后的新List</returns>
    public static List<T> GetRandomList<T>(List<T> inputList)
    {
        // Seeded from the current millisecond (0 to 999), so calls within the same millisecond
        // produce the same order.
        System.Random rd = new System.Random(System.DateTime.Now.Millisecond);

        // Works on a copy, so inputList is left unchanged.
        T[] datas = new T[inputList.Count];
        inputList.CopyTo(datas);

        List<T> sortList = new List<T>();
        sortList.AddRange(datas);

        List<T> newDataList = new List<T>();
        // Each pass moves a random remaining element to the output. Remove drops the first equal
        // value, which with duplicates still leaves the same set of values.
        while (sortList.Count > 0)
        {
            int nIndex = rd.Next(0, sortList.Count);
            T data = sortList[nIndex];
            sortList.Remove(data);
            newDataList.Add(data);
        }
        return newDataList;
    }

}
