/*
 * Runs the equipment screen for the Pokémon on the page currently shown by Panel_Details. Start
 * wires the buttons. The equip buttons either open a small panel for the item already held, build
 * a scrolling list of bag equipment, or, when the bag holds no equipment, offer a trip to the
 * mall. UpdateEquipPanel turns each stack into one entry per unit and moves items already held by
 * party or storage Pokémon aside through GetEquipedData. It then makes one UIEquipItem row per
 * remaining item, and LoadIcon fills those rows once their textures arrive. The back button calls
 * ReleaseEquipItem and DestroyTableChild so the next build starts from empty lists and an empty
 * table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class Panel_Equip : MonoBehaviour
{
    #region member
    public static Panel_Equip Instance { get; set; }

    [SerializeField] private GameObject equiplist;
    [SerializeField] private GameObject equipback_btn;
    [SerializeField] private GameObject[] equipbtn;
    public UITexture haveequipicon;
    [SerializeField] private UILabel nowequipdes;
    [SerializeField] private GameObject noequipicon;

    [SerializeField] private GameObject equip_prefab;
    [SerializeField] private UIScrollView equip_sv;
    [SerializeField] private UITable equip_table;
    private List<UIEquipItem> equipitem = new List<UIEquipItem>();       //各個道具ui的參考
    private List<int> equipitemid = new List<int>();      //各個道具的遊戲ID
    /// <summary>
    /// Texture-group key under which every item icon of this panel is loaded and later unloaded as
    /// one batch through TextureMgr.
    /// </summary>
    public const int ItemIconGroup = 501;
    private List<PokemonData> pokemondata;
    private PokemonData pmdata;
    /// <summary>
    /// Index into equipitem of the row last clicked in ClickEquipBtnUse; -1 until a row is clicked.
    /// </summary>
    private int selected = -1;

    private List<ItemData> allEquip = new List<ItemData>();
    private List<ItemData> equipInBag = new List<ItemData>();
    /// <summary>
    /// Parallel to equipitem: entry i is the ItemData shown on row i.
    /// </summary>
    private List<ItemData> _equipInBag = new List<ItemData>();
    /// <summary>
    /// Items that GetEquipedData found held by a Pokémon; the three lists below record each
    /// holder's name, its index and its group (0 party, 1 storage), in the same order.
    /// </summary>
    private List<ItemData> equList = new List<ItemData>();

    /// <summary>
    /// Row last equipped through ClickEquipBtnUse, used to reset that row when the current
    /// Pokémon's item is swapped for another.
    /// </summary>
    int logEquipIndex = -1;

    private List<string> pokemonname = new List<string>();
    private List<int> pokemonindex = new List<int>();
    private List<int> pokemongrouptype = new List<int>();

    [SerializeField] GameObject nowequippanel;
    [SerializeField] GameObject nowequip_unload;
    [SerializeField] GameObject nowequip_cancel;
    [SerializeField] UITexture nowequip_icon;
    [SerializeField] UILabel nowequip_name;
    #endregion

    #region Method

    private void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        pokemondata = DataManager.I.currData.GetPokemons();
        currpage = Panel_Details.Instance.ReturnCurrPage();
        // The current Pokémon is read again in each handler, because the page shown in
        // Panel_Details can change after Start.
        pmdata = pokemondata[currpage];

        //移除裝備
        UIEventListener.Get(nowequip_unload).onClick = (go) =>
        {
            audioMgr.PlaySound(SoundType.RemoveEuquip);
            pokemondata = DataManager.I.currData.GetPokemons();
            currpage = Panel_Details.Instance.ReturnCurrPage();
            pmdata = pokemondata[currpage];

            pmdata.UnEquipItem();
            nowequippanel.SetActive(false);
            ShowEquipIcon(pmdata, ItemIconGroup);
        };


        //面板關閉
        UIEventListener.Get(nowequip_cancel).onClick = (go) =>
        {
            audioMgr.PlaySound(SoundType.Click);
            nowequippanel.SetActive(false);
        };


        //裝備介面關閉
        UIEventListener.Get(equipback_btn).onClick = go =>
        {
            audioMgr.PlaySound(SoundType.Click);
            // Order matters: rows are released and the icon group is unloaded before the row
            // objects are destroyed; UpdateEquipPanel only appends to the lists, so without
            // ReleaseEquipItem a reopened list would repeat its rows.
            equiplist.SetActive(false);
            ReleaseEquipItem();
            DestroyTableChild(equip_table);
            ShowEquipIcon(pmdata, ItemIconGroup);
        };

        //更換裝備
        UIEventListener.Get(equipbtn[0]).onClick = ClickEquipBtn;
        //卸除裝備
        UIEventListener.Get(equipbtn[1]).onClick = ClickEquipBtn;


    }

    /// <summary>
    ///更換一個道具時 需開啟的框
    /// </summary>
    public void UpdateEquipPanel()
    {
        equipInBag = DataManager.I.currData.GetItems(ItemType.Equipment);

        // An item with amount 3 gives three entries in allEquip, each pointing at the same
        // ItemData.
        for (int i = 0; i < equipInBag.Count; i++)
            for (int n = 0; n < equipInBag[i].amount; n++)
                allEquip.Add(equipInBag[i]);

        // Party then storage are copied into a new list because GetEquipedData removes Pokémon
        // from the list it is given, which leaves pokemondata itself untouched.
        List<PokemonData> _alldata = new List<PokemonData>();
        List<PokemonData> store = DataManager.I.currData.GetStore();

        for (int i = 0; i < pokemondata.Count; i++)
        {
            _alldata.Add(pokemondata[i]);
        }
        for (int i = 0; i < store.Count; i++)
        {
            _alldata.Add(store[i]);
        }

        // After this call allEquip holds only units that no listed Pokémon holds.
        GetEquipedData(allEquip, _alldata, store);


        for (int i = 0; i < allEquip.Count; i++)
        {
            // Row i is built for allEquip[i], and _equipInBag[i] records the same item so that row
            // indexes and item indexes match.
            equipitem.Add(NGUITools.AddChild(equip_table.gameObject, equip_prefab).GetComponent<UIEquipItem>());

            UIEquipItem _item = equipitem[i].GetComponent<UIEquipItem>();
            //將監聽改至uiequipitem上
            UIEventListener.Get(_item.equip).onClick = ClickEquipBtnUse;//裝備
            UIEventListener.Get(_item.unload).onClick = ClickEquipBtnUnload;//卸除

            //面板資訊注入
            UIEquipItem item = equipitem[i].GetComponent<UIEquipItem>();
            item.equipname.text = allEquip[i].Get().GetName();
            item.equipdescript.text = allEquip[i].Get().GetDesc();

            //默認狀態
            item.equip.SetActive(true);
            item.unload.SetActive(false);
            // -1 and null mark a row whose item has no holder yet.
            item.pokemonindex = -1;//寶可夢編號
            item.equippokemonname.text = null;//寶可夢名稱
            item.groupType = -1;

            _equipInBag.Add(allEquip[i]);
        }

        equip_table.Reposition();
        equip_sv.ResetPosition();//讓他回到最頂端

        //讀取所有道具的貼圖
        LoadIcon(_equipInBag);

    }

    private void ClickEquipBtnUse(GameObject go)
    {//該item有兩種狀態: 一、現在沒有人使用它 二、有人正在使用
        // The clicked button sits directly under its row, so the parent's UIEquipItem identifies
        // the row and its index in equipitem.
        UIEquipItem uqi = go.transform.parent.GetComponent<UIEquipItem>();
        selected = equipitem.IndexOf(uqi);

        int itemid = equipitemid[selected];

        if (itemid > 0)
        { //判斷是否正在被使用，有的話需要先取消使用
            // With no held item, the row is simply marked with the current Pokémon's name;
            // otherwise the held item is removed first and the row recorded in logEquipIndex is
            // reset before the new item is put on.
            if (!pmdata.HasEquipItem())
            {
                uqi.equippokemonname.text = string.Format(Localization.Get("k6082"), pmdata.GetDatabase().GetName());
                uqi.pokemonindex = currpage;
                uqi.groupType = 0;//上陣的神奇寶貝
                uqi.equip.SetActive(false);
                uqi.unload.SetActive(true);

                pmdata.EquipItem(_equipInBag[selected]);
                logEquipIndex = selected;

                audioMgr.PlaySound(SoundType.PutOnEuqip);
            } else
            {
                pmdata.UnEquipItem();

                equipitem[logEquipIndex].equippokemonname.text = null;
                equipitem[logEquipIndex].equip.SetActive(true);
                equipitem[logEquipIndex].unload.SetActive(false);

                logEquipIndex = selected;

                uqi.equippokemonname.text = string.Format(Localization.Get("k6082"), pmdata.GetDatabase().GetName());

                uqi.pokemonindex = currpage;
                uqi.groupType = 0;//上陣的神奇寶貝
                uqi.equip.SetActive(false);
                uqi.unload.SetActive(true);
                pmdata.EquipItem(_equipInBag[selected]);
                audioMgr.PlaySound(SoundType.PutOnEuqip);
            }
        }
        equip_table.Reposition();
    }

    //裝備卸除
    private void ClickEquipBtnUnload(GameObject go)
    {
        audioMgr.PlaySound(SoundType.RemoveEuquip);
        // GetComponentInParent finds the row even when the button is nested below it.
        UIEquipItem uqi = go.GetComponentInParent<UIEquipItem>();
        List<PokemonData> pkdata_in_store = DataManager.I.currData.GetStore();
        int equppokemonIndex = uqi.pokemonindex;
        // groupType picks the list that pokemonindex refers to: 0 for the party list, 1 for
        // storage.
        if (uqi.groupType == 0)
        {
            pokemondata[equppokemonIndex].UnEquipItem();
        }
        if (uqi.groupType == 1)
        {
            pkdata_in_store[equppokemonIndex].UnEquipItem();
        }

        uqi.equippokemonname.text = null;
        uqi.equip.SetActive(true);
        uqi.unload.SetActive(false);
    }

    public void ShowEquipIcon(PokemonData _pmdata, int _itemicongroup)
    {
        // When an item is held, its description is shown at once and its icon arrives through a
        // load callback; otherwise only the empty-slot placeholder is shown.
        if (_pmdata.HasEquipItem() == true)
        {
            noequipicon.SetActive(false);
            haveequipicon.gameObject.SetActive(true);
            string equipicon = _pmdata.GetEquipItem().database.icon;

            nowequipdes.text = _pmdata.GetEquipItem().GetDesc();

            // put on equip, load live texture
            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(equipicon, _itemicongroup, (tex) =>
            {
                haveequipicon.mainTexture = tex;
                // The group is unloaded right after the texture is assigned to the widget.
                ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(_itemicongroup);
            });
        }
        else

        {
            haveequipicon.gameObject.SetActive(false);
            noequipicon.SetActive(true);
        }
    }

    public void ShowNowEquipPanelInfo()
    {
        // Reuses the texture already set by ShowEquipIcon instead of loading the icon again.
        nowequip_icon.mainTexture = haveequipicon.mainTexture;
        nowequip_name.text = pmdata.GetEquipItem().GetName();
    }

    /// <summary>
    /// Static, so every instance shares it; each handler refreshes it from Panel_Details before
    /// use.
    /// </summary>
    private static int currpage = -1;
    AudioManager audioMgr;
    private void ClickEquipBtn(GameObject go)
    {
        audioMgr.PlaySound(SoundType.Click);

        List<ItemData> itdata = DataManager.I.currData.GetItems(ItemType.Equipment);
        pokemondata = DataManager.I.currData.GetPokemons();
        currpage = Panel_Details.Instance.ReturnCurrPage();
        pmdata = pokemondata[currpage];

        // The count is the number of equipment stacks in the bag; zero sends the player to a
        // confirmation box whose confirm action opens the money panel and the mall.
        if (itdata.Count > 0)
        {
            if (pmdata.HasEquipItem() == true)
            {
                nowequippanel.SetActive(true);
                ShowNowEquipPanelInfo();
            }
            else
            {
                equiplist.SetActive(true);
                UpdateEquipPanel();
            }
        }
        else
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6083"), Localization.Get("k8062"), Localization.Get("k8007"), () =>
            {
                UISingleton<Panel_Money>.Instance.Show(true);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (gu) =>
                {
                    // This panel is deleted only inside the load callback, once the mall UI is
                    // ready, and the Boutique group is then shown.
                    GameUIControl.Instance.DeletePanel(gameObject);
                    Panel_Mall.Instance.Show(Mall.GroupType.Boutique, true);
                });
            });
        }
    }


    public void ReleaseEquipItem()
    {
        // Each row releases its own resources before the shared icon group is unloaded.
        for (int i = 0; i < equipitem.Count; i++)
            equipitem[i].Release();

        ResourceMgr<UnityEngine.Texture, TextureMgr>.Instance.UnLoad(ItemIconGroup);

        // Clears every list that UpdateEquipPanel and GetEquipedData append to.
        equipInBag.Clear();
        _equipInBag.Clear();
        equipitem.Clear();
        equipitemid.Clear();
        allEquip.Clear();
        equList.Clear();
        pokemonname.Clear();
        pokemonindex.Clear();
        pokemongrouptype.Clear();

    }

    void LoadIcon(List<ItemData> itdata)
    {
        List<string> icons = new List<string>();
        for (int i = 0; i < itdata.Count; i++)
            icons.Add(itdata[i].Get().database.icon);

        // All icons are requested as one batch; the callback runs once for the whole list.
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(icons, ItemIconGroup, () =>
        {
            int itemID = 0;
            for (int i = 0, len = itdata.Count; i < len; i++)
            {
                // itemID takes the item's hashId; positive ids are appended to equipitemid, zero
                // logs a warning, and every row gets its id through UpdatePanel.
                itemID = (i < len) ? itdata[i].hashId : -1;
                if (itemID > 0)
                {
                    equipitemid.Add(itdata[i].hashId);
                }
                else if (itemID == 0)
                {
                    Debug.LogWarning("[Error] item id = 0");
                }
                equipitem[i].UpdatePanel(itemID);
            }
        });
    }

    public void DestroyTableChild(UITable table)
    {
        // The child count is read once; Object.Destroy takes effect at the end of the frame, so
        // GetChild(i) still finds every child during the loop.
        for (int i = 0, count = table.transform.childCount; i < count; i++)
        {
            GameObject childObj = table.transform.GetChild(i).gameObject;
            UnityEngine.Object.Destroy(childObj);
        }
    }

    //找出身裝中有哪幾個寶可裝
    void GetEquipedData(List<ItemData> allequip, List<PokemonData> pokedata, List<PokemonData> pkdata_in_store)
    {
        // Finds the first item whose equip target is one of the given Pokémon, moves it from
        // allEquip to equList, records the holder, removes that Pokémon and starts again from the
        // top. For example, two Pokémon holding two of three bag units take two rounds and leave
        // one entry in allEquip.
        for (int i = 0; i < allequip.Count; i++)
        {
            for (int n = 0; n < pokedata.Count; n++)
            {
                if (pokedata[n].HasEquipItem() == true && pokedata[n] == allequip[i].GetEquipTarget())
                {
                    equList.Add(allEquip[i]);
                    allEquip.Remove(allEquip[i]);

                    pokemonname.Add(pokedata[n].GetDatabase().GetName());
                    int _pokei = pokemondata.IndexOf(pokedata[n]);//不在store按裡的index
                    int _pokeistore = pkdata_in_store.IndexOf(pokedata[n]);//在store按裡的index
                    
                    //有2隻
                    if (_pokei >= 0)
                    {
                        pokemonindex.Add(_pokei);
                        pokemongrouptype.Add(0);
                    }
                    if (_pokeistore >= 0)
                    {
                        pokemonindex.Add(_pokeistore);
                        pokemongrouptype.Add(1);
                    }
                    // Removing the matched Pokémon stops it from being matched again in the next
                    // round.
                    pokedata.Remove(pokedata[n]);
                    GetEquipedData(allequip, pokedata, pkdata_in_store);
                    return;
                }
            }
        }
    }

    #endregion
}
