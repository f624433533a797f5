/*
 * Shows the store's Pokémon in a grid of 12 per page, with attribute tabs and paging. On its first
 * call UpdatePanel wires the buttons. Each call copies the store list, keeps only matches for tabs
 * 1 to 10, sorts the result, clamps the page and fills the slots. A click on a slot maps back to
 * that entry's index in the full store list and hands it to UIStoreMain, so the filtered list is
 * only a view. Other panels call UpdatePanel(-1) to redraw on the current tab.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStoreSelectPkmInStore : MonoBehaviour
{
    [SerializeField] GameObject root;
    /// <summary>
    /// 标题 
    /// </summary>
    [SerializeField] UILabel labTitle;
    /// <summary>
    /// 数量
    /// </summary>
    [SerializeField] UILabel labNum;
    /// <summary>
    /// 分页
    /// </summary>
    [SerializeField] UILabel labPage;
    /// <summary>
    /// 分页左键
    /// </summary>
    [SerializeField] GameObject btnLeft;
    /// <summary>
    /// 分页右键
    /// </summary>
    [SerializeField] GameObject btnRight;
    /// <summary>
    /// 返回键
    /// </summary>
    [SerializeField] GameObject btnBack;
    /// <summary>
    /// Tab按键
    /// </summary>
    [SerializeField] List<UISprite> btnTabs;
    /// <summary>
    /// 图标的按键
    /// </summary>
    [SerializeField] List<GameObject> btnIcons;
    [SerializeField] List<UISprite> spIcons;
    [SerializeField] List<UILabel> labNames;
    /// <summary>
    /// 当前的Tab
    /// </summary>
    int curTab;
    /// <summary>
    /// 当前页数
    /// </summary>
    int curPage;
    /// <summary>
    /// 存储的宝可梦
    /// </summary>
    List<PokemonData> pkms = new List<PokemonData>();
    /// <summary>
    /// 是否已经初始化
    /// </summary>
    bool inited = false;

    /// <summary>
    /// 刷新面板
    /// </summary>
    public void UpdatePanel(int attribute = -1)
    {
        // Listeners are attached once, on the first refresh.
        if (!inited)
        {
            UIEventListener.Get(btnBack).onClick = ClickBtnBack;
            UIEventListener.Get(btnLeft).onClick = ClickBtnLeft;
            UIEventListener.Get(btnRight).onClick = ClickBtnRight;
            int n = btnTabs.Count;
            for (int i = 0; i < n; ++i)
            {
                UIEventListener.Get(btnTabs[i].gameObject).onClick = ClickBtnTab;
            }
            n = btnIcons.Count;
            for (int i = 0; i < n; ++i)
            {
                UIEventListener.Get(btnIcons[i]).onClick = ClickPkmIcon;
            }
            inited = true;
        }
        if (!root.activeSelf)
        {
            root.SetActive(true);
        }
        // -1 keeps the current tab, which the paging buttons and other panels rely on.
        if (attribute != -1)
        {
            curTab = attribute;
        }
        pkms.Clear();
        pkms.AddRange(DataManager.I.currData.store);
        // An entry stays if either of its two attributes equals the tab. Null entries and entries
        // without database data are dropped, but only when filtering.
        if (curTab > 0 && curTab < 11)
        {
            // The loop runs backwards so that RemoveAt does not shift entries still to be visited.
            for (int i = pkms.Count - 1; i >= 0; --i)
            {
                PokemonData pd = pkms[i];
                if (pd == null)
                {
                    pkms.RemoveAt(i);
                }
                else
                {
                    PokemonDataInDB db = pd.GetDatabase();
                    if (db == null)
                    {
                        pkms.RemoveAt(i);
                    }
                    else if (db.battleAttribute != curTab && pd.battleAttribute2 != curTab)
                    {
                        pkms.RemoveAt(i);
                    }
                }
            }
        }
        if (pkms.Count > 1)
        {
            pkms.Sort(Comparisons.SortPokemonData);
        }
        for (int i = 0, n = btnTabs.Count; i < n; ++i)
        {
            if (i == curTab)
            {
                btnTabs[i].spriteName = "bp- (10)";
            }
            else
            {
                btnTabs[i].spriteName = "bp- (9)";
            }
        }
        // The page count rounds up, with a minimum of one page. For example, 25 entries give 25/12
        // = 2 plus 1 for the remainder, so 3 pages; 0 entries give 1 page.
        int num = pkms.Count;
        int page = 1;
        if (num != 0)
        {
            page = num / 12;
            if ((num % 12) != 0)
            {
                ++page;
            }
        }
        // Pulls curPage back inside the new page count, for example after switching to a tab with
        // fewer entries.
        while ((curPage + 1) > page)
        {
            --curPage;
        }
        if (curPage < 0)
        {
            curPage = 0;
        }
        for (int i = 0; i < 12; ++i)
        {
            int index = i + curPage * 12;
            // Slots past the last entry are blanked.
            if (index >= num)
            {
                UpdatePanel(null, i);
            }
            else
            {
                UpdatePanel(pkms[index], i);
            }
        }
        labNum.text = num.ToString();
        labPage.text = string.Format("{0}/{1}", curPage + 1, page);
        // The title key is k8013 plus the tab clamped to 0..11; for example, tab 3 uses k8016.
        labTitle.text = Localization.Get("k" + (8013 + Mathf.Clamp(curTab, 0, 11)));
    }

    /// <summary>
    /// 刷新一个位置的Pokemon
    /// </summary>
    void UpdatePanel(PokemonData data, int index)
    {
        if (data == null)
        {
            spIcons[index].spriteName = string.Empty;
            labNames[index].text = string.Empty;
        }
        else
        {
            PokemonDataInDB db = data.GetDatabase();
            if (db == null)
            {
                spIcons[index].spriteName = string.Empty;
                labNames[index].text = string.Empty;
            }
            else
            {
                spIcons[index].spriteName = db.icon;
                labNames[index].text = db.GetName();
            }
        }
    }

    /// <summary>
    /// 释放存储的宝可梦
    /// </summary>
    void Release()
    {
        pkms.Clear();
    }

    /// <summary>
    /// 返回按键
    /// </summary>
    void ClickBtnBack(GameObject go)
    {
        Release();
        UISingleton<UIStoreMain>.Instance.ClickBtnBackInStore();
    }

    /// <summary>
    /// 点击宝可梦
    /// </summary>
    void ClickPkmIcon(GameObject go)
    {
        int index = btnIcons.IndexOf(go);
        if (index == -1)
            return;
        // Converts the slot number into an index in the filtered list for the current page.
        index += curPage * 12;
        if (pkms.Count <= index || index < 0)
            return;

        // The entry is read before Release empties pkms.
        PokemonData pd = pkms[index];
        Release();
        root.SetActive(false);
        // The entry is looked up in the full store list, because indexes in pkms refer to the
        // filtered, sorted copy.
        UISingleton<UIStoreMain>.Instance.ClickBtnPkmInStore(DataManager.I.currData.store.IndexOf(pd));
    }

    /// <summary>
    /// 点击向左
    /// </summary>
    void ClickBtnLeft(GameObject go)
    {
        if (curPage <= 0)
            return;
        --curPage;
        UpdatePanel(curTab);
    }

    /// <summary>
    /// 点击向右
    /// </summary>
    void ClickBtnRight(GameObject go)
    {
        // Stops when the next page would start past the last entry. For example, with 24 entries
        // page 0 can move to page 1, but page 1 cannot move on.
        if (pkms.Count <= (curPage + 1) * 12)
            return;
        ++curPage;
        UpdatePanel(curTab);
    }

    void ClickBtnTab(GameObject go)
    {
        // The clicked tab's index in btnTabs becomes the new curTab.
        UpdatePanel(btnTabs.IndexOf(go.GetComponent<UISprite>()));
    }
}
