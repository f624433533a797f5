/*
 * Runs a lottery panel where the player pays gold or diamonds, or uses a free single draw, to draw
 * one or ten awards from weighted award lists. Show must run first, because it fetches the lottery
 * manager and the four boxes that the draw buttons use. Each draw button starts a coroutine:
 * setTime0 handles a single draw and setTime1 handles ten. The coroutine charges the currency,
 * rolls against the summed weights and passes each result to SetAwards, which grants the item or
 * captures the creature and loads its icon into one texture group. A separate tips panel built by
 * ShowAwards lists every possible award in a grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panel is reachable through the static Instance, which Awake sets and OnDestroy clears; every
/// scene reference below is assigned in the inspector.
/// </summary>
public class Panel_lottery : MonoBehaviour
{
    /// <summary>
    /// root is the draw-choice view and root2 is the results view; every draw and the back button
    /// switch them as a pair.
    /// </summary>
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private GameObject root2;
    [SerializeField]
    private GameObject btn_gold_one;
    [SerializeField]
    private GameObject btn_gold_ten;
    [SerializeField]
    private GameObject btn_diamond_one;
    [SerializeField]
    private GameObject btn_diamond_ten;
    [SerializeField]
    private GameObject btn_return;
    /// <summary>
    /// pan1 holds the single-draw result and pan2 holds the ten-draw results; a draw turns on
    /// exactly one of them inside root2.
    /// </summary>
    [SerializeField]
    private GameObject pan1;
    [SerializeField]
    private GameObject pan2;
    [SerializeField]
    private GameObject TipsObj;
    [SerializeField]
    private GameObject TipsObjOpen;
    [SerializeField]
    private GameObject TipsObjBack;
    //tips面板上金币和钻石按钮
    [SerializeField]
    private GameObject TipsBtnCoin;
    [SerializeField]
    private GameObject TipsBtnDiamond;
    /// <summary>
    /// TipsCheck1 and TipsCheck10 each have a "Selected" child, and ChangeStatusForOne and
    /// ChangeStatusForTen keep exactly one of them visible.
    /// </summary>
    [SerializeField]
    private GameObject TipsCheck1;
    [SerializeField]
    private GameObject TipsCheck10;
    //复制物品显示
    [SerializeField]
    private GameObject TipsPreIcon;
    /// <summary>
    /// ShowAwards tints grid cells with this color when their award comes from award list 2 or 4.
    /// </summary>
    [SerializeField]
    private Color HighlightColor;
    [SerializeField]
    private GameObject TipsObjDetails;
    [SerializeField]
    private LotteryItem litem_pan1;
    /// <summary>
    /// Results are written by draw position, so this list needs at least ten entries for a full
    /// ten-draw.
    /// </summary>
    [SerializeField]
    private List<LotteryItem> litem_list_pan2;
    [SerializeField]
    private GameObject btn_pan1_again;
    [SerializeField]
    private GameObject btn_pan2_again;
    [SerializeField]
    private GameObject btn_back;
    /// <summary>
    /// ShowFreeOrPay shows either the pay or the free object of each single-draw button, based on
    /// the saved free flags.
    /// </summary>
    [SerializeField]
    private GameObject gold_one_pay;
    [SerializeField]
    private GameObject gold_one_free;
    [SerializeField]
    private UILabel lab_gold_one;
    [SerializeField]
    private UILabel lab_gold_ten;
    [SerializeField]
    private GameObject diamond_one_pay;
    [SerializeField]
    private GameObject diamond_one_free;
    [SerializeField]
    private UILabel lab_diamond_one;
    [SerializeField]
    private UILabel lab_diamond_ten;
    [SerializeField]
    private ParticleSystem ps1;
    [SerializeField]
    private ParticleSystem ps2;
    [SerializeField]
    private ParticleSystem ps3;
    [SerializeField]
    private ParticleSystem ps4;
    /// <summary>
    /// psList and psList2 are hidden in Start and in ClosePs; psList2 is also indexed by draw
    /// position, so it needs ten entries as well.
    /// </summary>
    [SerializeField]
    private List<ParticleSystem> psList;
    [SerializeField]
    private List<ParticleSystem> psList2;
    /// <summary>
    /// The pay icon and label pairs show current currency against box cost, with the "2" pair for
    /// ten-draws and the "1" pair for single draws; ShowGoldOrDiamond fills them.
    /// </summary>
    [SerializeField]
    private UISprite sp_PayIcon2;
    [SerializeField]
    private UILabel lab_Num2;
    [SerializeField]
    private UISprite sp_PayIcon1;
    [SerializeField]
    private UILabel lab_Num1;
    [SerializeField]
    private UISprite Mask;//屏蔽点击
    /// <summary>
    /// This stays null until Show runs, yet ShowAwards and both draw coroutines dereference it.
    /// </summary>
    private LotteryManager lotterymgr = null;
    /// <summary>
    /// currpaytype and currentbox remember the last draw so the "again" buttons can repeat it and
    /// ShowGoldOrDiamond can show its cost.
    /// </summary>
    private LotteryPayType currpaytype;
    private LotteryAward currentAward;
    private List<LotteryAward> currentList;
    /// <summary>
    /// Set while setTime1 is running, which yields one frame per draw, so a second ten-draw click
    /// is ignored until it finishes.
    /// </summary>
    private bool isDrawingTen = false;
    /// <summary>
    /// Every award icon is loaded under this group key, so OnClick_btn_pan2_again and OnDestroy can
    /// unload all of them in one call.
    /// </summary>
    public const int groupid = 10086;
    /// <summary>
    /// Extra weight given to each boxAwardId 4 entry during ten-draws. A diamond ten-draw that
    /// yields no such award adds 150 to it, and drawing one resets it to 0.
    /// </summary>
    private int balanceWeight = 0;
    private Lottery_box currentbox;
    private Lottery_box box1;
    private Lottery_box box2;
    private Lottery_box box3;
    private Lottery_box box4;
    private AudioManager audioMgr;
    private UILabel TipsDetails_Name;
    private UILabel TipsDetails_Desc;
    public static Panel_lottery Instance { get; private set; }
    /// <summary>
    /// Picks one id uniformly from a fixed list, using the second list when
    /// InstanceHolder.IsVersion2() is true; the int Range excludes its upper bound, so the index
    /// always stays inside the array.
    /// </summary>
    int RamdomGodPkmId()
    {
        int[] godList = new int[]{ 10070, 10071, 10072, 10073,10089 ,10108,10127,10178};
        if (InstanceHolder.IsVersion2())
        {
            godList = new int[] { 10153, 10154, 10155, 10156, 10157, 10158,10159 };
        }
        int index = UnityEngine.Random.Range(0, godList.Length);
        return godList[index];
    }
    /// <summary>
    /// Setting Instance in Awake makes it available before any other script's Start runs.
    /// </summary>
    void Awake()
    {
        Mask.gameObject.SetActive(false);
        Instance = this;
    }
    private void Start()
    {
        // Wires every button, caches the detail labels found by child name, and hides all effects
        // and result slots until a draw turns them on.
        currentList = new List<LotteryAward>();
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        UnifiedChange.ResetShader(ps1.transform);
        UnifiedChange.ResetShader(ps2.transform);
        UnifiedChange.ResetShader(ps3.transform);
        UIEventListener.Get(btn_gold_one).onClick = OnClick_btn_gold_one;
        UIEventListener.Get(btn_gold_ten).onClick = OnClick_btn_gold_ten;
        UIEventListener.Get(btn_diamond_one).onClick = OnClick_btn_diamond_one;
        UIEventListener.Get(btn_diamond_ten).onClick = OnClick_btn_diamond_ten;
        UIEventListener.Get(btn_return).onClick = OnClick_btn_return;

        UIEventListener.Get(btn_back).onClick = Onclick_btn_back;
        UIEventListener.Get(btn_pan1_again).onClick = OnClick_btn_pan1_again;
        UIEventListener.Get(btn_pan2_again).onClick = OnClick_btn_pan2_again;

        //以下是TIps面板
        UIEventListener.Get(TipsObjOpen).onClick = OnClick_TipsObjOpen;
        UIEventListener.Get(TipsObjBack).onClick = OnClick_TipsObjClose;
        UIEventListener.Get(TipsCheck1).onClick = OnClick_TipsCheck1;
        UIEventListener.Get(TipsCheck10).onClick = OnClick_TipsCheck10;
        UIEventListener.Get(TipsBtnCoin).onClick = OnClick_TipsBtnCoin;
        UIEventListener.Get(TipsBtnDiamond).onClick = OnClick_TipsBtnDiamond;
        
        GameObject ClickPanObj = TipsObjDetails.transform.Find("Close").gameObject;
        UIEventListener.Get(ClickPanObj).onClick = OnClick_ClickTipsDetailsObj;
        TipsDetails_Name = (TipsObjDetails.transform.Find("name")).GetComponent<UILabel>();
        TipsDetails_Desc = (TipsObjDetails.transform.Find("desc")).GetComponent<UILabel>();
        UnifiedChange.ResetShader(ps4.transform);

        for (int i = 0; i < psList.Count; i++)
        {
            UnifiedChange.ResetShader(psList[i].transform);
            psList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < litem_list_pan2.Count; i++)
        {
            litem_list_pan2[i].SetInfo(null, string.Empty, 0, false);
        }

        for (int i = 0; i < psList2.Count; i++)
        {
            UnifiedChange.ResetShader(psList2[i].transform);
            psList2[i].gameObject.SetActive(false);
        }


        // The initial tips grid shows award list 1; it reads lotterymgr, which only Show assigns,
        // so Show must be called before this Start runs.
        ShowAwards(new int[] { 1 });

    }
    /// <summary>
    /// Rebuilds the tips grid by cloning TipsPreIcon once for each award of the given award list
    /// ids, in the order given, with six cells per row.
    /// </summary>
    private void ShowAwards(int[] TypeID)
    {
        // The template is turned on so its clones start active, then turned off again at the end
        // so only the clones remain visible.
        TipsPreIcon.SetActive(true);
        //先把目录下原有复制的全部销毁
        Transform Content = TipsPreIcon.transform.parent;
        // Every child except the template named "Icon" is removed; Destroy takes effect at the end
        // of the frame, so the loop still visits each child.
        foreach (Transform item in Content)
        {
            string itemname = item.gameObject.name;
            if (itemname!="Icon")
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }
        //在传入TipsID，合并在一个List中
        List<LotteryAward> awardList = new List<LotteryAward>();
        int len2 = TypeID.Length;
        for (int j = 0; j < len2; j++)
        {
            awardList.AddRange(lotterymgr.GetLotteryAward(TypeID[j]));
        }
        int len = awardList.Count;

        Vector3 PreLocalPosition = TipsPreIcon.transform.localPosition;
        // Cells are spaced by the template width plus 10 in both directions.
        int Pre_width = TipsPreIcon.GetComponent<UISprite>().width+10;
        int rowing = -1;
        for (int i = 0; i < len; i++)
        {
            Vector3 insLocalPosition = PreLocalPosition;
            // For example, i = 7 gives column 1, and rowing is 1 because it was incremented at i =
            // 0 and i = 6, so the cell sits one step right of and one step below the template.
            int Column_num = i % 6;
            if (Column_num == 0)
            {
                rowing += 1;
            }
            //水平方向
            insLocalPosition.x += Pre_width * Column_num;
            //垂直方向
            insLocalPosition.y -= Pre_width * rowing;
            GameObject awardGo = UnityEngine.Object.Instantiate(TipsPreIcon, Content);
            awardGo.transform.localPosition = insLocalPosition;
            LotteryAward award = awardList[i];
            //button的名字为hashID
            int hashId = award.hashId;
            // The award's hashId is stored in the name so OnClick_Item_Desc can parse it back on
            // click.
            awardGo.name = hashId.ToString();
            //该效果的数量
            awardGo.transform.Find("Label").GetComponent<UILabel>().text = award.amount.ToString();
            //点击复制显示自己的名字和描述
            UIEventListener.Get(awardGo).onClick = OnClick_Item_Desc;
            //判断hashId为宝可梦还是小物品道具
            if (hashId>=10000)
            {
                //宝可梦
                PokemonDataInDB pdata = PokemonMgr.Instance.GetPokemonDataInDB(hashId);
                string awardName = pdata.icon;
                if (awardName==null)
                {
                    awardGo.transform.Find("cont_monster").gameObject.SetActive(false);
                }
                else
                {
                    awardGo.transform.Find("cont_monster").GetComponent<UISprite>().spriteName = awardName;
                    // Awards from list 2 or 4 get HighlightColor on the cell background.
                    if (award.boxAwardId == 2 || award.boxAwardId == 4)
                    {
                        awardGo.GetComponent<UISprite>().color = HighlightColor;
                    }
                }
                // The continue skips the item branch, so each cell keeps exactly one of
                // cont_monster or cont_item visible.
                awardGo.transform.Find("cont_item").gameObject.SetActive(false);
                continue;
            }
            // Ids below 10000 are looked up as items instead of creatures.
            Item itemdata = MonoSingleton<ItemMgr>.Instance.GetItem(hashId);
            string itemName = itemdata.database.icon;
            if (itemName==null)
            {
                awardGo.transform.Find("cont_item").gameObject.SetActive(false);
            }
            else
            {
                awardGo.transform.Find("cont_item").GetComponent<UISprite>().spriteName = itemName;
                if (award.boxAwardId == 2 || award.boxAwardId == 4)
                {
                    awardGo.GetComponent<UISprite>().color = HighlightColor;
                }
            }
            awardGo.transform.Find("cont_monster").gameObject.SetActive(false);
        }
        TipsPreIcon.SetActive(false);
        // The scroll view is the template's grandparent; ResetPosition moves it back to the start
        // after the content changes.
        GameObject Scrollview = Content.gameObject.transform.parent.gameObject;
        Scrollview.GetComponent<UIScrollView>().ResetPosition();
    }
    //点击复制，显示内容
    private void OnClick_Item_Desc(GameObject go)
    {
        // Reads the hashId that ShowAwards wrote into the cell name and uses the same 10000 split
        // to choose creature or item data for the detail labels.
        int HashId = int.Parse(go.name);
        TipsObjDetails.SetActive(true);
        //判断hashId是宝可梦还是物品
        if (HashId>=10000)
        {
            PokemonDataInDB pdata = PokemonMgr.Instance.GetPokemonDataInDB(HashId);
            string pokemonName = pdata.GetName();
            TipsDetails_Name.text = pokemonName;
            string pokemonDesc = pdata.GetDesc();
            TipsDetails_Desc.text = pokemonDesc;
            return;
        }
        Item itemdata = MonoSingleton<ItemMgr>.Instance.GetItem(HashId);
        string itemName = itemdata.GetName();
        TipsDetails_Name.text = itemName;
        string itemDesc = itemdata.GetDesc();
        TipsDetails_Desc.text = itemDesc;
    }
    private void OnClick_ClickTipsDetailsObj(GameObject go)
    {
        TipsObjDetails.SetActive(false);
    }
    //点击Tips面板上的金币按钮
    private void OnClick_TipsBtnCoin(GameObject go)
    {
        //设置按钮状态
        TipsBtnCoin.GetComponent<UISprite>().spriteName = "a13";
        // The sprite name "a13" marks the chosen currency; OnClick_TipsCheck1 and
        // OnClick_TipsCheck10 read the coin button's sprite to tell gold from diamond.
        TipsBtnDiamond.GetComponent<UISprite>().spriteName = "a12";
        //显示
        ShowAwards(new int[] { 1 });
        // Switching currency always returns the preview to the single-draw view.
        ChangeStatusForOne();
    }
    private void OnClick_TipsBtnDiamond(GameObject go)
    {
        TipsBtnDiamond.GetComponent<UISprite>().spriteName = "a13";
        TipsBtnCoin.GetComponent<UISprite>().spriteName = "a12";
        //显示
        ShowAwards(new int[] { 3 });
        ChangeStatusForOne();
    }
    /// <summary>
    /// Shows award list 1 for gold or list 3 for diamond, the same lists the single-draw boxes roll
    /// on.
    /// </summary>
    private void OnClick_TipsCheck1(GameObject go)
    {
        ChangeStatusForOne();
        //显示所有的可能性
        //判断金币或钻石状态下，选择对应的抽奖箱子id
        if (TipsBtnCoin.GetComponent<UISprite>().spriteName == "a13")
        {
            ShowAwards(new int[] { 1 });
        }
        else
        {
            ShowAwards(new int[] { 3 });
        }
    }
    private void ChangeStatusForOne()
    {
        TipsCheck1.transform.Find("Selected").gameObject.SetActive(true);
        TipsCheck10.transform.Find("Selected").gameObject.SetActive(false);
    }
    private void OnClick_TipsCheck10(GameObject go)
    {
        ChangeStatusForTen();
        //显示所有的可能性
        if (TipsBtnCoin.GetComponent<UISprite>().spriteName=="a13")
        {
            // The ten-draw preview lists two award lists, with list 2 or 4 first; those are the
            // lists whose cells get highlighted.
            ShowAwards(new int[] { 2,1 });
        }
        else
        {
            ShowAwards(new int[] { 4,3 });
        }
    }

    private void ChangeStatusForTen()
    {
        TipsCheck10.transform.Find("Selected").gameObject.SetActive(true);
        TipsCheck1.transform.Find("Selected").gameObject.SetActive(false);

    }
    private void OnClick_TipsObjOpen(GameObject go)
    {
        //显示Tips面板
        TipsObj.SetActive(true);
    }
    private void OnClick_TipsObjClose(GameObject go)
    {
        TipsObj.SetActive(false);
    }
    /// <summary>
    /// Hides the effects left over from a previous round.
    /// </summary>
    void ClosePs()
    {
        for (int i = 0; i < psList2.Count; i++)
        {
            psList2[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < psList.Count; i++)
        {
            psList[i].gameObject.SetActive(false);
        }

    }
    void OnClick_btn_gold_one(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        // ShowGoldOrDiamond can run right after this call because StartCoroutine runs setTime0 up
        // to its only yield, at the end, so currentbox and currpaytype are already updated.
        LotteryOnce(box1, LotteryPayType.Gold);
        ShowGoldOrDiamond(sp_PayIcon1, lab_Num1);
    }
    void OnClick_btn_gold_ten(GameObject go)
    {
        LotteryTen(box2, LotteryPayType.Gold);
        balanceWeight = 0;
        audioMgr.ClickPlay(SoundType.Click);
        ShowGoldOrDiamond(sp_PayIcon2, lab_Num2);
    }
    void OnClick_btn_diamond_one(GameObject go)
    {
        LotteryOnce(box3, LotteryPayType.Diamond);
        audioMgr.ClickPlay(SoundType.Click);
        ShowGoldOrDiamond(sp_PayIcon1, lab_Num1);
    }
    void OnClick_btn_diamond_ten(GameObject go)
    {
        LotteryTen(box4, LotteryPayType.Diamond);
        audioMgr.ClickPlay(SoundType.Click);
        ShowGoldOrDiamond(sp_PayIcon2, lab_Num2);
    }
    void OnClick_btn_return(GameObject go)
    {
        // Removes the whole panel through GameUIControl and hides the money bar that Show turned
        // on.
        GameUIControl.Instance.DeletePanel(gameObject);
        audioMgr.ClickPlay(SoundType.Click);
        Panel_Money.Instance.Show(false);
    }
    void OnClick_btn_pan1_again(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        
        LotteryOnce(currentbox, currpaytype);
        ShowGoldOrDiamond(sp_PayIcon1, lab_Num1);
    }
    void OnClick_btn_pan2_again(GameObject go)
    {
        // Unloads the previous round's icons before loading a new set of ten into the same group.
        ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupid);
        audioMgr.ClickPlay(SoundType.Click);
        LotteryTen(currentbox, currpaytype);
        ShowGoldOrDiamond(sp_PayIcon2, lab_Num2);
    }
    void Onclick_btn_back(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        root.SetActive(true);
        root2.SetActive(false);
        // The free-draw flags may have been used up, so the single-draw buttons are refreshed when
        // returning to the choice view.
        ShowFreeOrPay();
    }
    /// <summary>
    /// Single draws have no re-entry guard; each click starts its own coroutine.
    /// </summary>
    void LotteryOnce(Lottery_box box, LotteryPayType type)
    {
        StartCoroutine(setTime0(box, type));
    }
    /// <summary>
    /// The flag is cleared at the end of setTime1 and in OnDisable.
    /// </summary>
    void LotteryTen(Lottery_box box, LotteryPayType type)
    {
        if (isDrawingTen)
        {
            return;
        }
        isDrawingTen = true;
        StartCoroutine(setTime1(box, type));
    }
    /// <summary>
    /// Single draw. It checks and charges the cost, rolls one weighted award from the box's award
    /// lists and shows it in litem_pan1.
    /// </summary>
    IEnumerator setTime0(Lottery_box box, LotteryPayType type)
    {
        if (box!=null)
        {
            currentbox = box;
            currpaytype = type;
            int currentAmount = 0;
            // A pending free draw sets the cost to 0, so the balance check below passes for any
            // balance.
            int num = (int)(box.amount);
            if (currpaytype == LotteryPayType.Gold)
            {
                currentAmount = DataManager.I.currData.GetGold();
                if (DataManager.I.currData.CoinLotteryForFree)
                {
                    num = 0;
                }
            }
            else if (currpaytype == LotteryPayType.Diamond)
            {
                currentAmount = DataManager.I.currData.GetDiamond();
                if (DataManager.I.currData.DiamondLotteryForFree)
                {
                    num = 0;
                }
            }
            // When the balance is too low, nothing is charged and a localized mall tip is shown
            // for the matching currency.
            if (currentAmount >= num)
            {
                balanceWeight = 0;
                ShowGoldOrDiamond(sp_PayIcon1, lab_Num1);
                root.SetActive(false);
                root2.SetActive(true);
                pan1.SetActive(true);
                pan2.SetActive(false);
                if (currpaytype == LotteryPayType.Gold)
                {
                    // A free draw uses up its flag instead of charging the currency.
                    if (!DataManager.I.currData.CoinLotteryForFree)
                    {
                        DataManager.I.currData.ChangeGold(-num);
                    }
                    else
                    {
                        DataManager.I.currData.CoinLotteryForFree = false;
                    }
                }
                else if (currpaytype == LotteryPayType.Diamond)
                {
                    if (!DataManager.I.currData.DiamondLotteryForFree)
                    {
                        DataManager.I.currData.ChangeDiamond(-num);
                    }
                    else
                    {
                        DataManager.I.currData.DiamondLotteryForFree = false;
                    }
                }
                //weight
                int weight_total = 0;
                List<int> awardids = currentbox.boxAwardIds;
                List<LotteryAward> awardList = new List<LotteryAward>();
                int len = awardids.Count;
                for (int i = 0; i < len; i++)
                {
                    awardList.AddRange(lotterymgr.GetLotteryAward(awardids[i]));
                }

                int len2 = awardList.Count;
                for (int i = 0; i < len2; i++)
                {
                    weight_total += awardList[i].weight;
                }
                // The roll covers 1 to weight_total. For example, with weights 50, 30 and 20 and a
                // roll of 65, the running totals are 50 (no) and 80 (yes), so the second award
                // wins.
                int num1 = UnityEngine.Random.Range(1, 1 + weight_total);
                int countWeight2 = 0;
                for (int i = 0; i < len2; i++)
                {
                    countWeight2 += awardList[i].weight;
                    if (num1 <= countWeight2)
                    {
                        currentAward = awardList[i];
                        break;
                    }
                }
                if (currentAward == null)
                {
                    Debug.LogWarning("currentAward为空");
                }
                else
                {
                    // A list-4 win is replaced by a random creature id from RamdomGodPkmId with
                    // amount 1.
                    if (currentAward.boxAwardId == 4)
                    {
                        currentAward = new LotteryAward()
                        {
                            hashId = RamdomGodPkmId(),
                            amount = 1,
                            boxAwardId = 4
                        };
                    }
                    // The trailing 1 makes SetAwards save the game once the icon has loaded.
                    SetAwards(litem_pan1, currentAward.hashId, currentAward.amount, false, 1);
                }
            }
            else
            {
                if (currpaytype == LotteryPayType.Gold)
                {
                    // 额度不足,金币
                    GetAwardsManager.Instance.SetMallTips(Localization.Get("k8230"));
                }
                else
                {
                    // 额度不足,钻石
                    GetAwardsManager.Instance.SetMallTips(Localization.Get("k8229"));
                }

            }
        }
        else
        {
            Debug.LogWarning("获取宝箱失败");
        }
        // All work happens before this single yield, so the result is already shown when
        // StartCoroutine returns.
        yield return new WaitForSeconds(0.1f);
    }
    /// <summary>
    /// Ten-draw. It ignores the free flags, charges box.amount once, then rolls ten weighted
    /// awards, yielding one frame between rolls.
    /// </summary>
    IEnumerator setTime1(Lottery_box box, LotteryPayType type)
    {
        if (box != null)
        {
            currpaytype = type;
            currentbox = box;
            int currentAmount = 0;
            if (currpaytype == LotteryPayType.Gold)
            {
                currentAmount = DataManager.I.currData.GetGold();
                // Gold ten-draws reset the bonus here, so balanceWeight only builds up across
                // diamond ten-draws.
                balanceWeight = 0;
            }
            else if(currpaytype == LotteryPayType.Diamond)
            {
                currentAmount = DataManager.I.currData.GetDiamond();
            }
            if (currentAmount >= box.amount)
            {
                ClosePs();
                root.SetActive(false);
                root2.SetActive(true);
                pan1.SetActive(false);
                pan2.SetActive(true);
                ShowGoldOrDiamond(sp_PayIcon2, lab_Num2);

                if (currpaytype == LotteryPayType.Gold)
                {
                    DataManager.I.currData.ChangeGold(-(int)box.amount);
                }
                else if (currpaytype == LotteryPayType.Diamond)
                {
                    DataManager.I.currData.ChangeDiamond(-(int)box.amount);
                }

                //隐藏物品列表
                for (int i = 0; i < litem_list_pan2.Count; i++)
                {
                    litem_list_pan2[i].SetInfo(null, string.Empty, 0, false);

                }
                int totalweight = 0;
                List<int> awardids = box.boxAwardIds;
                List<LotteryAward> awardList = new List<LotteryAward>();
                int len = awardids.Count;
                for (int i = 0; i < len; i++)
                {
                    awardList.AddRange(lotterymgr.GetLotteryAward(awardids[i]));
                }

                int len2 = awardList.Count;
                // The total adds balanceWeight once for every boxAwardId 4 entry, just as the
                // running total below does, so the roll range matches all entries. For example,
                // weights 90 and 10 with the second from list 4 and balanceWeight 150 give a total
                // of 250; rolls 1 to 90 pick the first entry and 91 to 250 pick the second.
                for (int i = 0; i < len2; i++)
                {
                    if (awardList[i].boxAwardId==4)
                    {
                        totalweight += awardList[i].weight+balanceWeight;
                        continue;
                    }
                    totalweight += awardList[i].weight;
                }
                int countWeight = 0;
                currentList = new List<LotteryAward>();
                bool isImpor = false;
                for (int i = 0; i < 10; i++)
                {
                    // Pauses one frame per roll, which is why isDrawingTen is needed while this
                    // loop runs.
                    yield return 1;

                    countWeight = 0;
                    var tmpawa =1 + totalweight ;
                    int num1 = UnityEngine.Random.Range(1, tmpawa);
                    for (int j = 0; j < len2; j++)
                    {
                        countWeight += awardList[j].weight;
                        if (awardList[j].boxAwardId == 4)
                        {
                            //同上插入的平衡机制。
                            countWeight += balanceWeight;
                        }
                        if (num1 <= countWeight)
                        {
                            if (awardList[j].boxAwardId==4)
                            {
                                isImpor = true;
                                // A list-4 entry with hashId 5000 becomes a random creature from
                                // RamdomGodPkmId; any other list-4 entry is added as it is.
                                if (awardList[j].hashId==5000)
                                {
                                    currentList.Add(new LotteryAward()
                                    {
                                        hashId = RamdomGodPkmId(),
                                        amount = 1,
                                        boxAwardId = 4
                                    });
                                }
                                else
                                {
                                    currentList.Add(awardList[j]);
                                }
                            }
                            else
                            {
                                currentList.Add(awardList[j]);

                            }
                            break;
                        }
                    }
                    // Stops as soon as ten awards are collected.
                    if (currentList.Count == 10)
                    {
                        break;
                    }
                }
                // Any list-4 award resets the bonus; otherwise only diamond ten-draws raise it by
                // 150.
                if (isImpor)
                {
                    balanceWeight = 0;
                }
                else if (currpaytype ==LotteryPayType.Diamond)
                {
                    balanceWeight += 150;
                }

                if (currentList.Count != 10)
                {
                    Debug.LogWarning("循环出错");
                }

                int len3 = currentList.Count;
                // Plays the slot effect for each list-4 award. Only the last slot passes index 1,
                // so the game is saved once, after the final icon loads.
                for (int i = 0; i < len3; i++)
                {
                    if (currentList[i].boxAwardId==4)
                    {
                        psList2[i].gameObject.SetActive(true);
                        psList2[i].Play();
                    }
                    if (i == len3 - 1)
                    {
                        SetAwards(litem_list_pan2[i], currentList[i].hashId, currentList[i].amount, true, 1);
                    }
                    else
                    {
                        SetAwards(litem_list_pan2[i], currentList[i].hashId, currentList[i].amount, true);
                    }
                }
            }
            else
            {
                if (currpaytype == LotteryPayType.Gold)
                {
                    // 额度不足,金币
                    GetAwardsManager.Instance.SetMallTips(Localization.Get("k8230"));
                }
                else
                {
                    // 额度不足,钻石
                    GetAwardsManager.Instance.SetMallTips(Localization.Get("k8229"));
                }

            }
        }
        else
        {
            Debug.LogWarning("获取宝箱失败");
        }
        // The flag is cleared on every path, including a low balance or a null box.
        isDrawingTen = false;
        yield return new WaitForSeconds(0.1f);

    }
    /// <summary>
    /// Grants one award and shows it in a result slot. An id found by ItemMgr is treated as an
    /// item; otherwise it is looked up as a creature.
    /// </summary>
    void SetAwards(LotteryItem lotteyItem, int hashId, int amount, bool isMuch, int index = 0)
    {
        Item item = MonoSingleton<ItemMgr>.Instance.GetItem(hashId);
        string xAmount = string.Empty;

        // Amounts above 1 add a suffix to the shown name, so amount 3 gives " x3".
        if (amount > 1)
        {
            xAmount = " x" + amount;
        }

        if (item != null)
        {
            // The icon loads asynchronously; isMuch selects the SetInfo overload for ten-draw
            // slots, and a non-zero index saves the game inside the callback.
            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(item.database.icon, groupid, tex =>
            {
                if (tex != null)
                {
                    if (isMuch)
                    {
                        lotteyItem.SetInfo(tex, item.GetName() + xAmount, 120, true);
                    }
                    else
                    {
                        lotteyItem.SetInfo(tex, 120, item.GetName() + xAmount);
                    }
                    if (index != 0)
                    {
                        DataManager.I.TrySaveGameData();
                    }
                }
                else
                {
                    Debug.LogWarning("图片加载失败");
                }
            });
            // The item is granted right away, without waiting for the icon to load.
            item.ApplyUsingInLottery(amount);
        }
        else
        {
            // 精灵数据应在此添加
            PokemonDataInDB pd = PokemonMgr.Instance.GetPokemonDataInDB(hashId);
            if (pd != null)
            {
                // A creature is generated, then made to try a new skill. If CapturePokemon returns
                // false, the panel goes back to the choice view and no icon is loaded.
                PokemonData data = pd.RandomPokemon(1);
                
                data.TryLearnNewSkill();
                if (!DataManager.I.currData.CapturePokemon(data))
                {
                    root.SetActive(true);
                    root2.SetActive(false);
                    Debug.LogWarning("获得精灵失败");
                    return;
                }
                ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(pd.image, groupid, tex =>
               {
                   if (tex != null)
                   {
                       if (isMuch)
                       {
                           lotteyItem.SetInfo(tex, pd.GetName()+ xAmount, 200,true,false);
                       }
                       else
                       {
                           lotteyItem.SetInfo(tex,200, pd.GetName() + xAmount);
                       }
                       if (index != 0)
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
                Debug.LogWarning("奖励获取失败:hashId:" + hashId);
            }
        }
    }
    /// <summary>
    /// Each single-draw button shows either its pay or its free look, based on the saved free
    /// flags.
    /// </summary>
    void ShowFreeOrPay()
    {
        if (DataManager.I.currData.CoinLotteryForFree)
        {
            //hide gold pay
            gold_one_pay.SetActive(false);
            gold_one_free.SetActive(true);
        }
        else
        {
            gold_one_pay.SetActive(true);
            gold_one_free.SetActive(false);
        }
        if (DataManager.I.currData.DiamondLotteryForFree)
        {
            diamond_one_pay.SetActive(false);
            diamond_one_free.SetActive(true);
        }
        else
        {
            diamond_one_pay.SetActive(true);
            diamond_one_free.SetActive(false);
        }
    }
    /// <summary>
    /// Entry point that must run before any draw. Boxes 1 to 4 are used by the gold single, gold
    /// ten, diamond single and diamond ten buttons, and the ten-draw cost labels come from boxes 2
    /// and 4.
    /// </summary>
    public void Show()
    {
        lotterymgr = MonoSingleton<LotteryManager>.Instance;
        Panel_Money.Instance.Show(true);
        box1 = lotterymgr.GetBox(1);
        box2 = lotterymgr.GetBox(2);
        box3 = lotterymgr.GetBox(3);
        box4 = lotterymgr.GetBox(4);
        ShowFreeOrPay();
        lab_gold_ten.text = box2.amount.ToString();
        lab_diamond_ten.text = box4.amount.ToString();
        ps1.Play();
        ps2.Play();
        ps3.Play();

        root.SetActive(true);
        root2.SetActive(false);
    }
    void ShowGoldOrDiamond(UISprite sp_PayIcon, UILabel lab_Num)
    {
        // The label reads balance over cost, so a balance of 1200 gold and a box cost of 100 shows
        // "1200/100".
        if (currpaytype == LotteryPayType.Gold)
        {
            //show gold
            sp_PayIcon.spriteName = "lottery (13)";
            int currentAmount = DataManager.I.currData.GetGold();
            lab_Num.text = currentAmount + "/" + currentbox.amount;
        }
        else
        {
            //show diamond
            sp_PayIcon.spriteName = "lottery (2)";
            int currentAmount = DataManager.I.currData.GetDiamond();
            lab_Num.text = currentAmount + "/" + currentbox.amount;
        }
    }
    /// <summary>
    /// Unity stops a behaviour's coroutines when its object is disabled, so setTime1 would never
    /// clear the flag; it is cleared here instead.
    /// </summary>
    void OnDisable()
    {
        isDrawingTen = false;
    }
    void OnDestroy()
    {
        Instance = null;
        // The texture manager is checked first because the panel may be destroyed after that
        // manager.
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupid);
        }
    }

    /// <summary>
    /// Returns the elements in random order by taking a random remaining element until none are
    /// left. Remove drops the first equal value, so with duplicates the result still holds the same
    /// values. The seed is the current millisecond (0 to 999), so each list has at most 1000
    /// possible outcomes.
    /// </summary>
    public static List<T> GetRandomList<T>(List<T> inputList)
    {
        T[] PreLotteryItems = new T[inputList.Count];
        inputList.CopyTo(PreLotteryItems);
        List<T> detList = new List<T>();
        detList.AddRange(PreLotteryItems);
        List<T> selectList = new List<T>();
        System.Random ram = new System.Random(DateTime.Now.Millisecond);
        while (detList.Count > 0)
        {
            int index = ram.Next(0, detList.Count);
            T t = detList[index];
            detList.Remove(t);
            selectList.Add(t);
        }
        return selectList;
    }




}
