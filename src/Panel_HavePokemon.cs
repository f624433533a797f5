/*
 * Shows a paged, tab-filtered grid of the player's monsters, one per GetDatabase().hashId, and
 * passes the clicked one's icon to the rent panel. UpdatePanel wires the buttons once and rebuilds
 * the list through FiltratePokemon from stored monsters, then carried ones. When the tab is 1 to
 * 10 it also drops monsters whose attribute doesn't match. It then sorts, colours the tabs, clamps
 * the page and fills fifteen icon slots. The page and tab buttons call UpdatePanel again. Clicking
 * an icon maps the slot back to a list index, hands that icon to Panel_PokemonRent.Instance and
 * deletes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 租借精灵界面，左下角界面的讲解
/// </summary>
public class Panel_HavePokemon : MonoBehaviour
{

    /// <summary>
    /// Container made visible by UpdatePanel and hidden again after an icon is picked.
    /// </summary>
    [SerializeField] private GameObject root;
    [SerializeField] private UILabel labNum;
    [SerializeField] private UILabel labPage;
    [SerializeField] private GameObject btnLeft;
    [SerializeField] private GameObject btnRight;
    [SerializeField] private GameObject btnBack;                        //返回按钮
    /// <summary>
    /// The index in this list is the tab number kept in curTab; tab 0, or any index outside 1 to
    /// 10, shows every monster unfiltered.
    /// </summary>
    [SerializeField] private List<UISprite> btnTabs;                    //类型按钮的颜色（一个超级好的遮罩而已）
    /// <summary>
    /// A slot's index plus curPage * perPageNum selects the entry in pkms, so slot i here must
    /// match spIcons[i].
    /// </summary>
    [SerializeField] private List<GameObject> btnIcons;                 //头像遮罩
    /// <summary>
    /// UpdatePanel writes indexes 0 to 14, so the list needs at least fifteen sprites.
    /// </summary>
    [SerializeField] private List<UISprite> spIcons;                    //精灵头像

    /// <summary>
    /// Rebuilt on every UpdatePanel and emptied by Release; the click handlers read it between
    /// refreshes.
    /// </summary>
    private List<PokemonData> pkms = new List<PokemonData>();              //存储过滤之后的精灵数据
    /// <summary>
    /// hashId values already added during FiltratePokemon, used to skip later monsters with the
    /// same id.
    /// </summary>
    private List<int> pokemonId = new List<int>();
    /// <summary>
    /// Kept between calls, so UpdatePanel with -1 reuses the last tab.
    /// </summary>
    private int curTab;
    /// <summary>
    /// Zero-based page, clamped into range on every refresh.
    /// </summary>
    private int curPage;
    private const int perPageNum = 15;                                      //每页显示的个数

    public static Panel_HavePokemon Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestory()
    {
        Instance = null;
    }


    private bool inited;    //是否初始化，只初始化一次
    /// <summary>
    /// 展现数据。不传参数那么调用者会继续沿用当前的属性
    /// </summary>
    public void UpdatePanel(int attribute = -1)
    {
        //初始化
        if (!inited)
        {
            // Handlers are assigned with =, so each button holds one handler; inited skips this
            // block after the first call.
            UIEventListener.Get(btnBack).onClick = ClickBtnBack;
            UIEventListener.Get(btnLeft).onClick = ClickBtnLeft;
            UIEventListener.Get(btnRight).onClick = ClickBtnRight;
            int btnTabN = btnTabs.Count;
            for (int i = 0; i < btnTabN; i++)
            {
                UIEventListener.Get(btnTabs[i].gameObject).onClick = ClickBtnTab;
            }
            btnTabN = btnIcons.Count;
            for (int i = 0; i < btnTabN; i++)
            {
                UIEventListener.Get(btnIcons[i]).onClick = ClickPkmIcon;
            }
            inited = true;
        }

        //刷新UI
        if (!root.activeSelf)
        {
            root.SetActive(true);
        }

        // -1 keeps the current tab: the rent panel passes -1 and the page buttons pass curTab
        // back.
        if (attribute != -1)
        {
            curTab = attribute;
        }

        // Refills pkms from scratch, so the filter below always starts from the full deduplicated
        // list.
        FiltratePokemon();


        //筛选
        if (curTab > 0 && curTab < 11)
        {
            // Walking backwards keeps RemoveAt from shifting entries not yet visited.
            for (int i = pkms.Count - 1; i >= 0; i--)
            {
                PokemonData pkm = pkms[i];
                if (pkm == null)
                {
                    pkms.RemoveAt(i);
                    continue;
                }

                PokemonDataInDB pokemonDB = pkm.GetDatabase();
                if (pokemonDB == null)
                {
                    pkms.RemoveAt(i);
                    continue;
                }

                // A monster stays if either value matches: with curTab 3, database attribute 5 and
                // battleAttribute2 3, it is kept.
                if (pokemonDB.battleAttribute != curTab && pkm.battleAttribute2 != curTab)
                {
                    pkms.RemoveAt(i);
                    continue;
                }
            }
        }

        //排序
        if (pkms.Count > 1)
        {
            pkms.Sort(Comparisons.SortPokemonData);
        }

        //按钮颜色
        int sum = btnTabs.Count;
        // The selected tab gets the other sprite and a higher depth so it draws above its
        // neighbours.
        for (int i = 0; i < sum; i++)
        {
            if (i == curTab)
            {
                btnTabs[i].spriteName = "bp- (10)";;   //活动的按钮 Battle-Attribute-Drink
                btnTabs[i].depth = 5;
            }
            else
            {
                btnTabs[i].spriteName = "bp- (9)"; //不活动的按钮 Battle-Attribute-Plain
                btnTabs[i].depth = 2;
            }
        }

        //按页分割
        int pkmN = pkms.Count;      //总数
        int pageN = 1;              //页数
        // Ceiling division: 31 monsters give 31 / 15 = 2, plus one for the remainder, so 3 pages;
        // an empty list still counts as one page and reads 1/1.
        if (pkmN != 0)
        {
            pageN = pkmN / perPageNum;
            if (pkmN % perPageNum != 0)
            {
                pageN++;
            }
        }
        // Needed after a tab change shrinks the list: page index 4 with 3 pages steps back to 2.
        while (curPage + 1 > pageN)
        {
            curPage--;      //确保不超出范围
        }
        if (curPage < 0)
        {
            curPage = 0;       //确保不小于0  
        }

        // Slot i shows entry i + curPage * 15; with 20 entries on page index 1, slots 0 to 4 show
        // entries 15 to 19 and slots 5 to 14 are cleared.
        for (int i = 0; i < 15; i++)
        {
            int its = i + curPage * perPageNum;
            if (its >= pkmN)
            {
                UpdatePanel(null, i);    //没有找到对应的精灵就清空
            }
            else
            {
                UpdatePanel(pkms[its], i);
            }
        }

        //统计
        labNum.text = pkmN.ToString();                  //刷新种类个数
        labPage.text = string.Format("{0}/{1}", curPage + 1, pageN);    //刷新页码
    }

    /// <summary>
    /// 刷新展示的画面
    /// </summary>
    /// <param name="data">精灵数据，为Null则会清空</param>
    /// <param name="index">存放在 spIcons 中的索引序号</param>
    private void UpdatePanel(PokemonData data, int index)
    {
        // A missing monster or a missing database entry both blank the slot's sprite.
        if (data == null)
        {
            spIcons[index].spriteName = string.Empty;
            return;
        }

        PokemonDataInDB pkm = data.GetDatabase();
        if (pkm == null)
        {
            spIcons[index].spriteName = string.Empty;
            return;
        }

        spIcons[index].spriteName = pkm.icon;
    }

    /// <summary>
    /// Clears the pokemon data.
    /// </summary>
    private void Release()
    {
        // Only the list is emptied; curTab and curPage keep their values for the next UpdatePanel.
        pkms.Clear();
    }

    private void ClickBtnBack(GameObject go)
    {
        Release();
        GameUIControl.Instance.DeletePanel(gameObject);
    }

    private void ClickPkmIcon(GameObject go)
    {
        // IndexOf returns -1 when the clicked object is not one of the icon slots.
        int idx = btnIcons.IndexOf(go);
        if (idx == -1)
        {
            return;
        }
        idx = idx + curPage * perPageNum;   //左边序号 + 当前页数 * 每页显示画废个数 = 索引
        // Clicking an empty slot on the last page points past the list end and is ignored.
        if (pkms.Count <= idx || idx < 0)
        {
            return;
        }
        PokemonData pkm = pkms[idx];
        // The entry is read before Release empties pkms.
        Release();
        root.SetActive(false);
        // The rent panel loads this icon as a texture and also saves the name in
        // currData.pokemonRentIcon.
        Panel_PokemonRent.Instance.SetLeftPokemonIcon(pkm.GetDatabase().icon);
        GameUIControl.Instance.DeletePanel(gameObject);
    }

    private void ClickBtnLeft(GameObject go)
    {
        if (curPage <= 0)
        {
            return;
        }
        curPage--;
        UpdatePanel(curTab);
    }

    //  左右按钮
    private void ClickBtnRight(GameObject go)
    {
        // Moves on only when entries exist past this page: with 30 entries on page index 1, 30 <=
        // 2 * 15, so nothing happens.
        if (pkms.Count <= (curPage + 1) * perPageNum)
        {
            return;
        }
        curPage++;
        UpdatePanel(curTab);
    }

    //  点击选项卡
    private void ClickBtnTab(GameObject go)
    {
        // If the sprite isn't in btnTabs, IndexOf gives -1, which UpdatePanel treats as keeping
        // the current tab.
        UpdatePanel(btnTabs.IndexOf(go.GetComponent<UISprite>()));
    }

    private void FiltratePokemon()
    {
        // Stored monsters are scanned first, so when a stored and a carried monster share a hashId
        // the stored one is kept.
        pkms.Clear();
        pokemonId.Clear();
        // 存储的精灵
        for (int i = 0; i < DataManager.I.currData.store.Count; i++)
        {
            if (!pokemonId.Contains(DataManager.I.currData.store[i].GetDatabase().hashId))
            {
                pkms.Add(DataManager.I.currData.store[i]);      //先把所有的精灵都罗列出来
                pokemonId.Add(DataManager.I.currData.store[i].GetDatabase().hashId);
            }
        }
        // 携带的精灵
        for (int i = 0; i < DataManager.I.currData.pokemons.Count; i++)
        {
            if (!pokemonId.Contains(DataManager.I.currData.pokemons[i].GetDatabase().hashId))
            {
                pkms.Add(DataManager.I.currData.pokemons[i]);      //先把所有的精灵都罗列出来
                pokemonId.Add(DataManager.I.currData.pokemons[i].GetDatabase().hashId);
            }
        }
    }
}
