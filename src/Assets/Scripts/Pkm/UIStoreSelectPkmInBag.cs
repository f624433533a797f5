/*
 * Runs the dialog that swaps a stored Pokémon with a party member. OpenAndUpdatePanel fills six
 * slots from the current save, and clicks on the slots keep a single selected index. Accept swaps
 * that party member with UIStoreMain.selected from the store, then closes and redraws the store
 * grid. Cancel closes without any change.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStoreSelectPkmInBag : UISingleton<UIStoreSelectPkmInBag>
{
    [SerializeField] GameObject btnCancel;
    [SerializeField] GameObject btnAccept;
    /// <summary>
    /// pkms
    /// </summary>
    [SerializeField] List<UIStoreSelectPkm> pkms;
    /// <summary>
    /// Index into pkms of the highlighted slot, or -1 when there is none; it is reset on every open
    /// and close.
    /// </summary>
    int selected = -1;

    /// <summary>
    /// 定制面板
    /// </summary>
    public void OpenAndUpdatePanel()
    {
        selected = -1;
        GameData pd = DataManager.I.currData;
        // Reads party positions 0 to 5, so pkms needs at least six entries.
        for (int i = 0; i < 6; ++i)
        {
            pkms[i].UpdatePanel(pd.GetPokemon(i));
        }
        root.SetActive(true);
    }

    /// <summary>
    /// 释放面板
    /// </summary>
    public void ReleaseAndClose()
    {
        selected = -1;
        for (int i = 0, n = pkms.Count; i < n; ++i)
        {
            pkms[i].Release();
        }
        root.SetActive(false);
    }

    /// <summary>
    /// 被点击了宝可梦
    /// </summary>
    public void ClickPkm(UIStoreSelectPkm ui)
    {
        int index = pkms.IndexOf(ui);
        // Clicking the slot that is already selected does nothing.
        if (selected == index)
        {
            return;
        }
        if (selected >= 0)
        {
            pkms[selected].SetSelectState(false);
        }
        selected = index;
        pkms[selected].SetSelectState(true);
    }

    /// <summary>
    /// 点击cancel
    /// </summary>
    void ClickBtnCancel(GameObject ui)
    {
        ReleaseAndClose();
        // Passing -1 keeps the store grid on its current tab when it is redrawn.
        GetComponent<UIStoreSelectPkmInStore>().UpdatePanel(-1);
    }

    /// <summary>
    /// 点击accept
    /// </summary>
    void ClickbtnAccept(GameObject ui)
    {
        // Accept is ignored until a slot has been chosen.
        if (selected < 0)
            return;
        GameData pd = DataManager.I.currData;
        // The store index is found from the UIStoreMain.selected object itself, so that object
        // must still be in the store list.
        pd.SwapPokemonFromStore(selected, pd.store.IndexOf(UIStoreMain.selected));
        ReleaseAndClose();
        UIStoreMain.selected = null;
        GetComponent<UIStoreSelectPkmInStore>().UpdatePanel(-1);
    }

    void Awake()
    {
        UIEventListener.Get(btnCancel).onClick = ClickBtnCancel;
        UIEventListener.Get(btnAccept).onClick = ClickbtnAccept;
    }
}
