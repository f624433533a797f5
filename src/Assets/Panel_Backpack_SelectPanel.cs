/*
 * Shows up to six PokemonData entries from the current save in fixed slots, and turns slot clicks
 * into either one selection or, after ShowUI, a set of a required size. Awake binds the slot,
 * cancel and confirm clicks; the entry points then load the list and often rebind confirm or
 * cancel, so the last binding decides what confirm does. Confirm handlers read the state ClickBtn
 * leaves in pokeData or removeIndex, and result text from callbacks gathers in sb for a
 * confirmation box. ClosePanel clears that state and deletes the panel through GameUIControl.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Database;
using System.Text;

public class Panel_Backpack_SelectPanel : MonoBehaviour
{
    /// <summary>
    /// Texture group that ClosePanel unloads when the panel closes.
    /// </summary>
    public const int IconGroupId = 3030;
    public GameObject btnCancel;
    public GameObject btnConfirm;
    public List<GameObject> btns = new List<GameObject>();
    public GameObject selectPanel;
    /// <summary>
    /// Slot views; index k in this array, btns, sp_Confrim_Arr and selectedFrame all refer to the
    /// same slot and to pokeList[k].
    /// </summary>
    public BackPack_selecetItemInfo[] selectItemInfo = new BackPack_selecetItemInfo[6];
    /// <summary>
    /// Per-slot markers: toggled in multi-selection mode, and shown with sprite "team27" in
    /// compositing mode for entries with a second attribute.
    /// </summary>
    public UISprite[] sp_Confrim_Arr = new UISprite[6];
    /// <summary>
    /// Highlight frames for single selection; alpha 1 shows a frame and 0 hides it. ShowSelectFrame
    /// walks exactly six of them.
    /// </summary>
    public List<UISprite> selectedFrame = new List<UISprite>();
    public Transform ItemParent;
    PokemonData pokeData;
    /// <summary>
    /// Collects callback result text for the confirmation box; only ClosePanel empties it, so
    /// repeated confirms append to it.
    /// </summary>
    StringBuilder sb=new StringBuilder();
    /// <summary>
    /// Entries behind the slots, in slot order; ClickBtn and GetSelects index into it by slot.
    /// </summary>
    List<PokemonData> pokeList = new List<PokemonData>();
    /// <summary>
    /// Team entries followed by store entries, appended by RefreshAllPoke; GetPokeList hands over
    /// this same list.
    /// </summary>
    List<PokemonData> allPokeList = new List<PokemonData>();

    /// <summary>
    /// Mirrors pokeData and its slot after each single selection, for other code to read.
    /// </summary>
    public PokemonData pokemondataG;
    public int PkmIndex;
    /// <summary>
    /// Slots picked in multi-selection mode, oldest first.
    /// </summary>
    List<int> removeIndex=new List<int>();
    public UILabel lab_tips;
    /// <summary>
    /// Created once in Awake and passed to every callback, so values left by one call are still
    /// there for the next.
    /// </summary>
    ICount icount;
    /// <summary>
    /// Set by the Func&lt;PokemonData, ICount, string&gt; overload; ClickConfirm calls it with the
    /// selected entry and appends the returned text.
    /// </summary>
    Func<PokemonData, ICount, string> whenSelect;
    Item useItem;
    ItemData itemData;
    AudioManager am;
    /// <summary>
    /// Set only by ShowUI; it switches ClickBtn from single selection to multi-selection.
    /// </summary>
    bool isMission;
    int count;
    Action Cancel_callBack;
    static Action<GameObject> dob;

    public enum ItemType
    {
        Hp = 0,
        Pp = 1,
        RemoveAbnormal = 2,
        TemperCard = 3,
        Emblem = 4,
        LearnMachine = 5,
        ExpMachine = 6,
        GoldMachine = 7,
        StruggleMachine = 8,
        SkillBook = 9,
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; ClosePanel deletes the panel only while it is
    /// non-null.
    /// </summary>
    public static Panel_Backpack_SelectPanel Instance { get; private set; }

    /// <summary>
    /// Binding order matters: confirm defaults to ClickConfirm, becomes ClickConfirmTest when the
    /// compositing flag is set, and ClickMemorySkill when the memory-skill flag is set, so the last
    /// true flag wins. A slot's index comes from its position in btns.
    /// </summary>
    void Awake()
    {
   
        icount = new ICount();
        Instance=this;
        for (int i=0;i<btns.Count;i++)
        {
            UIEventListener.Get(btns[i]).onClick = ClickBtn;
        }
        // Start with every slot marker hidden.
        for (int k = 0; k < sp_Confrim_Arr.Length; k++)
        {
            sp_Confrim_Arr[k].gameObject.SetActive(false);      
        }
        lab_tips.text = Localization.Get("k8356");
        UIEventListener.Get(btnCancel).onClick = ClickCancelBtn;
        UIEventListener.Get(btnConfirm).onClick = ClickConfirm;
        if (Panel_pokemonCompositing.ComPositonPanelBtn)
        {
            UIEventListener.Get(btnConfirm).onClick = ClickConfirmTest;

        }

        if (FunctionOpen.Memoryskill)
        {
            UIEventListener.Get(btnConfirm).onClick = ClickMemorySkill;
        }


        // am must be set here because every click handler plays a sound through it.
        am=ResourceMgr<AudioClip, AudioManager>.Instance;
        ShowSelectFrame(0);

    }
	void Start () 
    {

	}
    void OnDestroy()
    {
        Instance = null;
        GC.Collect();
    }

    /// <summary>
    /// Any deactivation deletes the panel, including the SetActive(false) at the end of
    /// ClickConfirmTest.
    /// </summary>
    void OnDisable()
    {
        GameUIControl.Instance.DeletePanel(gameObject);
    }
    /// <summary>
    /// Loads the slots, then stores the callback that ClickConfirm will call once a slot is picked.
    /// </summary>
    public void ShowSelectPokemonPanel( Func<PokemonData,ICount,string> callBack )
    {
        ShowSelectFrame(0);
        LoadPokemon();

        whenSelect = callBack;
    }


    public void ShowSelectPokemonPanel(Action<List<PokemonData>> callBack)
    {
        ShowSelectFrame(0);
        LoadPokemon();
    }

    /// <summary>
    /// Fills the slots from the battle team; pokeList is still refilled from GetPokemons inside
    /// LoadBattlePokemon.
    /// </summary>
    public void ShowSelectPokemonPanel2()
    {
        ShowSelectFrame(0);
        LoadBattlePokemon();
    }

    public void ShowSelectPokemonPanel3()
    {
        ShowSelectFrame(0);
        LoadPokemon();

    }




    /// <summary>
    /// No slot is picked: the callback runs at once with icount and its text is appended to sb.
    /// Only when the callback marks a gift page is the list hidden, the text shown, a sound played
    /// and the backpack refreshed by -count, e.g. count 3 gives Refresh(-3).
    /// </summary>
    public void ShowSelectPokemonPanel(Func<ICount,string> callBack )
    {
        sb.Append(callBack.Invoke(icount));

        if (icount.isGiftPage)
        {
            selectPanel.SetActive(false);
            if (UISingleton<UIConfirmationBox>.Instance != null)
            {
                UISingleton<UIConfirmationBox>.Instance.Show(sb.ToString(), ClosePanel);
            }
            am.PlaySound(SoundType.GameRewarded);
            Panel_Backpack.Instance.Refresh(-icount.count);
        }
    }

    /// <summary>
    /// Appends without clearing first, so each call adds the team and the store to allPokeList
    /// again.
    /// </summary>
    void RefreshAllPoke()
    {
        allPokeList.AddRange(pokeList);
        var storeList = DataManager.I.currData.GetStore();
        allPokeList.AddRange(storeList);

    }

    public void GetPokeList(Action<List<PokemonData>> callBack)
    {
        callBack(allPokeList);
    }

    public void GetItemData(Action<ItemData> callback)
    {
        callback(itemData);
    }
    /// <summary>
    /// Equips itemData on the entry picked by ClickBtn, so Show and a slot click must come first.
    /// With an item already on, it swaps it and names the new and old items, leaving isUse as the
    /// caller passed it; with none on, it sets isUse to true.
    /// </summary>
    public string UseMachine(Item item, ref bool isUse)
    {
        if (pokeData.GetEquipItem() != null)
        {

            var oldItem = pokeData.GetEquipItem();
            pokeData.UnEquipItem();
            pokeData.EquipItem(itemData);

          return  string.Format(Localization.Get("k4001"),
                pokeData.GetDatabase().GetName(),
                item.GetName(), oldItem.GetName());

        }
        else if (pokeData.GetEquipItem() == null)
        {
            pokeData.EquipItem(itemData);
            isUse = true;
            return string.Format(Localization.Get("k8234"),
                item.GetName(), pokeData.GetDatabase().GetName(), pokeData.GetEquipItem().GetName());
        }
        isUse = false;
        return Localization.Get("k8235");
    }

    /// <summary>
    /// Clears all six slots, then fills them in list order. In compositing mode, entries whose
    /// battleAttribute2 is not 0 get the "team27" marker.
    /// </summary>
    void LoadPokemon()
    {
        GameData data = DataManager.I.currData;
        pokeList = data.GetPokemons();
        for (int i = 0; i < selectItemInfo.Length; i++)
        {
            selectItemInfo[i].Reset();
        }
        for (int k = 0; k < pokeList.Count;k++ )
        {
            selectItemInfo[k].SetInfo(pokeList[k]);
            if (pokeList[k].battleAttribute2 != 0 && Panel_pokemonCompositing.ComPositonPanelBtn)
            {
                sp_Confrim_Arr[k].gameObject.SetActive(true);
                sp_Confrim_Arr[k].spriteName = "team27";
            }
        }
        
        selectPanel.SetActive(true);
    }

    /// <summary>
    /// Slot views come from team 0's battle list, while pokeList still holds GetPokemons, and
    /// ClickBtn picks from pokeList.
    /// </summary>
    void LoadBattlePokemon()
    {
        GameData data = DataManager.I.currData;
        pokeList = data.GetPokemons();
        List<BattlePkm> pkmList= BattlePkm.GetPkmInTeam(0, true);
        for (int i = 0; i < selectItemInfo.Length; i++)
        {
            selectItemInfo[i].Reset();
        }
        for (int k = 0; k < pkmList.Count; k++)
        {
            selectItemInfo[k].SetInfo2(pkmList[k]);
            if (pkmList[k].attribute2 != 0 && Panel_pokemonCompositing.ComPositonPanelBtn)
            {
                sp_Confrim_Arr[k].gameObject.SetActive(true);
                sp_Confrim_Arr[k].spriteName = "team27";
            }
        }

        selectPanel.SetActive(true);
    }
    /// <summary>
    /// Clicks on empty slots, where the index is at least pokeList.Count, are ignored.
    /// </summary>
    void ClickBtn( GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        int index = btns.IndexOf(go);
        if(pokeList.Count<=index)
        {
            Debug.Log("Out of range");
            return;
        }

        // Multi-selection: clicking a picked slot drops it; picking past the limit drops the
        // oldest. Example with count 2 and picks [0,3]: clicking slot 5 removes 0, hides its
        // marker, and leaves [3,5].
        if(isMission)
        {
            if(removeIndex.Contains(index))
            {
                removeIndex.Remove(index);
            }
            else
            {
                if(removeIndex.Count==count)
                {
                    int a = removeIndex[0];
                    removeIndex.RemoveAt(0);
                    sp_Confrim_Arr[a].gameObject.SetActive(false);
                }
                removeIndex.Add(index);
            }

            // Confirm is usable only when exactly count slots are picked.
            ChangeBtnColor(removeIndex.Count == count);
            // Flipping the marker works for both adding and removing, because the marker state
            // tracks membership in removeIndex.
            sp_Confrim_Arr[index].gameObject.SetActive(!sp_Confrim_Arr[index].gameObject.activeSelf);
            
        }
        else
        {
            // Single selection: hide all frames, light the clicked one, and remember its entry for
            // the confirm handlers.
            ShowSelectFrame(0);
            selectedFrame[index].alpha = 1;
            pokeData = pokeList[index];
            pokemondataG = pokeData;
            PkmIndex = index;
        }
    }

    /// <summary>
    /// White with the collider on makes confirm clickable; black with the collider off blocks
    /// clicks.
    /// </summary>
    void ChangeBtnColor(bool isUse)
    {
        UISprite sp = btnConfirm.GetComponent<UISprite>();
        BoxCollider bc = btnConfirm.GetComponent<BoxCollider>();
        if(isUse)
        {
            sp.color = Color.white;
        }
        else
        {
            sp.color = Color.black;
        }
        bc.enabled = isUse;
    }

    void ShowSelectFrame(float num )
    {
        for(int i=0;i<6;i++)
        {
            selectedFrame[i].alpha = num;
        }
    }

    /// <summary>
    /// An item that already has an equip target only shows a message. Otherwise the list is shown
    /// if the item's openSelect flag is set, the item is stored for UseMachine, and it is applied
    /// in the panel with -1 when its useAbleInPanel flag allows.
    /// </summary>
    public void Show( ItemData data )
    {
        if (data.GetEquipTarget() != null)
        {
            if (UISingleton<UIConfirmationBox>.Instance != null)
            {
                UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8233"), data.Get().GetName()), ClosePanel);
            }
            return;
        }
        selectPanel.SetActive(data.Get().database.openSelect);
        itemData = data;      
        useItem = data.Get();

        if (useItem.database.useAbleInPanel)
        {
            useItem.ApplyUsingInPanel(-1);
        }
        else
        {
            Debug.LogWarning("不可在背包使用的物品");
        }
    }

    /// <summary>
    /// Rebinds both buttons, so ClickConfirm and ClickCancelBtn no longer run. Confirm opens the
    /// details panel and deletes this one; cancel shows the rent panel again and deletes this one.
    /// </summary>
    public void ShowPokemonToSelectRent()
    {
        Panel_PokemonRent.Instance.ShowUI(false);
        LoadPokemon();
        UIEventListener.Get(btnConfirm).onClick = (go) =>
                {
                    Debug.Log("点击了确定按钮");
                    GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_Details, (gg) =>
                    {
                        Panel_Details.Instance.ShowZhuZhanBtn();
                        GameUIControl.Instance.DeletePanel(this.gameObject);
                    });
                };

        UIEventListener.Get(btnCancel).onClick = (gg) =>
            {
                Debug.Log("点击了取消按钮");
                Panel_PokemonRent.Instance.ShowUI(true);
                GameUIControl.Instance.DeletePanel(this.gameObject);
            };

    }



    /// <summary>
    /// Multi-selection of amount entries. Confirm starts disabled, and once enabled it passes the
    /// picks to callback and then closes the panel. Cancel runs the stored Cancel before closing.
    /// </summary>
    public void ShowUI(Action<List<PokemonData>> callback, int amount, Action Cancel)
    {
        count = amount;
        lab_tips.text = string.Format(Localization.Get("k8357"), amount);
        isMission = true;
        selectPanel.SetActive(true);

        UIEventListener.Get(btnConfirm).onClick = (go) =>
            {
                callback(  GetSelects());
                ClosePanel();
            };
        LoadPokemon();
        Cancel_callBack = Cancel;
        ChangeBtnColor(false);
    }

    /// <summary>
    /// Like the other ShowUI, but ClosePanel is handed to callback so the caller decides when the
    /// panel closes.
    /// </summary>
    public void ShowUI(Action<List<PokemonData>, Action> callback, int amount, Action Cancel)
    {
        count = amount;
        lab_tips.text = string.Format(Localization.Get("k8357"), amount);
        isMission = true;
        selectPanel.SetActive(true);

        UIEventListener.Get(btnConfirm).onClick = (go) =>
        {
            callback(GetSelects(), ClosePanel);          
        };
        LoadPokemon();
        Cancel_callBack = Cancel;
        ChangeBtnColor(false);
    }

    /// <summary>
    /// Maps picked slots to entries in pick order, e.g. removeIndex [3,5] gives pokeList[3] then
    /// pokeList[5].
    /// </summary>
    List<PokemonData> GetSelects()
    {
        List<PokemonData> datas = new List<PokemonData>();
        for(int i=0;i<removeIndex.Count;i++)
        {
            datas.Add(pokeList[removeIndex[i]]);
        }

        return datas;
    }

    /// <summary>
    /// Needs a slot picked first. The callback's text is appended, and the backpack is refreshed by
    /// -icount.count. If ElvesSkillBook.NotFoundStr is set, the flag is cleared and no box is
    /// shown, so the panel stays open.
    /// </summary>
    void ClickConfirm( GameObject go)
    {
        am.ClickPlay(SoundType.Click);

        if (pokeData == null)
        {
            Debug.Log("[error]:pokeData is not exist");
            return;
        }

        sb.Append(whenSelect(pokeData, icount));
        Panel_Backpack.Instance.Refresh(-icount.count);

        if (UISingleton<UIConfirmationBox>.Instance != null)
        {

            if (ElvesSkillBook.NotFoundStr) { ElvesSkillBook.NotFoundStr = false; return; }
            UISingleton<UIConfirmationBox>.Instance.Show(sb.ToString(), ClosePanel);
        }
    }


    
    /// <summary>
    /// Puts the picked entry into a slot of the compositing panel: Elves 1 fills the main slot,
    /// Elves 2 fills the pair slot. The texture loads asynchronously, and the name, icon and
    /// cleanup are applied in the load callback, while pokemonUImgr is set right away.
    /// </summary>
    void ClickConfirmTest(GameObject go)
    {
   
        am.ClickPlay(SoundType.Click);

        if (pokeData == null)
        {
            Debug.Log("[error]:pokeData is not exist");
            return;
        }

        GameObject root = GameObject.Find("Panel_pokemonCompositing/root");
        //左侧
        GameObject mainPokemonTexture = root.transform.Find("Round floor/round1/Pokmon").gameObject;

        GameObject AddmainPokemonSprite = root.transform.Find("Round floor/round1/AddElves").gameObject;     
        GameObject mainAttSprite = root.transform.Find("Round floor/round1/btnUI/attriu").gameObject;
      
        //右侧
        GameObject PairPokemonTexture = root.transform.Find("Round floor/round2/Pokmon").gameObject;

        GameObject AddPairPokemonSprite = root.transform.Find("Round floor/round2/AddElves").gameObject;
        GameObject pairAttSprite = root.transform.Find("Round floor/round2/btnUI/attriu").gameObject;

        //下方图标金额
        UILabel CompositionGold = root.transform.Find("Round floor/round4/btnUI/Lb").GetComponent<UILabel>();

        //name
        UILabel PairPokemonName = root.transform.Find("Round floor/round2/btnUI/Lb").GetComponent<UILabel>();
        UILabel mainPokemonName = root.transform.Find("Round floor/round1/btnUI/Lb").GetComponent<UILabel>();
        //中间
        UILabel MainName= root.transform.Find("Round floor/MainRound/btmUI/Lb").GetComponent<UILabel>();

        UITexture main = mainPokemonTexture.GetComponent<UITexture>();
        UITexture pair = PairPokemonTexture.GetComponent<UITexture>();
        UISprite mainAttSprite2 = mainAttSprite.GetComponent<UISprite>();
        UISprite pairAttSprite2 = pairAttSprite.GetComponent<UISprite>();

        if (Panel_pokemonCompositing.Elves == 1)
        {
            mainPokemonTexture.SetActive(true);
            mainAttSprite2.spriteName = pokeData.GetDatabase().GetBattleAttributeIconName();
            const int groupId = 8787;
            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(pokeData.GetDatabase().image, groupId,(tex) =>
                {
                    main.mainTexture = tex;
                    main.MakePixelPerfect();
                    main.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    mainPokemonName.text = pokeData.GetDatabase().GetName();
                    MainName.text = pokeData.GetDatabase().GetName();
                    AddmainPokemonSprite.SetActive(false);   

                    // When both slots show a texture with the same name, the pair slot is emptied
                    // and its luck-stone count reset, so the same image never sits in both slots.
                    if (main.mainTexture != null&& pair.mainTexture!=null && main.mainTexture.name ==pair.mainTexture.name)
                    {
                        PairPokemonTexture.SetActive(false);
                        pairAttSprite2.spriteName = null;
                        PairPokemonName.text= null;
                        Panel_pokemonCompositing.LuckStoneAddNum = 0;
                        pokemonUImgr.pairPoke =null;

                        AddPairPokemonSprite.SetActive(true);

                    }
                    GameObject.Find("Panel_pokemonCompositing").SendMessage("ReplaceArrtibuteSprite");
                    GameObject.Find("Panel_pokemonCompositing").SendMessage("UpdatePanel2");

        
                    ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
                });
            if(main != null)
            {
                pokemonUImgr.mainPoke = pokeData;
                GameObject.Find("Panel_pokemonCompositing").SendMessage("GetUIPokemonLv");
            }          

        }
        else if (Panel_pokemonCompositing.Elves == 2)
        {
            PairPokemonTexture.SetActive(true);

            pairAttSprite2.spriteName = pokeData.GetDatabase().GetBattleAttributeIconName();

 
            const int groupId = 7979;
            ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(pokeData.GetDatabase().image, groupId,(tex) =>
            {
                pair.mainTexture = tex;
                pair.MakePixelPerfect();
                pair.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                PairPokemonName.text = pokeData.GetDatabase().GetName();
                AddPairPokemonSprite.SetActive(false);

                if (main.mainTexture != null && pair.mainTexture != null && pair.mainTexture.name == main.mainTexture.name)
                {
                    mainPokemonTexture.SetActive(false);
                    mainAttSprite2.spriteName = null;
                    AddmainPokemonSprite.SetActive(true);
                    mainPokemonName.text = null;
                    MainName.text = null;
                    pokemonUImgr.mainPoke = null;
                    CompositionGold.text = "[b]" + Localization.Get("k80001") + " X10000[/b]";
                }


                GameObject.Find("Panel_pokemonCompositing").SendMessage("ReplaceArrtibuteSprite");
                GameObject.Find("Panel_pokemonCompositing").SendMessage("loopBiao");
                GameObject.Find("Panel_pokemonCompositing").SendMessage("GetUIPokemonLv");
                GameObject.Find("Panel_pokemonCompositing").SendMessage("UpdatePanel2");

                CompositionGold.text = "[b]" + Localization.Get("k80001") + " X" + Convert.ToString(loopscript.GoldConsume) + "[/b]";

                // With the main slot empty, the attribute border icon is cleared too.
                if (main.mainTexture == null) {
                    GameObject.Find("attributeBorder2/attribute").GetComponent<UISprite>().spriteName = null;
                }

 

                ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
            });
            if (pair != null)
            {
                pokemonUImgr.pairPoke = pokeData;
            }             
        }   
        // Deactivating fires OnDisable, which deletes this panel.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Makes the picked entry current for skill settings and opens the skill panel. The callback
    /// clears FunctionOpen.Memoryskill, so a later Awake binds confirm to ClickConfirm again, and
    /// shows the money panel.
    /// </summary>
    public void ClickMemorySkill(GameObject go)
    {
        UISkillSettings.SetCurrent(pokeData);
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_skill, (ca) =>
        {

            ca.GetComponent<UISkillSettings>().UpdatePanel();

            
            FunctionOpen.Memoryskill = false;
            FunctionOpen.MemorysBtnBack = true;
            GameObject obj = GameObject.Find("Panel_Money");
            obj.transform.Find("root").gameObject.SetActive(true);
            UISingleton<Panel_Money>.Instance.Show(true, 0f);
        

        });
    }

    void ClickCancelBtn( GameObject go)
    {
        am.ClickPlay(SoundType.Click);
        if(Cancel_callBack!=null)
        {
            Cancel_callBack();
        }
        ClosePanel();
    }
    /// <summary>
    /// Entries are set to null rather than removed, so pokeList keeps its Count. sb is emptied so
    /// the next message starts fresh.
    /// </summary>
    void ClosePanel()
    {       
        ElvesSkillBook.SkillBookID = 0;
        for (int i = 0; i < pokeList.Count; i++)
        {
            pokeList[i] = null;
        }
   
        pokeData = null;
        useItem = null;
        sb.Remove(0, sb.Length);

        ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(IconGroupId);
        if (Instance != null)
            GameUIControl.Instance.DeletePanel(gameObject);
    }

    /// <summary>
    /// Editor helper: finds the first child sprite on the "SelectPanel" atlas and moves every child
    /// sprite onto it, except those on "PKMIcon". If no sprite uses that atlas, nothing changes.
    /// </summary>
    [ContextMenu("ChangeAtlas")]
    public void ChangeAtlas()
    {
        UISprite[] ss = gameObject.GetComponentsInChildren<UISprite>();
        if (ss == null)
            return;
        UIAtlas atlas=null;
        for (int i=0;i<ss.Length;i++)
        {
            if(ss[i].atlas!=null&&ss[i].atlas.name=="SelectPanel")
            {
                atlas = ss[i].atlas;
                break;
            }
        }
        Debug.Log(atlas != null ? atlas.name : "null");
        if (atlas == null)
            return;
        for (int i = 0; i < ss.Length; i++)
        {
            if (ss[i].atlas != null && ss[i].atlas.name == "PKMIcon")
                continue;
            ss[i].atlas = atlas;
        }
            
    }

    /// <summary>
    /// Editor helper: keeps the first child as a template, destroys the rest, and clones it back at
    /// the saved positions as Item1, Item2 and so on. It then rebuilds selectItemInfo and btns to
    /// match; with six children, five are replaced.
    /// </summary>
    [ContextMenu("CreateItem")]
    public void CloneItem()
    {
        int count = ItemParent.childCount;
        List<Transform> tranList = new List<Transform>();
        List<Vector3> positions = new List<Vector3>();
        for(int i=0;i<count;i++)
        {
            tranList.Add(ItemParent.GetChild(i));
            positions.Add(ItemParent.GetChild(i).localPosition);
        }

        for (int i = 1; i < count; i++)
            DestroyImmediate(tranList[i].gameObject);

        selectItemInfo = new BackPack_selecetItemInfo[6];
        selectItemInfo[0] = tranList[0].GetComponent<BackPack_selecetItemInfo>();

        btns = new List<GameObject>();
        btns.Add(tranList[0].gameObject);
        for (int i=1;i<count;i++)
        {
            GameObject obj=NGUITools.AddChild(ItemParent.gameObject, tranList[0].gameObject);
            obj.transform.localPosition = positions[i];
            obj.name = "Item" + i;
            selectItemInfo[i] = obj.GetComponent<BackPack_selecetItemInfo>();
            btns.Add(obj);
        }


    }
}
