/*
 * Lets the player spend recovery items from the bag on the pokemon shown in Panel_Details.
 * ClickRecoverBtn stores that pokemon in pokedata and opens the list if the pokemon is not already
 * full and the bag holds any HP, PP or status-clearing item. UpdateRecoverPanel then builds one
 * row per owned item stack, in HP, PP, status order, and loads their icons under ItemIconGroup. A
 * row's accept button runs ClickRecoverAccept, which maps the row back to an item id, applies the
 * effect, spends one item and rebuilds the list when the stack runs out. The back button releases
 * the rows and icons, destroys the rows and hands display back to Panel_Details.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class Panel_Recover : MonoBehaviour
{

    /// <summary>
    /// Item ids compared with the hashId of the clicked row in ClickRecoverAccept; each one selects
    /// its own branch of that switch.
    /// </summary>
    private const int SMALLHP = 3005;
    private const int MIDDLEHP = 3006;
    private const int BIGHP = 3007;
    private const int SPECIALHP = 3008;
    private const int SMALLPP = 3009;
    private const int MIDDLEPP = 3010;
    private const int BIGPP = 3011;
    private const int SLEEP = 3012;
    private const int POISIONING = 3013;
    private const int PALSY = 3015;
    private const int BURN = 3014;
    private const int ALL = 3017;
    /// <summary>
    /// Texture group key shared by the icon load in UpdateRecoverPanel and the UnLoad in
    /// ReleaseRecoverItem, so the icons are freed as one group.
    /// </summary>
    public const int ItemIconGroup = 500;
    [SerializeField]
    private GameObject recoverbtn;
    [SerializeField]
    private GameObject recoverlist;
    [SerializeField]
    private GameObject recoverback_btn;
    [SerializeField]
    private GameObject recover_prefab;
    [SerializeField]
    private UIScrollView recover_sv;
    [SerializeField]
    private UITable recover_table;
    /// <summary>
    /// One row per entry of UpdateRecoverPanel's merged item list, kept at the same index as that
    /// list.
    /// </summary>
    private List<UIRecoverItem> recoveritem = new List<UIRecoverItem>();
    /// <summary>
    /// Filled in the icon-load callback with each positive hashId, in list order;
    /// ClickRecoverAccept reads it by row index.
    /// </summary>
    private List<int> recoveritemsid = new List<int>();
    private List<PokemonData> pokemondata;
    /// <summary>
    /// Target of every item use; set in ClickRecoverBtn from the page index that Panel_Details
    /// reports.
    /// </summary>
    private PokemonData pokedata;
    private List<ItemData> HPrecoverInBag;//在背包的恢復藥水
    private List<ItemData> PPrecoverInBag;//在背包的恢復藥水
    private List<ItemData> RemoveAbnormal;
    public static int currpage;

    public Panel_Recover Instance { get; private set; }

    private AudioManager audioMgr;

    /// <summary>
    /// Wires the two buttons. audioMgr is assigned last, which works because the back handler only
    /// reads it when clicked, after Start has returned.
    /// </summary>
    private void Start()
    {
        UIEventListener.Get(recoverbtn).onClick = delegate (GameObject go)
        {
            // Loads the pnl_autohppp panel and calls RefreshTween on UiPokemonAutoHPPP once it is
            // loaded.
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_autohppp, (GameObject go2) =>
            {
                UISingleton<UiPokemonAutoHPPP>.Instance.RefreshTween();
            });
        };
        UIEventListener.Get(recoverback_btn).onClick = delegate (GameObject go)
        {
            audioMgr.PlaySound(SoundType.Click);
            recoverlist.SetActive(false);
            // Releases the rows and unloads the icon group before the row objects are destroyed,
            // so the textures go together with the list.
            ReleaseRecoverItem();
            DestroyTableChild(recover_table);
            Panel_Details.Instance.ChangeShow();
        };

        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
    }

    /// <summary>
    /// Refreshes the three bag lists, then picks one of three outcomes: a notice that the pokemon
    /// is full, the item list, or a prompt that leads to the mall.
    /// </summary>
    private void ClickRecoverBtn(GameObject go)
    {
        audioMgr.PlaySound(SoundType.Click);

        HPrecoverInBag = GetHPMedicineItem();
        PPrecoverInBag = GetPPMedicineItem();
        RemoveAbnormal = GetRemoveAbnormal();

        pokemondata = DataManager.I.currData.GetPokemons();
        // The page index picks the pokemon from GetPokemons by position; pokedata keeps it for
        // ClickRecoverAccept.
        int page = Panel_Details.Instance.ReturnCurrPage();
        pokedata = pokemondata[page];
        if (pokemondata[page].IsFullHpAndPP())
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8345"),null);
            return;
        }
        // One non-empty category is enough to open the list; e.g. zero HP and zero PP items but
        // one status item still opens it.
        if (HPrecoverInBag.Count > 0 || PPrecoverInBag.Count > 0 || RemoveAbnormal.Count>0)
        {
            recoverlist.SetActive(true);
            UpdateRecoverPanel();
            return;
        }
        
        // Nothing to use: the confirm action shows Panel_Money and loads the mall, then, once it
        // is loaded, deletes this panel and opens the CheapGoods group.
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8346"), Localization.Get("k8062"),Localization.Get("k8007"),()=> {

            //点击商城话费绑钻
            UISingleton<Panel_Money>.Instance.Show(true, 0f);
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (GameObject gu) =>
            {
                GameUIControl.Instance.DeletePanel(gameObject);
                Panel_Mall.Instance.Show(Mall.GroupType.CheapGoods, true);
            });
        } , null);
    }

    private void RecoverFullTips()
    {
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6012"),null);
    }

    public void Open()
    {
        recoverlist.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the list from the bag. HP, PP and status items are joined into itemdatas so that
    /// row i, itemdatas[i] and icon i line up; e.g. 2 HP stacks and 1 PP stack give rows 0–1 for HP
    /// and row 2 for PP.
    /// </summary>
    public void UpdateRecoverPanel()
    {
        // Only the list is cleared here; the old row objects have to be destroyed by the caller
        // through DestroyTableChild, or the new rows are added beside them.
        recoveritem.Clear();
        HPrecoverInBag = GetHPMedicineItem();
        PPrecoverInBag = GetPPMedicineItem();
        RemoveAbnormal = GetRemoveAbnormal();
        List<ItemData> itemdatas = new List<ItemData>();
        for (int i = 0,len= HPrecoverInBag.Count; i < len; i++)
        {
            itemdatas.Add(HPrecoverInBag[i]);
        }
        for (int i = 0, len = PPrecoverInBag.Count; i < len; i++)
        {
            itemdatas.Add(PPrecoverInBag[i]);
        }
        for (int i = 0, len = RemoveAbnormal.Count; i < len; i++)
        {
            itemdatas.Add(RemoveAbnormal[i]);
        }

        // The count equals itemdatas.Count, since itemdatas holds exactly the three lists.
        for (int i = 0,len = HPrecoverInBag.Count + PPrecoverInBag.Count + RemoveAbnormal.Count; i < len; i++)
        {
            recoveritem.Add(NGUITools.AddChild(recover_table.gameObject, recover_prefab).GetComponent<UIRecoverItem>());
            UIRecoverItem rci = recoveritem[i].GetComponent<UIRecoverItem>();
            UIEventListener.Get(rci.accept).onClick = ClickRecoverAccept;
            // The amount and name are wrapped in bold markup through LabFormat; the description is
            // left plain.
            rci.num.text = string.Format(LabFormat, Convert.ToString(itemdatas[i].amount));
            rci.recovername.text = string.Format(LabFormat,itemdatas[i].Get().GetName());
            rci.recoverdescript.text = itemdatas[i].Get().GetDesc();
        }
        // Reposition lays out the new rows in the table, then the scroll view goes back to its
        // start.
        recover_table.Reposition();
        recover_sv.ResetPosition();

        // Cleared here but refilled only when the load callback runs, which is when
        // ClickRecoverAccept gets ids to look up.
        recoveritemsid.Clear();

        List<string> list = new List<string>();
        for (int i = 0,len= itemdatas.Count; i < len; i++)
        {
            list.Add(itemdatas[i].Get().database.icon);
        }

        // Loads every row's icon under ItemIconGroup; the callback records the ids and passes each
        // row its id through UpdatePanel.
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(list, ItemIconGroup, () =>
        {
            int id = 0;
            for (int i = 0, len = itemdatas.Count; i < len; i++)
            {
                // Inside the loop i is always below len, so id is the item's hashId; an id of zero
                // only logs a warning, and neither zero nor a negative id is added to
                // recoveritemsid.
                id = i < len ? itemdatas[i].hashId : -1;
                if (id > 0)
                {
                    recoveritemsid.Add(itemdatas[i].hashId);
                }else if (id == 0)
                {
                    Debug.LogWarning("[Error] item id = 0");
                }

                
                recoveritem[i].UpdatePanel(id);
            }

        });
    }

    /// <summary>
    /// Uses one item on pokedata. The accept button's parent holds the UIRecoverItem, and its index
    /// in recoveritem gives the id; a row that is not in the list is ignored.
    /// </summary>
    private void ClickRecoverAccept(GameObject go)
    {
        UIRecoverItem item = go.transform.parent.GetComponent<UIRecoverItem>();
        int index = recoveritem.IndexOf(item);
        int recover = 0;
        if (index < 0) return;
        int id = recoveritemsid[index];

        // The bag amount is read again from DataManager, so a stack that is already at zero does
        // nothing.
        if (id > 0 && DataManager.I.currData.GetItemAmount(id, false) > 0)
        {
            switch (id)
            {
                // HP items: a full pokemon only gets a notice and keeps the item. Otherwise hp is
                // read before and after ChangeHP and the difference is reported, e.g. 120 before
                // and 170 after reports 50; one item is spent.
                case SMALLHP:
                    if (pokedata.IsFullHealth())
                    {
                        RecoverFullTips();
                    }
                    else
                    {
                        recover = (int)pokedata.hp;
                        RecoverHP(pokedata, 50);
                        recover = (int)(pokedata.hp - recover);
                        audioMgr.PlaySound(SoundType.Blood);
                        DataManager.I.currData.UpdateItemAmount(id,-1);
                        ShowTips(pokedata.GetDatabase().GetName(), ""+recover, true);
                    }
                    break;
                // MIDDLEHP, BIGHP and SPECIALHP follow the SMALLHP flow with 100, 200 and 300; the
                // number shown is still the measured change.
                case MIDDLEHP:
                    if (pokedata.IsFullHealth())
                    {
                        RecoverFullTips();
                    }
                    else
                    {
                        recover = (int)pokedata.hp;
                        RecoverHP(pokedata, 100);
                        recover = (int)(pokedata.hp - recover);
                        audioMgr.PlaySound(SoundType.Blood);
                        DataManager.I.currData.UpdateItemAmount(id, -1);
                        ShowTips(pokedata.GetDatabase().GetName(), "" + recover, true);
                    }
                    break;
                case BIGHP:
                    if (pokedata.IsFullHealth())
                    {
                        RecoverFullTips();
                    }
                    else
                    {
                        recover = (int)pokedata.hp;
                        RecoverHP(pokedata, 200);
                        recover = (int)(pokedata.hp - recover);
                        audioMgr.PlaySound(SoundType.Blood);
                        DataManager.I.currData.UpdateItemAmount(id, -1);
                        ShowTips(pokedata.GetDatabase().GetName(), "" + recover, true);
                    }
                    break;
                case SPECIALHP:
                    if (pokedata.IsFullHealth())
                    {
                        RecoverFullTips();
                    }
                    else
                    {
                        recover = (int)pokedata.hp;
                        RecoverHP(pokedata, 300);
                        recover = (int)(pokedata.hp - recover);
                        audioMgr.PlaySound(SoundType.Blood);
                        DataManager.I.currData.UpdateItemAmount(id, -1);
                        ShowTips(pokedata.GetDatabase().GetName(), "" + recover, true);
                    }
                    break;
                // PP items follow the same check-then-spend flow, but the tip shows the fixed 5
                // rather than a measured change; MIDDLEPP and BIGPP use 10 and 20 the same way.
                case SMALLPP:
                    if (pokedata.IsFullPP())
                    {
                        RecoverFullTips();
                    }
                    else
                    {
                        RecoverSP(pokedata, 5);
                        audioMgr.PlaySound(SoundType.Blood);
                        DataManager.I.currData.UpdateItemAmount(id, -1);
                        ShowTips(pokedata.GetDatabase().GetName(), "5", false);
                    }
                    break;
                case MIDDLEPP:
                    if (pokedata.IsFullPP())
                    {
                        RecoverFullTips();
                    }
                    else
                    {
                        RecoverSP(pokedata, 10);
                        audioMgr.PlaySound(SoundType.Blood);
                        DataManager.I.currData.UpdateItemAmount(id, -1);
                        ShowTips(pokedata.GetDatabase().GetName(), "10", false);
                    }
                    break;
                case BIGPP:
                    if (pokedata.IsFullPP())
                    {
                        RecoverFullTips();
                    }
                    else
                    {
                        RecoverSP(pokedata, 20);
                        audioMgr.PlaySound(SoundType.Blood);
                        DataManager.I.currData.UpdateItemAmount(id, -1);
                        ShowTips(pokedata.GetDatabase().GetName(), "20", false);
                    }
                    break;
                // Status items: with no abnormal state only a notice is shown. Otherwise the
                // item's GetTORemove state has to equal the pokemon's current state; only then is
                // the state set to None and one item spent, else a mismatch notice is shown and
                // the item kept. POISIONING, PALSY and BURN repeat this with their own text key.
                case SLEEP:
                    if (pokedata.abnormal == AbnormalState.None)
                    {
                        
                        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8241"),Localization.Get("k70012"), pokedata.GetDatabase().GetName()), null);
                    }
                    else
                    {
                        RemoveAbnormal CurrentAbnormal = MonoSingleton<ItemMgr>.Instance.GetItem(id) as RemoveAbnormal;
                        AbnormalState tremove = CurrentAbnormal.GetTORemove();
                        if (pokedata.abnormal == tremove)
                        {
                            audioMgr.PlaySound(SoundType.Blood);
                            pokedata.abnormal = AbnormalState.None;
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8242"), Localization.Get("k70012"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                            DataManager.I.currData.UpdateItemAmount(id, -1);
                        }
                        else
                        {
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8243"), Localization.Get("k70012"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                        }

                    }
                    break;
                case POISIONING:
                    if (pokedata.abnormal == AbnormalState.None)
                    {
                        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8241"), Localization.Get("k70013"), pokedata.GetDatabase().GetName()), null);
                    }
                    else
                    {
                        RemoveAbnormal CurrentAbnormal = MonoSingleton<ItemMgr>.Instance.GetItem(id) as RemoveAbnormal;
                        AbnormalState tremove = CurrentAbnormal.GetTORemove();
                        if (pokedata.abnormal == tremove)
                        {
                            audioMgr.PlaySound(SoundType.Blood);
                            pokedata.abnormal = AbnormalState.None;
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8242"), Localization.Get("k70013"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                            DataManager.I.currData.UpdateItemAmount(id, -1);
                        }
                        else
                        {
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8243"), Localization.Get("k70013"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                        }

                    }
                    break;
                case PALSY:
                    if (pokedata.abnormal == AbnormalState.None)
                    {
                        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8241"), Localization.Get("k70014"), pokedata.GetDatabase().GetName()), null);
                    }
                    else
                    {
                        RemoveAbnormal CurrentAbnormal = MonoSingleton<ItemMgr>.Instance.GetItem(id) as RemoveAbnormal;
                        AbnormalState tremove = CurrentAbnormal.GetTORemove();
                        if (pokedata.abnormal == tremove)
                        {
                            audioMgr.PlaySound(SoundType.Blood);
                            pokedata.abnormal = AbnormalState.None;
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8242"), Localization.Get("k70014"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                            DataManager.I.currData.UpdateItemAmount(id, -1);
                        }
                        else
                        {
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8243"), Localization.Get("k70014"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                        }
                    }
                    break;
                case BURN:
                    if (pokedata.abnormal == AbnormalState.None)
                    {
                        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8241"), Localization.Get("k70015"), pokedata.GetDatabase().GetName()), null);
                    }
                    else
                    {
                        RemoveAbnormal CurrentAbnormal = MonoSingleton<ItemMgr>.Instance.GetItem(id) as RemoveAbnormal;
                        AbnormalState tremove = CurrentAbnormal.GetTORemove();
                        if (pokedata.abnormal == tremove)
                        {
                            audioMgr.PlaySound(SoundType.Blood);
                            pokedata.abnormal = AbnormalState.None;
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8242"), Localization.Get("k70015"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                            DataManager.I.currData.UpdateItemAmount(id, -1);
                        }
                        else
                        {
                            UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8243"), Localization.Get("k70015"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                        }
                    }
                    break;
                // ALL skips the match check: any abnormal state is cleared and one item is spent.
                case ALL:
                    if (pokedata.abnormal == AbnormalState.None)
                    {
                        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8241"), Localization.Get("k70017"), pokedata.GetDatabase().GetName()), null);
                    }
                    else
                    {
                        audioMgr.PlaySound(SoundType.Blood);
                        pokedata.abnormal = AbnormalState.None;
                        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k8242"), Localization.Get("k70017"), pokedata.GetDatabase().GetName(), pokedata.abnormal.GetName()), null);
                        DataManager.I.currData.UpdateItemAmount(id, -1);
                    }
                    break;
                default:
                    break;
            }

            // Refreshes the row's count after every branch, including branches that spent nothing.
            item.num.text = Convert.ToString(DataManager.I.currData.GetItemAmount(id, false));
            // When the stack is empty, all rows are destroyed and the list is rebuilt from the
            // bag, which drops the spent item's row and indexes recoveritemsid again.
            if (DataManager.I.currData.GetItemAmount(id, false) <= 0)
            {
                recoveritem.Remove(item);
                DestroyTableChild(recover_table);
                UpdateRecoverPanel();            
            }
        }
    }


    /// <summary>
    /// Collects the bag's ItemData for every item type that ItemMgr lists as HPMedicine; a type may
    /// add several entries or none, in ItemMgr's order.
    /// </summary>
    public List<ItemData> GetHPMedicineItem()
    {
        List<HPMedicine> list = MonoSingleton<ItemMgr>.Instance.GetItems<HPMedicine>();
        List<ItemData> data = new List<ItemData>();
        for (int i = 0, len = list.Count; i < len; i++)
        {
            data.AddRange(DataManager.I.currData.GetItems(list[i].database.hashId));
        }
        return data;
    }

    /// <summary>
    /// Same as GetHPMedicineItem, for PPMedicine types.
    /// </summary>
    public List<ItemData> GetPPMedicineItem()
    {
        List<PPMedicine> list = MonoSingleton<ItemMgr>.Instance.GetItems<PPMedicine>();
        List<ItemData> data = new List<ItemData>();
        for (int i = 0,len= list.Count; i < len; i++)
        {
            data.AddRange(DataManager.I.currData.GetItems(list[i].database.hashId));
        }
        return data;
    }

    /// <summary>
    /// Same as GetHPMedicineItem, for RemoveAbnormal types.
    /// </summary>
    public List<ItemData> GetRemoveAbnormal()
    {
        List<RemoveAbnormal> list = MonoSingleton<ItemMgr>.Instance.GetItems<RemoveAbnormal>();
        List<ItemData> data = new List<ItemData>();
        for (int i = 0; i < list.Count; i++)
        {
            data.AddRange(DataManager.I.currData.GetItems(list[i].database.hashId));
        }
        return data;
    }

    private void RecoverHP(PokemonData pokemondata, int hpup)
    {
        pokemondata.ChangeHP(hpup);
    }

    private void RecoverSP(PokemonData pokemondata, int spup)
    {
        pokemondata.ChangePP(spup);
    }

    /// <summary>
    /// The HP or PP suffix text is appended to the k6015 text before formatting, so {0} gets the
    /// pokemon name and {1} the amount, wherever they appear in either part.
    /// </summary>
    private void ShowTips(string pkname, string up, bool health)
    {
        string tips= health ?  Localization.Get("k6013") : Localization.Get("k6014");
        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k6015") +tips, pkname,up), null);
    }
    /// <summary>
    /// Bold markup applied to the row amount and name labels.
    /// </summary>
    const string LabFormat = "[b]{0}[/b]";
    /// <summary>
    /// Calls Release on every row and unloads the icon group; it does not destroy the row objects
    /// or clear recoveritem.
    /// </summary>
    public void ReleaseRecoverItem()
    {
        for (int i = 0,len= recoveritem.Count; i < len; i++)
        {
            recoveritem[i].Release();
        }
        ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(ItemIconGroup);
    }

    /// <summary>
    /// Unity's Destroy takes effect after the current frame update, so childCount and the child
    /// indices stay stable while looping and every child is destroyed.
    /// </summary>
    public void DestroyTableChild(UITable table)
    {
        for (int i = 0,len= table.transform.childCount; i < len; i++)
        {
            GameObject go = table.transform.GetChild(i).gameObject;
            Destroy(go);
        }
    }
}
