/*
 * Drives a backpack panel that lists the player's items on eight tabbed pages, shows the selected
 * item's details, and lets the player sell it or use it. Start builds one item list per page from
 * the game data, wires every button, and calls ChangeShow. ChangeShow filters the current page,
 * resizes the node grid through AdjustNodes and selects a node through DefaultSel. Tab clicks,
 * sales and uses all run ChangeShow again. The static OpenBPrec flag must be set before Start
 * runs: it switches the panel to an alternate skin, takes page lists from an
 * ItemCompositionDataMgr and adds unlock and blend buttons, and CloseIn clears it. currPage and
 * currentIndex are the shared state that ties the page, the grid and the detail panel together.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ảء
/// </summary>
public class Panel_Backpack : MonoBehaviour
{
    public GameObject btnReturn;

    /// <summary>
    /// Page tabs. Each tab's GameObject name is parsed as the page index in SelFordClick and
    /// SelFordClickTiaoHe, so the names must be integers that index both itemDatas and itNameKeys.
    /// </summary>
    public List<UISprite> selFordList;
    /// <summary>
    /// The tab currently drawn as selected; the tab handlers restore its sprite and depth before
    /// they highlight the clicked tab.
    /// </summary>
    private UISprite currSFord;

    /// <summary>
    /// Parent of the grid nodes; CreateNode attaches clones here, and its UITable is repositioned
    /// after the node count changes.
    /// </summary>
    public Transform nodesParent;

    /// <summary>
    /// ڵ
    /// </summary>
    public List<ItemNode> itemNodeList;
    /// <summary>
    /// Я
    /// </summary>
    public Transform itemDesPanel;

    /// <summary>
    /// Ʒ
    /// </summary>
    public UILabel itemName;

    /// <summary>
    /// Ʒ
    /// </summary>
    public UILabel itemNumber;

    /// <summary>
    /// Description label. Its grandparent must carry a UIScrollView, which is reset each time this
    /// text changes.
    /// </summary>
    public UILabel itemDes;

    /// <summary>
    /// Unit sale price as text; ShowSellVal parses it back to an int, so it must hold a number
    /// whenever the sell panel is used.
    /// </summary>
    public UILabel priceL;

    /// <summary>
    /// Icon of the selected item; ChangeShow hides it when the page has no items.
    /// </summary>
    public UISprite iconDes;
    /// <summary>
    /// Page-type icon shown in place of iconDes when the page has no items.
    /// </summary>
    public UISprite sp_iconDes;
    /// <summary>
    /// Activated when DefaultSel selects an item and hidden again by SetDefault.
    /// </summary>
    public GameObject text_forHave;

    /// <summary>
    /// ۰ť
    /// </summary>
    public GameObject btnSell;

    /// <summary>
    /// ͣť
    /// </summary>
    public GameObject btnUse;

    /// <summary>
    /// ť
    /// </summary>
    public GameObject btnMall;

    /// <summary>
    /// ť
    /// </summary>
    public GameObject btnRec;

    /// <summary>
    /// ص
    /// </summary>
    public GameObject btnblend;

    /// <summary>
    /// Ʒ   ģ飩
    /// </summary>
    public UILabel itemType;

    /// <summary>
    /// ䷽
    /// </summary>
    private ItemCompositionDataMgr mgr;

    /// <summary>
    /// Ƿ򿪵
    /// </summary>
    public static bool OpenBPrec = false;

    /// <summary>
    /// ѡ
    /// </summary>
    private string OpenMatreials;

    /// <summary>
    /// ѡԪ/ʯ
    /// </summary>
    private int MatreialsType;

    /// <summary>
    /// ߵ
    /// </summary>
    public static int ComItemID;

    /// <summary>
    /// Ƿ
    /// </summary>
    public static bool Itemcombool = false;

    #region 

    /// <summary>
    /// ߱
    /// </summary>
    public GameObject sellPanel;

    /// <summary>
    /// ߹رմ˰ť
    /// </summary>
    public GameObject sellClose;

    /// <summary>
    /// ۳ť
    /// </summary>
    public GameObject btnAdd;

    /// <summary>
    /// ۼťҲǰť
    /// </summary>
    public GameObject btnCut;

    /// <summary>
    /// ۵޵ť
    /// </summary>
    public GameObject btnMax;

    /// <summary>
    /// Ʒͼ
    /// </summary>
    public UISprite iconSell;

    /// <summary>
    /// Ʒ
    /// </summary>
    public UILabel itemNameS;

    /// <summary>
    /// Ʒ
    /// </summary>
    public UILabel itemNumberS;

    /// <summary>
    /// ࣬͵ʾ
    /// </summary>
    public UILabel sellCountL;

    /// <summary>
    /// Ʒ//ͷʾ
    /// </summary>
    public UILabel priceSL;

    /// <summary>
    /// //ͷʾ
    /// </summary>
    public UILabel gainL;

    /// <summary>
    /// ijֵ
    /// </summary>
    public UIScrollView ui_ScrollView;
    /// <summary>
    ///ЧȷŤ
    /// </summary>
    public GameObject btn_SellConfirm;

    /// <summary>
    /// Quantity chosen in the sell panel. It is set to 1 when the panel opens, stepped by the
    /// hold-to-repeat coroutines between 0 and the owned amount, and subtracted from the stock on
    /// confirm.
    /// </summary>
    private int sellCount;
    #region ʾ
    /// <summary>
    /// ʾ
    /// </summary>
    public GameObject Tips_panel;

    /// <summary>
    /// ʾȷŤ
    /// </summary>
    public GameObject btn_tips_Confirm;
    /// <summary>
    /// ʾλ
    /// </summary>
    public UILabel lab_tips_content;
    #endregion
    #endregion

    /// <summary>
    /// ѡнڵ
    /// </summary>
    private ItemNode currSel;

    /// <summary>
    /// ÿŵ
    /// </summary>
    private List<List<ItemData>> itemDatas;

    /// <summary>
    /// ÿҳӦı
    /// </summary>
    private string[] itNameKeys;

    /// <summary>
    /// Ʒ
    /// </summary>
    Item item;

    /// <summary>
    /// ʾλ
    /// </summary>
    private Vector3 isSellVec;

    /// <summary>
    /// ʾλ
    /// </summary>
    private Vector3 isNotSellVec;


    /// <summary>
    /// ʾʹð屣¼ǰťλ
    /// </summary>
    private Vector3 isNotUseVec;

    /// <summary>
    /// ʾʹð屣¼ǰťλ
    /// </summary>
    private Vector3 isUseVec;

    /// <summary>
    /// Publishes the instance and takes the audio manager before any Start runs, so other scripts
    /// can reach the panel as soon as it exists.
    /// </summary>
    void Awake()
    {
        Instance = this;
        am = ResourceMgr<AudioClip, AudioManager>.Instance;
    }

    /// <summary>
    /// Clears the static reference and the cached objects. If an item selection panel opened from
    /// here is still alive, it is removed as well.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        am = null;
        gd = null;
        item = null;
        if (Panel_Backpack_SelectPanel.Instance != null && GameUIControl.Instance != null)
        {
            GameUIControl.Instance.DeletePanel(Panel_Backpack_SelectPanel.Instance.gameObject);
        }
    }

    /// <summary>
    /// ǰѡ
    /// </summary>
    private int currentIndex = 0;

    /// <summary>
    /// The order matters here. gd must be read first because every page list comes from it. Button
    /// positions and the scroll origin are captured before any relayout moves them. ChangeShow runs
    /// only after itNameKeys exists, because it indexes that array by currPage.
    /// </summary>
    void Start()
    {
        gd = DataManager.I.currData;

        // Alternate presentation: it restyles the background, title, description and grid sprites
        // by child path, so all of these paths must exist in the panel hierarchy.
        if (OpenBPrec)
        {
            mgr = transform.GetComponent<ItemCompositionDataMgr>();
            mgr.InitList();

            transform.Find("root/BG").gameObject.SetActive(false);
            transform.Find("root/BG2").gameObject.SetActive(true);
            transform.Find("root/des_pal/desbg/desspritebg").GetComponent<UISprite>().spriteName = "11";
            transform.Find("root/des_pal/desbg/desspritebg").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 180f / 255f);
            transform.Find("root/backpack/Title/Titlebg").GetComponent<UISprite>().spriteName = "33";
            transform.Find("root/backpack/pdtable/pdtablebg").GetComponent<UISprite>().spriteName = "11";
            transform.Find("root/backpack/pdtable/pdtablebg").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 180f / 255f);
            transform.Find("root/des_pal/icon").GetComponent<UISprite>().spriteName = "22";
            transform.Find("root/des_pal/icon/name").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);
            transform.Find("root/des_pal/icon/text").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);
            transform.Find("root/des_pal/icon/text/lab").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);
            transform.Find("root/des_pal/desbg/Scroll View/Table/des").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);
            transform.Find("root/des_pal/line").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 1f);
            transform.Find("root/centerline").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 180f / 255f);
            for (int i = 0; i < itemNodeList.Count; i++)
            {
                itemNodeList[i].GetComponent<UISprite>().spriteName = "22";
                itemNodeList[i].transform.Find("Sprite").gameObject.SetActive(false);
            }
        }

        // The designed positions of both buttons are saved. The "not" copies have x set to 0, and
        // DefaultSel uses them when the use and sell buttons are not both shown.
        isSellVec = btnSell.transform.localPosition;
        isUseVec = btnUse.transform.localPosition;

        isNotSellVec = isSellVec;
        isNotSellVec.x = 0f;
        isNotUseVec = isUseVec;
        isNotUseVec.x = 0f;
        // Initial scroll position and clip offset. AdjustNodes restores these on every relayout
        // unless isUseOldPos asks it to keep the current position.
        scroll_vec3 = ui_ScrollView.transform.position;
        scroll_ve2 = ui_ScrollView.GetComponent<UIPanel>().clipOffset;
        itemDatas = new List<List<ItemData>>();
        // Page i holds the items of ItemType i + 1, so page 0 is type 1 and page 7 is type 8.
        for (int i = 0; i < 8; i++)
        {
            itemDatas.Add(gd.GetItems((ItemType)(i + 1)));
        }

        RefreshItemListForPokeMon();

        // Both modes open on page 1, which matches the initial value of currPage; they differ only
        // in the tab sprite names and the click handler.
        if (OpenBPrec)
        {
            foreach (var item in selFordList)
            {
                item.spriteName = "bp- (9_1)";
            }
            selFordList[1].spriteName = "bp- (10_1)";
            selFordList[1].depth = 2;
            currSFord = selFordList[1];
            foreach (var item in selFordList)
            {
                UIEventListener.Get(item.gameObject).onClick = SelFordClickTiaoHe;
            }
        }
        else
        {
            selFordList[1].spriteName = "bp- (10)";
            selFordList[1].depth = 2;
            currSFord = selFordList[1];
            foreach (var item in selFordList)
            {
                UIEventListener.Get(item.gameObject).onClick = SelFordClick;
            }
        }
        UIEventListener.Get(btnReturn).onClick = CloseIn;
        // isMoneyShow is set before CloseIn, so CloseIn shows the money bar when the mall replaces
        // this panel.
        UIEventListener.Get(btnMall).onClick = (GameObject go) =>
        {
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, delegate(GameObject go1)
                {
                    Panel_Mall panelMail = go1.GetComponent<Panel_Mall>();
                    panelMail.Show(Mall.GroupType.Boutique);
                    isMoneyShow = true;
                    CloseIn(go);
                    UISingleton<Panel_Money>.Instance.gameObject.SetActive(true); 
                });
        };
        UIEventListener.Get(btn_tips_Confirm).onClick = (GameObject go) => {
            am.ClickPlay(SoundType.Click);
            Tips_panel.SetActive(false);
        };

        // Routes the use action by item hashId. An id below 3000 asks for confirmation first and
        // stores the id in ElvesSkillBook.SkillBookID before opening the selection panel. An id of
        // exactly 3000 opens the lottery panel. Ids 3154 to 3160, or 3165, open the incubator and
        // delete this panel. Any other id opens the selection panel directly.
        UIEventListener.Get(btnUse).onClick = (GameObject go) =>
        {
            bool hashbool = false;
            am.ClickPlay(SoundType.Click);
            if (currSel == null)
            {
                return;
            }
            if (currSel.data.hashId < 3000)
            {
                string sentence = string.Format(Localization.Get("k900046"), currSel.data.Get().GetName());
                UISingleton<UIConfirmationBox>.Instance.Show(sentence, delegate()
                {
                    GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Backpack_SelectPanel, delegate(GameObject bp_select)
                    {
                        ElvesSkillBook.SkillBookID = currSel.data.hashId;
                        bp_select.GetComponent<Panel_Backpack_SelectPanel>().Show(currSel.data);
                    });
                }
                 , delegate()
                 {
                     hashbool = true;
                 }
                );
                if (hashbool)
                {
                    hashbool = false;
                    return;
                }
            }
            else if (currSel.data.hashId == 3000)
            {
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_MonsterLottery, delegate(GameObject gg)
                {
                    gg.GetComponent<Panel_MonsterLottery>().Show();
                });
            }
            else if (currSel.data.hashId >= 3154 && currSel.data.hashId <= 3160 || currSel.data.hashId == 3165)
            {
                GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_PokemonIncubator, delegate(GameObject tt)
                {
                    tt.GetComponent<Panel_PokemonIncubator>().Show(currSel.data.hashId);
                    GameUIControl.Instance.DeletePanel(gameObject);
                });
            }
            else
            {
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Backpack_SelectPanel, delegate(GameObject bp_select)
                {
                    bp_select.GetComponent<Panel_Backpack_SelectPanel>().Show(currSel.data);
                });
            }
        };
        UIEventListener.Get(btnSell).onClick = SellBtnClick;

        // The total shown in gainL is parsed back and credited as gold, then Refresh(sellCount)
        // removes the sold quantity from stock. isUseOldPos is set just before Refresh so that the
        // relayout inside it keeps the grid's current scroll position.
        UIEventListener.Get(btn_SellConfirm).onClick = delegate(GameObject go)
        {
            am.ClickPlay(SoundType.Click);
            am.ClickPlay(SoundType.Sell);
            int val = int.Parse(gainL.text);

            DataManager.I.currData.ChangeGold(val);

            for (int i = 0; i < 8; i++)
            {
                itemDatas.Add(gd.GetItems((ItemType)(i + 1)));
            }

            RefreshItemListForPokeMon();

            isUseOldPos = true;
            Refresh(sellCount);
            sellPanel.SetActive(false);
        };

        UIEventListener.Get(sellClose).onClick = delegate(GameObject go)
        {
            am.ClickPlay(SoundType.Click);
            sellPanel.SetActive(false);
        };

        // Holding the button repeats the step through a coroutine. Releasing it calls
        // StopAllCoroutines, which stops every coroutine running on this component, not only this
        // one.
        UIEventListener.Get(btnAdd).onPress = delegate(GameObject go, bool state)
        {
            am.ClickPlay(SoundType.Click);
            if (state)
            {
                StartCoroutine(HandleAddExp());
            }
            else
            {
                StopAllCoroutines();
            }
        };

        UIEventListener.Get(btnCut).onPress = delegate(GameObject go, bool state)
        {
            am.ClickPlay(SoundType.Click);
            if (state)
            {
                StartCoroutine(HandleCutExp());
            }
            else
            {
                StopAllCoroutines();
            }
        };
        // Sets the quantity to the full amount the player owns of the selected item.
        UIEventListener.Get(btnMax).onClick = delegate(GameObject go)
        {
            am.ClickPlay(SoundType.Click);
            sellCount = gd.GetItemAmount(currSel.data.hashId);
            ShowSellVal();
        };

        // Page title keys, indexed by currPage. There must be one key per page, eight here, to
        // match the eight item lists.
        itNameKeys = new string[]
        {
            "k8191",
            "k8191",
            "k8192",
            "k8193",
            "k8191",
            "k8191",
            "k6159",
            "k900085"
        };
        ChangeShow();
        foreach (var item in itemNodeList)
        {
            UIEventListener.Get(item.gameObject).onClick = ItemNodeClick;
        }
        sellPanel.SetActive(false);

        itemType.text = Localization.Get(itNameKeys[1]);
    }

    /// <summary>
    /// Entry point for closing from other scripts; it can pass null because CloseIn never reads its
    /// argument.
    /// </summary>
    public void Close()
    {
        CloseIn(null);
    }

    /// <summary>
    /// Tears the panel down. It unloads the textures of resource group groupId, blanks every node,
    /// resets the tab, page and selection, and deletes the panel. It then restores the money bar
    /// using isMoneyShow, which only the mall button sets to true. In the alternate mode, the first
    /// close also plays a tutorial once, guarded by isTheFirstToInTiaohe. OpenBPrec is reset last,
    /// so the next open uses normal mode unless a caller sets the flag again.
    /// </summary>
    void CloseIn(GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
        }

        for (int i = 0; i < itemNodeList.Count; i++)
        {
            itemNodeList[i].Show(string.Empty, 0);
        }

        item = null;
        currSFord.spriteName = "bp- (9)";
        currSFord.depth = 0;
        currPage = 0;
        SetDefault();
        currSel = null;
        ui_ScrollView.ResetPosition();
        itemDatas.Clear();

        GameUIControl.Instance.DeletePanel(gameObject);

        UISingleton<Panel_Money>.Instance.Show(isMoneyShow);
        isMoneyShow = false;
        if (OpenBPrec && DataManager.I.currData.isTheFirstToInTiaohe)
        {
            DataManager.I.currData.isTheFirstToInTiaohe = false;
            GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_tutorial_Tiaohe, delegate(GameObject gg)
            {
                gg.GetComponent<Panel_tutorial_Tiaohe>().PlayTutorial();
            });
        }
        OpenBPrec = false;
    }


    /// <summary>
    /// Increments sellCount while the button is held, up to the owned amount. The delay starts at
    /// 0.5 s and drops by 0.1 s per step, with a floor of 0.05 s: 0.5, 0.4, 0.3, 0.2, about 0.1,
    /// then 0.05 for every later step, so holding speeds up.
    /// </summary>
    IEnumerator<WaitForSeconds> HandleAddExp()
    {
        int maxNum = gd.GetItemAmount(currSel.data.hashId);
        float wtime = 0.5f;
        while (sellCount < maxNum)
        {
            sellCount++;
            if (sellCount > maxNum)
            {
                sellCount = maxNum;
            }
            ShowSellVal();
            yield return new WaitForSeconds(wtime);
            if (wtime > 0.05f)
            {
                wtime -= 0.1f;
                if (wtime < 0.05f)
                {
                    wtime = 0.05f;
                }
            }
        }
    }
    /// <summary>
    /// Mirror of HandleAddExp: steps sellCount down toward 0 with the same shrinking delay.
    /// </summary>
    IEnumerator<WaitForSeconds> HandleCutExp()
    {
        float wtime = 0.5f;
        while (sellCount > 0)
        {
            sellCount--;
            if (sellCount < 0)
            {
                sellCount = 0;
            }
            ShowSellVal();
            yield return new WaitForSeconds(wtime);
            if (wtime > 0.05f)
            {
                wtime -= 0.1f;
                if (wtime < 0.05f)
                {
                    wtime = 0.05f;
                }
            }
        }
    }
    /// <summary>
    /// Ƴɳҳ
    /// </summary>
    void RefreshItemListForPokeMon()
    {
        // Rebuilds all eight page lists from the game data. It then drops from page 3 every item
        // that a PokemonData from GetPokemons or GetStore reports through GetEquipItemData,
        // comparing with ==. The break stops the inner search at the first match, so each item is
        // queued for removal at most once.
        itemDatas = new List<List<ItemData>>();
        for (int i = 0; i < 8; ++i)
        {
            itemDatas.Add(gd.GetItems((ItemType)(i + 1)));
        }

        List<ItemData> evolutionItem = itemDatas[3];
        List<PokemonData> pd = new List<PokemonData>();
        pd.AddRange(gd.GetPokemons());
        pd.AddRange(gd.GetStore());
        // Removals are collected first and applied after the scan, because removing from
        // evolutionItem inside the loop would shift the indices the loop walks.
        List<ItemData> removeItemlist = new List<ItemData>();
        int pdCount = pd.Count;
        for (int j = 0, itemcount = evolutionItem.Count; j < itemcount; j++)
        {
            for (int i = 0; i < pdCount; i++)
            {
                if (pd[i].GetEquipItemData() == evolutionItem[j])
                {
                    removeItemlist.Add(evolutionItem[j]);
                    break;
                }
            }
        }
        for (int i = 0; i < removeItemlist.Count; i++)
        {
            evolutionItem.Remove(removeItemlist[i]);
        }
    }

    /// <summary>
    /// ѡҳ  ҲԴʱȡ
    /// </summary>
    /// <param name="list"></param>
    List<ItemData> SelectItem(List<ItemData> list)
    {
        // Keeps only the items whose database entry has showInBag set, in their original order.
        // The result is a new list, so the input list is left unchanged.
        int cout = list.Count;
        List<ItemData> itlist = new List<ItemData>();
        for (int i = 0; i < cout; i++)
        {
            if (list[i].Get().database.showInBag)
            {
                itlist.Add(list[i]);
            }
        }
        return itlist;
    }

    /// <summary>
    /// ʹɺˢˣʹѡ/ۣ
    /// </summary>
    /// <param name="use">ĸ</param>
    public void Refresh(int use)
    {
        // Subtracts the used or sold quantity, then reads the ItemData's own amount. If that
        // amount is 0, the item is dropped from the current page and the selection steps back one
        // slot, so DefaultSel does not land past the end. ChangeShow then rebuilds the page.
        gd.UpdateItemAmount(currSel.data.hashId, (-use));
        if (currSel.data.amount == 0)
        {
            itemDatas[currPage].Remove(currSel.data);
            if (currentIndex != 0)
            {
                currentIndex--;
            }
        }
        ChangeShow();

    }

    public void Refresh()
    {
        ChangeShow();
    }

    /// <summary>
    /// Ҳ
    /// </summary>
    void ChangeShow()
    {
        // The lists are rebuilt on every call, so the public Refresh() also picks up stock changes
        // made elsewhere.
        RefreshItemListForPokeMon();
        List<ItemData> itemDatas;
        // The local list shadows the field. In the alternate mode it comes from mgr's page lists
        // instead of this.itemDatas, and page 2 hides the unlock and blend buttons.
        if (OpenBPrec)
        {
            itemDatas = SelectItem(mgr.GetItems()[currPage]);
            if (currPage == 2)
            {
                btnRec.SetActive(false);
                btnblend.SetActive(false);
            }
            else
            {
                btnRec.SetActive(true);
                btnblend.SetActive(true);
            }
        }
        else
        {
            itemDatas = SelectItem(this.itemDatas[currPage]);
        }

        List<string> icons = MonoSingleton<ItemMgr>.Instance.GetItemIconAssetNames(itemDatas);

        // An empty page shows the page-type icon and a placeholder text, and sets isTheItemZero.
        // SetDefault reads that flag to keep the placeholder and to show the page title as the
        // name.
        if (itemDatas.Count == 0)
        {
            iconDes.spriteName = string.Empty;
            iconDes.gameObject.SetActive(false);
            sp_iconDes.gameObject.SetActive(true);
            sp_iconDes.spriteName = GetTypeIcon(currPage);
            itemDes.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
            itemDes.text = Localization.Get("k8354");
            isTheItemZero = true;
        }
        else
        {
            itemDes.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
            itemDes.text = string.Empty;
            iconDes.gameObject.SetActive(true);
            sp_iconDes.gameObject.SetActive(false);
            isTheItemZero = false;
        }
        // The mall button appears only in normal mode, and only on an empty page.
        if (OpenBPrec)
        {
            btnMall.SetActive(false);
        }
        else
        {
            btnMall.SetActive(isTheItemZero);
        }
        int num = itemDatas.Count;
        int itemCount = num;

        // Up to 16 items use the fixed 16 nodes. Above 16, the count is rounded up to whole rows
        // of 4: 18 items give (18 / 4 + 1) * 4 = 20 nodes, and 20 items stay at 20.
        if (num > 16 && num % 4 != 0)
        {
            num = (num / 4 + 1) * 4;
        }
        AdjustNodes(num);
        num = itemNodeList.Count;
        for (int i = 0; i < num; i++)
        {
            ItemNode node = itemNodeList[i];
            if (i < itemCount)
            {
                ItemData data = itemDatas[i];
                // Items whose maxSize is 1 are shown with -1 instead of their amount.
                if (data.Get().database.maxSize == 1)
                {
                    node.Show(icons[i], -1);
                }
                else
                {
                    node.Show(icons[i], data.amount);
                }
                node.data = data;
            }
            else
            {
                node.Hide();
                node.data = null;
            }
        }
        // currentIndex is kept across refreshes so the same slot stays selected after a sale;
        // DefaultSel falls back if that slot is now empty.
        itemType.text = Localization.Get(itNameKeys[currPage]);
        DefaultSel(currentIndex);
    }

    /// <summary>
    /// Maps a page index to the sprite shown on an empty page. Pages 0, 4 and 5 share type1, and
    /// any index outside 0 to 7 gives an empty name.
    /// </summary>
    string GetTypeIcon(int type)
    {
        string icon;
        switch (type)
        {
            case 0:
                icon = type1;
                break;
            case 1:
                icon = type2;
                break;
            case 2:
                icon = type3;
                break;
            case 3:
                icon = type4;
                break;
            case 4:
                icon = type1;
                break;
            case 5:
                icon = type1;
                break;
            case 6:
                icon = "bp- (30)";
                break;
            case 7:
                icon = "icon_skill_book";
                break;
            default:
                icon = string.Empty;
                break;
        }
        return icon;
    }

    /// <summary>
    /// ڵ
    /// </summary>
    /// <param name="num"></param>
    void AdjustNodes(int num)
    {
        // When num exceeds 16, grows or shrinks itemNodeList to exactly num, creating clones by
        // index so each name stays equal to its position. For 16 or fewer, it trims the list back
        // to the first 16 nodes and never adds any. Nodes to drop are gathered in temp before
        // removal, so the index loop is not disturbed.
        int exist = itemNodeList.Count;
        List<ItemNode> temp = new List<ItemNode>();

        if (num > 16)
        {
            int offset = num - exist;
            if (offset > 0)
            {
                for (int i = exist; i < num; i++)
                {
                    itemNodeList.Add(CreateNode(i));
                }
            }
            else if (offset < 0)
            {
                for (int i = num; i < exist; i++)
                {
                    temp.Add(itemNodeList[i]);
                }
                for (int i = 0; i < temp.Count; i++)//ťֻܶѭɾ
                {
                    itemNodeList.Remove(temp[i]);
                    Destroy(temp[i].gameObject);
                }
            }
        }
        else
        {
            for (int i = 16; i < exist; i++)
            {
                temp.Add(itemNodeList[i]);
            }
            for (int i = 0; i < temp.Count; i++)
            {
                itemNodeList.Remove(temp[i]);
                Destroy(temp[i].gameObject);
            }
            temp.Clear();
        }


        // A running SpringPanel would keep moving the scroll view, so it is disabled before the
        // position is set.
        if (ui_ScrollView.GetComponent<SpringPanel>() != null)
        {
            ui_ScrollView.GetComponent<SpringPanel>().enabled = false;
        }
        // isUseOldPos is a one-shot flag: it skips the reset to the start position once and then
        // clears itself, so the next relayout snaps back again.
        if (isUseOldPos)
        {
            isUseOldPos = false;
        }
        else
        {
            ui_ScrollView.transform.position = scroll_vec3;
            ui_ScrollView.GetComponent<UIPanel>().clipOffset = scroll_ve2;
        }
        nodesParent.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// ĸڵһ
    /// </summary>
    /// <param name="go"></param>
    void ItemNodeClick(GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        // A node's GameObject name is its index, as set by CreateNode and ResetNodes.
        int index = Convert.ToInt32(go.name);
        DefaultSel(index);
    }

    /// <summary>
    /// Selects the node at val, falling back to 0 when val is out of range. If that node is not in
    /// use, it lowers currentIndex one step at a time and recurses until it finds a used node or
    /// reaches 0, where SetDefault blanks the detail panel. For example, with currentIndex 3 and
    /// only two items, it tries slot 2 and then selects slot 1. Otherwise it fills the detail and
    /// sell panels from the node's data.
    /// </summary>
    void DefaultSel(int val)
    {
        if (itemNodeList.Count <= val)
        {
            val = 0;
        }
        ItemNode node = itemNodeList[val];
        item = null;
        if (!node.bUsing)
        {
            if (currentIndex == 0)
            {
                SetDefault();
            }
            else if (currentIndex > 0)
            {
                currentIndex--;
                DefaultSel(currentIndex);
            }
            return;
        }
        currentIndex = val;
        currSel = node;
        text_forHave.SetActive(true);
        item = currSel.data.Get();

        itemName.text = item.GetName();
        itemNumber.text = gd.GetItemAmount(currSel.data.hashId).ToString();
        iconDes.spriteName = node.itemIcon.spriteName;

        itemDes.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
        itemDes.text = item.GetDescInfo();

        // The sell price from the item database; ShowSellVal multiplies this text value by the
        // chosen quantity.
        priceL.text = item.database.sell.ToString(); //jiage

        itemNameS.text = itemName.text;
        itemNumberS.text = itemNumber.text;
        iconSell.spriteName = node.itemIcon.spriteName;

        btnSell.SetActive(item.database.saleAble);
        btnUse.SetActive(item.database.useAbleInPanel);
        // When both the use and sell buttons are allowed, they keep their designed positions;
        // otherwise both move to x = 0.
        if (item.database.saleAble && item.database.useAbleInPanel)
        {
            btnUse.transform.localPosition = isUseVec;
            btnSell.transform.localPosition = isSellVec;
        }
        else
        {
            btnUse.transform.localPosition = isNotUseVec;
            btnSell.transform.localPosition = isNotSellVec;
        }
        // In the alternate mode, an item found in mgr's composition data hides the use, sell and
        // mall buttons. Open condition type 4 shows blend directly. Any other type stores the cost
        // and its type for OpenRec and shows the unlock button. An id already in gd.ItemhashId,
        // which OpenRec fills, shows blend instead.
        if (OpenBPrec)
        {
            mgr.GetItemComData();
            for (int r = 0; r < mgr.GetItemComData().Count; r++)
            {
                if (currSel.data.hashId == mgr.GetItemComData()[r].hashId)
                {
                    btnUse.SetActive(false);
                    btnSell.SetActive(false);
                    btnMall.SetActive(false);
                    if (mgr.GetOpenConditionsType()[r] == 4)
                    {
                        btnblend.SetActive(true);
                        UIEventListener.Get(btnblend).onClick = OpenBlend;
                        btnRec.SetActive(false);
                    }
                    else
                    {
                        btnblend.SetActive(false);
                        OpenMatreials = mgr.GetOpenConditionsMatreials()[r];
                        MatreialsType = mgr.GetOpenConditionsType()[r];
                        UIEventListener.Get(btnRec).onClick = OpenRec;
                        btnRec.SetActive(true);
                    }
                    if (gd.ItemhashId.Count > 0 && gd.items.Count >= r)
                    {
                        for (int i = 0; i < gd.ItemhashId.Count; i++)
                        {
                            if (currSel.data.hashId == gd.ItemhashId[i])
                            {
                                btnblend.SetActive(true);
                                UIEventListener.Get(btnblend).onClick = OpenBlend;
                                btnRec.SetActive(false);
                            }
                        }
                    }
                }
            }
        }




    }

    /// <summary>
    /// ص
    /// </summary>
    /// <param name="go"></param>
    void OpenBlend(GameObject go)
    {
        // Stores the flag and the item id in statics for the super evolution panel, finds that
        // panel by its scene name, and activates its Compose child with the id. This panel is then
        // hidden, not deleted.
        Itemcombool = true;
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_SuperEvolution, delegate(GameObject ca)
        {
            GameUIControl.Instance.NotAllowControl();
            ComItemID = currSel.data.hashId;
            GameObject SEPanel = GameObject.Find("Panel_SuperEvolution");
            GameObject Compose = SEPanel.transform.Find("Compose").gameObject;
            Compose.SetActive(true);
            Compose.GetComponent<UISECompose>().SetData(ComItemID);
            transform.GetComponent<Panel_Backpack>().gameObject.SetActive(false);
            UISingleton<Panel_Money>.Instance.Show(true, 0f);
        });
    }
    /// <summary>
    /// ˵
    /// </summary>
    /// <param name="go"></param>
    void OpenRec(GameObject go)
    {
        // Unlocks blending for the selected item, at a cost parsed from OpenMatreials as an int.
        // Type 1 charges gold, type 2 charges diamonds, and any other type does nothing. When the
        // balance exceeds the cost, the cost is deducted and the id is added to gd.ItemhashId,
        // which DefaultSel checks so it shows blend for this item later. Otherwise a message box
        // reports the shortage.
        string sentence = string.Empty;
        int conditions = 0;
        if (MatreialsType == 1)
        {
            conditions = Convert.ToInt32(OpenMatreials);
            sentence = string.Format(Localization.Get("k900050"), OpenMatreials);
            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k900049"), sentence), delegate()
            {
                if (gd.GetGold() > conditions)
                {
                    gd.ChangeGold(-conditions);
                    gd.ItemhashId.Add(currSel.data.hashId);
                    btnRec.SetActive(false);
                    btnblend.SetActive(true);
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k4005"), delegate() { });
                }
            },
                delegate()
                {
                }

            );
        }
        else if (MatreialsType == 2)
        {
            conditions = Convert.ToInt32(OpenMatreials);
            sentence = string.Format(Localization.Get("k900051"), OpenMatreials);
            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k900049"), sentence), delegate()
            {
                if (gd.GetDiamond() > conditions)
                {
                    gd.ChangeDiamond(-conditions);
                    gd.ItemhashId.Add(currSel.data.hashId);
                    btnRec.SetActive(false);
                    btnblend.SetActive(true);
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k4006"), delegate() { });
                }
            },
                delegate()
                {
                }
            );
        }

    }
    /// <summary>
    /// Blanks the detail and sell panels and hides the use and sell buttons. On an empty page, the
    /// description keeps its placeholder and the name shows the page title.
    /// </summary>
    void SetDefault()
    {
        text_forHave.SetActive(false);

        itemNumber.text = string.Empty;

        iconDes.spriteName = string.Empty;
        if (!isTheItemZero)
        {
            itemDes.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
            itemDes.text = string.Empty;
            itemName.text = string.Empty;
        }
        else
        {
            itemName.text = Localization.Get(itNameKeys[currPage]);
        }
        itemNameS.text = string.Empty;
        priceL.text = string.Empty;
        itemNumberS.text = string.Empty;
        iconSell.spriteName = string.Empty;

        btnUse.SetActive(false);
        btnSell.SetActive(false);
    }

    /// <summary>
    /// Moves the highlight to the clicked tab, restarts the selection at slot 0, and shows the page
    /// whose index is the tab's name.
    /// </summary>
    void SelFordClick(GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        currSFord.spriteName = "bp- (9)";
        currSFord.depth = 0;
        currSFord = go.GetComponent<UISprite>();
        currSFord.spriteName = "bp- (10)";
        currSFord.depth = 2;
        currentIndex = 0;
        currPage = Convert.ToInt32(go.name);
        ChangeShow();
    }

    /// <summary>
    /// Same steps as SelFordClick, using the alternate mode's tab sprites.
    /// </summary>
    void SelFordClickTiaoHe(GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        currSFord.spriteName = "bp- (9_1)";
        currSFord.depth = 0;
        currSFord = go.GetComponent<UISprite>();
        currSFord.spriteName = "bp- (10_1)";
        currSFord.depth = 2;
        currentIndex = 0;
        currPage = Convert.ToInt32(go.name);
        ChangeShow();
    }
    /// <summary>
    /// Opens the sell panel with a quantity of 1, but only for a saleable item for which
    /// GetEquipTarget returns null. Otherwise it shows the tip panel with the k8295 text.
    /// </summary>
    void SellBtnClick(UnityEngine.GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        if (item == null) return;

        if (item.database.saleAble && currSel.data.GetEquipTarget()==null)
        {
            if (currSel == null) return;
            sellCount = 1;
            ShowSellVal();
            sellPanel.SetActive(true);
        }
        else
        {
            Tips_panel.SetActive(true);
            lab_tips_content.text = Localization.Get("k8295");
        }
    }

    /// <summary>
    /// The total is the unit price times the quantity: a price of 30 with sellCount 4 puts 120 in
    /// gainL, which the confirm button credits as gold.
    /// </summary>
    void ShowSellVal()
    {
        int singleVal = Convert.ToInt32(priceL.text);
        int val = singleVal * sellCount;
        sellCountL.text = sellCount.ToString();
        priceSL.text = priceL.text;
        gainL.text = val.ToString();
    }

    /// <summary>
    /// Run from the inspector's context menu. It keeps the first child as node 0, destroys the rest
    /// immediately, and rebuilds 16 nodes by cloning it, which gives the 16-node grid that
    /// AdjustNodes expects.
    /// </summary>
    [ContextMenu("ResetNodes")]
    public void ResetNodes()
    {
        Transform childone = nodesParent.GetChild(0);

        if (childone == null)
        {
            return;
        }
        childone.gameObject.name = "0";
        List<Transform> deleteOne = new List<Transform>();
        int cout = nodesParent.childCount;

        for (int i = 1; i < cout; i++)
        {
            deleteOne.Add(nodesParent.GetChild(i));
        }

        foreach (Transform item in deleteOne)
        {
            GameObject.DestroyImmediate(item.gameObject);
        }
        cout = 16;
        itemNodeList = new List<ItemNode>();
        itemNodeList.Add(childone.GetComponent<ItemNode>());
        for (int i = 1; i < cout; i++)
        {
            itemNodeList.Add(CreateNode(i));
        }
        nodesParent.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Clones node 0, so itemNodeList must not be empty. The scale is reset after reparenting, and
    /// the name is set to num so ItemNodeClick can parse it back.
    /// </summary>
    private ItemNode CreateNode(int num)
    {
        Transform one = Instantiate(itemNodeList[0].transform);
        one.parent = nodesParent;
        one.localScale = Vector3.one;
        one.gameObject.name = num.ToString();
        UIEventListener.Get(one.gameObject).onClick = ItemNodeClick;
        return one.GetComponent<ItemNode>();
    }

    /// <summary>
    /// Starts at 1 to match the tab that Start highlights; CloseIn sets it to 0.
    /// </summary>
    int currPage = 1;
    /// <summary>
    /// Resource group unloaded from the texture manager in CloseIn.
    /// </summary>
    int groupId = 205;                       //ԴID

    /// <summary>
    /// Empty-page icons returned by GetTypeIcon.
    /// </summary>
    string type1 = "B_C- (3)";
    string type2 = "B_C- (5)";
    string type3 = "B_C- (4)";
    string type4 = "B_C- (6)";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static Panel_Backpack Instance { get; private set; }

    Vector3 scroll_vec3;
    Vector2 scroll_ve2;

    Vector3 scroll_showVec3;
    Vector2 scroll_showVec2;

    /// <summary>
    /// Ƿʹã
    /// </summary>
    bool isUseOldPos = false;

    /// <summary>
    /// ʾ״̬Ϊ״̬ʱֵ
    /// </summary>
    bool isMoneyShow = false;

    AudioManager am;
    GameData gd;
    /// <summary>
    /// True while the current page has no visible items; ChangeShow sets it and SetDefault reads
    /// it.
    /// </summary>
    bool isTheItemZero = false;            //ǷƷΪ
    private ElvesSkillBook elvesSkillBook;
}
