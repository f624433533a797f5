/*
 * Runs the rent screen. The left side shows the player's chosen monster icon plus counters filled
 * by GetData. Two pop-ups list either owned monsters or badge and celestial-monster rows. Awake
 * records which badge items are owned and which challenge flags are set. Start loads icon and name
 * data, builds one monster list sorted by rarity then level, restores or sets the saved left icon,
 * and wires every button. In each pop-up, one tab hides the other tab's table and shows or builds
 * its own. Rows are created once per table, guarded by an isInstance flag, and later visits only
 * reactivate that table.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
///     租借精灵界面
/// </summary>
public class Panel_PokemonRent : MonoBehaviour
{

    /// <summary>
    /// Shown or hidden by ShowUI.
    /// </summary>
    [SerializeField] private GameObject root;
    //徽章和怪物页面
    [SerializeField] private GameObject monsterAndHuizhangBG;
    [SerializeField] private UIScrollView badgeScrollView;
    /// <summary>
    /// Holds the badge rows built by LoadHuizhang; afterwards the object is only hidden or shown,
    /// never emptied.
    /// </summary>
    [SerializeField] private UITable huizhangTable;
    [SerializeField] private UITable monsterTable;
    //精灵页面
    [SerializeField] private UIScrollView pokemonScrollView;
    /// <summary>
    /// Holds the owned-monster rows built by GetHavePokemon; like the other tables, it is only
    /// toggled after the first build.
    /// </summary>
    [SerializeField] private UITable havePokemonTable;
    [SerializeField] private UITable fullLevelPokemonTable;
    //左边内容
    [SerializeField] private UITexture tex_leftPokemon;
    [SerializeField] private UILabel lab_leftPlayerName;
    [SerializeField] private UILabel lab_zhanghaoId;
    [SerializeField] private UILabel lab_gameTime;
    [SerializeField] private UILabel lab_maoxianBeginTime;
    [SerializeField] private UILabel lab_havePokemonNum;
    [SerializeField] private UILabel lab_fullLevelPokemonNum;
    [SerializeField] private UILabel lab_huizhangNum;
    [SerializeField] private UILabel lab_monsterNum;
    //右边内容
    [SerializeField] private UITexture tex_rightPokemon;
    [SerializeField] private UILabel lab_rightPokemonName;
    [SerializeField] private UILabel lab_pokemonLevel;
    [SerializeField] private UILabel lab_pokemonHP;
    //功能按钮
    [SerializeField] private GameObject returnBtn;
    [SerializeField] private GameObject settingBtn;
    /// <summary>
    /// 我有精灵
    /// </summary>
    [SerializeField] private GameObject pokemonBtn;
    /// <summary>
    /// 租借战斗按钮
    /// </summary>
    [SerializeField] private GameObject fightingPokemonBtn;
    /// <summary>
    /// 徽章怪物
    /// </summary>
    [SerializeField] private GameObject huizhangAndMonsterBtn;
    [SerializeField] private UISprite spr_huizhang;
    [SerializeField] private UISprite spr_monser;
    [SerializeField] private GameObject closeHuizhangAndMonsterBgBtn;

    /// <summary>
    /// 精灵页面
    /// </summary>
    [SerializeField] private GameObject pokemonPan;
    [SerializeField] private UISprite spr_havePokemon;
    [SerializeField] private UISprite spr_fullPokemon;
    [SerializeField] private GameObject closePokemonBtn;
    /// <summary>
    /// Row prefab for both monster tables; it needs a UIPokemonRentSlot component.
    /// </summary>
    [SerializeField] private GameObject pokemonPrefab;
    public static Panel_PokemonRent Instance { get; private set; }
    private AudioManager audioMgr;                         //音频控制器
    private DataManager dataMgr;

    /// <summary>
    /// One flag per hz_id entry, in the same order; true when the player holds at least one of that
    /// item. Filled once in Awake.
    /// </summary>
    private List<bool> huizhangBoolList = new List<bool>();
    /// <summary>
    /// Row count for both badge-style tables and the length of hz_id and monster_id.
    /// </summary>
    const int badgelen = 7;
    /// <summary>
    /// Filled in Awake from the challenge flags in a fixed order; LoadMonster reads its first
    /// badgelen entries.
    /// </summary>
    private List<bool> monsterBoolList = new List<bool>();
    [SerializeField] private GameObject huizhangPrefab;
    [SerializeField] private GameObject monsterPrefab;
    [SerializeField] private UILabel badgeTitleLab;
    /// <summary>
    /// Item ids looked up in ItemMgr; their order sets the row order of the badge table and of
    /// huizhangBoolList.
    /// </summary>
    int[] hz_id = new int[badgelen] { 3029, 3030, 3031, 3032, 3100, 3102, 3103 };
    /// <summary>
    /// Filled in Start in hz_id order, in step with hz_name.
    /// </summary>
    List<string> hz_iconname = new List<string>();
    List<string> hz_name = new List<string>();

    /// <summary>
    /// Ids passed to PokemonMgr.GetPokemonDataInDB; an id it cannot resolve adds no icon or name
    /// entry.
    /// </summary>
    int[] monster_id = new int[badgelen] { 10073, 10070, 10071, 10072, 10089, 10108, 10127 };
    List<string> monster_iconname = new List<string>();
    List<string> monster_name = new List<string>();
    /// <summary>
    /// Passed to SetBadge for each row and to the texture loader for the left icon.
    /// </summary>
    const int groupid = 222222;
    /// <summary>
    /// hour and minute are copied from currData by GetData and zero-padded for lab_gameTime.
    /// </summary>
    int hour;
    int minute;
    /// <summary>
    /// All stored, then carried, monsters, sorted once in Start; both monster tables are built from
    /// it only once.
    /// </summary>
    List<PokemonData> pokemonEndList = new List<PokemonData>();
    /// <summary>
    /// Each flag is set after the first build of its table, so later visits only show that table
    /// again.
    /// </summary>
    bool isInstanceHavePokemon = false;
    bool isInstanceFullLevelPokemon = false;
    bool isInstanceHuizhang = false;
    bool isInstanceMonster = false;
    private void Awake()
    {
        Instance = this;
        dataMgr = DataManager.I;
        // Ownership and challenge flags are gathered here, before Start, and are not refreshed
        // while the panel lives.
        GetMyBadgeList();
        GetCeleBadgeList();
    }
    private void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        GetMyBadgeData();
        GetCeleBadgeData();
        GetPokemon();
        // On first use, the icon of the first carried monster becomes the saved rent icon; this
        // reads pokemons[0], so at least one carried monster is needed.
        if (DataManager.I.currData.isFirstSetPokemonRentIcon)
        {
            DataManager.I.currData.pokemonRentIcon = DataManager.I.currData.pokemons[0].GetDatabase().icon;
            SetLeftPokemonIcon(DataManager.I.currData.pokemonRentIcon);
            DataManager.I.currData.isFirstSetPokemonRentIcon = false;
        }
        else
        {
            // Otherwise the saved name is reloaded, and SetLeftPokemonIcon writes the same name
            // back.
            SetLeftPokemonIcon(DataManager.I.currData.pokemonRentIcon);
        }

        UIEventListener.Get(tex_leftPokemon.gameObject).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            // Opens the picker with -1 so it keeps its current tab; a pick there calls
            // SetLeftPokemonIcon through this panel's Instance.
            GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_HavePokemon, (gg) =>
            {
                gg.GetComponent<Panel_HavePokemon>().UpdatePanel(-1);
            });
        };

        //返回
        UIEventListener.Get(returnBtn).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            UISingleton<Panel_Money>.Instance.Show(false, 0f);
            GameUIControl.Instance.DeletePanel(gameObject);
        };
        //设置
        UIEventListener.Get(settingBtn).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            // The settings panel is loaded first, and this panel is deleted in its load callback.
            GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_SystemSetting, (go1) =>
            {
                GameUIControl.Instance.DeletePanel(gameObject);
            });
        };


        //精灵按钮
        UIEventListener.Get(pokemonBtn).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            pokemonPan.SetActive(true);

            // pkm_store_3 marks the selected tab and pkm_store_4 the other, in both tab pairs of
            // this panel.
            spr_havePokemon.spriteName = "pkm_store_3";
            spr_fullPokemon.spriteName = "pkm_store_4";

            // The first open builds the owned rows; later opens only reactivate the table.
            GetHavePokemon();
            pokemonScrollView.ResetPosition();
            havePokemonTable.Reposition();

        };

        UIEventListener.Get(spr_havePokemon.gameObject).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            spr_havePokemon.spriteName = "pkm_store_3";
            spr_fullPokemon.spriteName = "pkm_store_4";

            // Hides the other table; DestoryChild only sets the active state, so no rows are
            // removed.
            DestoryChild(fullLevelPokemonTable.gameObject, false);

            GetHavePokemon();
            pokemonScrollView.ResetPosition();
            havePokemonTable.Reposition();
        };
        UIEventListener.Get(spr_fullPokemon.gameObject).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            spr_havePokemon.spriteName = "pkm_store_4";
            spr_fullPokemon.spriteName = "pkm_store_3";

            DestoryChild(havePokemonTable.gameObject, false);

            GetFullLevelPokemon();
            pokemonScrollView.ResetPosition();
            fullLevelPokemonTable.Reposition();
        };

        UIEventListener.Get(closePokemonBtn).onClick = go =>
         {
             audioMgr.ClickPlay(SoundType.Click);
             // Restores the owned-tab state: owned table active, full-level table hidden, matching
             // what pokemonBtn selects next time.
             DestoryChild(havePokemonTable.gameObject, true);
             DestoryChild(fullLevelPokemonTable.gameObject, false);

             pokemonPan.SetActive(false);
         };

        //租借战斗按钮
        UIEventListener.Get(fightingPokemonBtn).onClick = go =>
          {
              audioMgr.ClickPlay(SoundType.Click);
              GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Backpack_SelectPanel, (go1) =>
              {
                  // Once the selection panel has loaded, it is asked to list monsters for renting.
                  go1.GetComponent<Panel_Backpack_SelectPanel>().ShowPokemonToSelectRent();
              });
          };
        //勋章怪物按钮
        UIEventListener.Get(huizhangAndMonsterBtn).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            monsterAndHuizhangBG.SetActive(true);

            spr_huizhang.spriteName = "pkm_store_3";
            spr_monser.spriteName = "pkm_store_4";
            // The first call builds the badge rows; later calls reactivate the table built
            // earlier.
            LoadHuizhang();
            badgeScrollView.ResetPosition();
            huizhangTable.Reposition();
            badgeTitleLab.text = Localization.Get("k6059");
        };

        UIEventListener.Get(spr_huizhang.gameObject).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            DestoryChild(monsterTable.gameObject, false);

            spr_huizhang.spriteName = "pkm_store_3";
            spr_monser.spriteName = "pkm_store_4";
            LoadHuizhang();
            badgeScrollView.ResetPosition();
            huizhangTable.Reposition();
            badgeTitleLab.text = Localization.Get("k6059");
        };
        UIEventListener.Get(spr_monser.gameObject).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            DestoryChild(huizhangTable.gameObject, false);
            spr_huizhang.spriteName = "pkm_store_4";
            spr_monser.spriteName = "pkm_store_3";
            // The monster rows use the challenge flags read in Awake, so they show the state from
            // when the panel started.
            LoadMonster();
            badgeScrollView.ResetPosition();
            monsterTable.Reposition();
            badgeTitleLab.text = Localization.Get("k6119");
        };

        UIEventListener.Get(closeHuizhangAndMonsterBgBtn).onClick = go =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            // Leaves the badge table active and the monster table hidden, matching what
            // huizhangAndMonsterBtn selects next time.
            DestoryChild(huizhangTable.gameObject, true);
            DestoryChild(monsterTable.gameObject, false);
            monsterAndHuizhangBG.SetActive(false);
        };
    }
    private void OnDestory()
    {
        Instance = null;
    }


    public void ShowUI(bool isShow)
    {
        root.SetActive(isShow);
    }
    private void GetMyBadgeList()
    {
        bool haveItem = false;

        // Checks each hz_id in order, so flag i belongs to badge row i.
        for (int i = 0; i < badgelen; i++)
        {
            haveItem = HaveItem(hz_id[i]);

            huizhangBoolList.Add(haveItem);
        }
    }
    /// <summary>
    /// 判断玩家是否有本物品
    /// </summary>
    private bool HaveItem(int id)
    {
        // Reads the amount with GetItemAmount(id, false); any amount above zero counts as owned.
        return dataMgr.currData.GetItemAmount(id, false) > 0 ? true : false;
    }
    private void GetCeleBadgeList()
    {
        // Appends eight flags in a fixed order; row i of the monster table reads flag i.
        bool b = false;
        b = dataMgr.currData.isChallangeWoodCelestialMonster ? true : false;
        monsterBoolList.Add(b);
        b = dataMgr.currData.isChallangeWaterCelestialMonster ? true : false;
        monsterBoolList.Add(b);
        b = dataMgr.currData.isChallangeWindCelestialMonster ? true : false;
        monsterBoolList.Add(b);
        b = dataMgr.currData.isChallangeFireCelestialMonster ? true : false;
        monsterBoolList.Add(b);
        b = dataMgr.currData.isChallangeMachineCelestialMonster ? true : false;
        monsterBoolList.Add(b);
        b = dataMgr.currData.isChallangeThunderCelestialMonster ? true : false;
        monsterBoolList.Add(b);
        b = dataMgr.currData.isChallangeSoilCelestialMonster ? true : false;
        monsterBoolList.Add(b);
        b = dataMgr.currData.isChallangeWrestleCelestialMonster ? true : false;
        monsterBoolList.Add(b);
    }

    private void GetMyBadgeData()
    {
        // Uses GetItem(...).database for every hz_id with no null check, so each id needs an item
        // entry.
        ItemMgr itemMgr = MonoSingleton<ItemMgr>.Instance;
        for (int i = 0; i < badgelen; i++)
        {
            hz_iconname.Add(itemMgr.GetItem(hz_id[i]).database.icon);
            hz_name.Add(itemMgr.GetItem(hz_id[i]).database.nameKey);
        }
    }

    private void GetCeleBadgeData()
    {
        PokemonMgr pkm = PokemonMgr.Instance;
        for (int i = 0; i < badgelen; i++)
        {
            PokemonDataInDB data = new PokemonDataInDB();
            data = pkm.GetPokemonDataInDB(monster_id[i]);
            // Skipping an id leaves monster_iconname and monster_name shorter than monster_id.
            if (data == null)
            {
                continue;
            }
            monster_iconname.Add(data.icon);
            monster_name.Add(data.nameKey);
        }
    }



    private void LoadHuizhang()
    {
        // Builds one row per badge once; later calls only reactivate the table, so the rows keep
        // the names and owned flags from startup.
        if (!isInstanceHuizhang)
        {
            for (int i = 0; i < badgelen; i++)
            {
                AddBadge(huizhangTable.gameObject, huizhangPrefab, hz_iconname[i], hz_name[i], huizhangBoolList[i]);
            }
            isInstanceHuizhang = true;
        }
        else
        {
            DestoryChild(huizhangTable.gameObject, true);
        }
    }
    private void LoadMonster()
    {
        if (!isInstanceMonster)
        {
            for (int i = 0; i < badgelen; i++)
            {
                AddBadge(monsterTable.gameObject, monsterPrefab, monster_iconname[i], monster_name[i], monsterBoolList[i]);
            }
            isInstanceMonster = true;
        }
        else
        {
            DestoryChild(monsterTable.gameObject, true);
        }
    }

    private void AddBadge(GameObject prefabParent, GameObject prefab, string texname, string labname, bool islight)
    {
        // Adds a prefab instance under the table, then hands the icon name, the localized label,
        // the lit flag and groupid to its UIPokemonRentItem.
        NGUITools.AddChild(prefabParent, prefab).GetComponent<UIPokemonRentItem>().SetBadge(texname, Localization.Get(labname), islight, groupid);
    }

    public void GetData()
    {
        // Called before playHourCount and playMinuteCount are read below.
        dataMgr.currData.GetEndPlayTime();
        lab_leftPlayerName.text = dataMgr.currData.playerName;
        lab_zhanghaoId.text = "待定";
        hour = dataMgr.currData.playHourCount;
        minute = dataMgr.currData.playMinuteCount;
        string h = string.Empty;
        string m = string.Empty;
        // Pads to two digits: 5 hours and 7 minutes show as 05:07; values of 100 or more show all
        // their digits.
        if (hour < 10)
            h = "0" + hour.ToString();
        else
            h = hour.ToString();
        if (minute < 10)
            m = "0" + minute.ToString();
        else
            m = minute.ToString();
        lab_gameTime.text = h + ":" + m;
        lab_maoxianBeginTime.text = dataMgr.currData.logBeginPlayGameTime;
        // The badge count uses the flags from Awake, while GetMonsterAmount reads the challenge
        // flags again.
        lab_huizhangNum.text = GetHuizhangAmount().ToString();
        lab_monsterNum.text = GetMonsterAmount().ToString();

        lab_havePokemonNum.text = GetPokeAmount().ToString();
        lab_fullLevelPokemonNum.text = GetMaxPokeAmount().ToString();
    }

    private int GetPokeAmount()
    {
        // Sum of the sizes from GetStoreSize and GetPokemonSize, with no deduplication by species.
        return dataMgr.currData.GetStoreSize() + dataMgr.currData.GetPokemonSize();
    }

    private int GetMaxPokeAmount()
    {
        int ans = 0;
        // Counts stored and carried monsters whose lv is exactly 100.
        for (int i = 0, n = dataMgr.currData.store.Count; i < n; i++)
        {
            if (dataMgr.currData.store[i].lv == 100)
            {
                ans++;
            }
        }
        for (int i = 0, n = dataMgr.currData.pokemons.Count; i < n; i++)
        {
            if (dataMgr.currData.pokemons[i].lv == 100)
            {
                ans++;
            }
        }
        return ans;
    }
    private void GetPokemon()
    {
        // Every stored and carried monster is kept, even when several share a database entry.
        pokemonEndList.AddRange(DataManager.I.currData.store);
        pokemonEndList.AddRange(DataManager.I.currData.pokemons);
        PokemonData tempPokemon = new PokemonData();
        // Exchange sort: for each i, any later entry with a higher rare value, or equal rare and
        // higher lv, swaps in. For example, (rare 1, lv 50), (2, 10), (2, 30) ends as (2, 30), (2,
        // 10), (1, 50).
        for (int i = 0; i < pokemonEndList.Count; i++)
        {
            for (int j = i + 1; j < pokemonEndList.Count; j++)
            {
                if (pokemonEndList[i].GetDatabase().rare < pokemonEndList[j].GetDatabase().rare)
                {
                    tempPokemon = pokemonEndList[j];
                    pokemonEndList[j] = pokemonEndList[i];
                    pokemonEndList[i] = tempPokemon;
                }
                else if (pokemonEndList[i].GetDatabase().rare == pokemonEndList[j].GetDatabase().rare)
                {
                    if (pokemonEndList[i].lv < pokemonEndList[j].lv)
                    {
                        tempPokemon = pokemonEndList[j];
                        pokemonEndList[j] = pokemonEndList[i];
                        pokemonEndList[i] = tempPokemon;
                    }
                }
            }
        }
    }

    private void GetHavePokemon()
    {
        if (!isInstanceHavePokemon)
        {
            // One-based running number passed with each monster to the row's UpdatePanel.
            int i = 1;
            for (int j = 0; j < pokemonEndList.Count; j++)
            {
                GameObject Pokegobj = NGUITools.AddChild(havePokemonTable.gameObject, pokemonPrefab);

                Pokegobj.GetComponent<UIPokemonRentSlot>().UpdatePanel(pokemonEndList[j], i);

                i++;
            }

            isInstanceHavePokemon = true;
        }
        else
        {
            DestoryChild(havePokemonTable.gameObject, true);
        }
    }

    private void GetFullLevelPokemon()
    {
        if (!isInstanceFullLevelPokemon)
        {
            // Counts only level-100 rows, so the first full-level monster gets 1 wherever it sits
            // in the list.
            int j = 1;
            for (int i = 0; i < pokemonEndList.Count; i++)
            {
                if (pokemonEndList[i].lv == 100)     //满级
                {
                    GameObject Pokegobj = NGUITools.AddChild(fullLevelPokemonTable.gameObject, pokemonPrefab);

                    Pokegobj.GetComponent<UIPokemonRentSlot>().UpdatePanel(pokemonEndList[i], j);

                    j++;
                }
            }
            isInstanceFullLevelPokemon = true;
        }
        else
        {
            DestoryChild(fullLevelPokemonTable.gameObject, true);
        }
    }

    /// <summary>
    /// Only sets the active state of go; no children are destroyed. The default argument shows the
    /// object.
    /// </summary>
    private void DestoryChild(GameObject go, bool isVisible = true)
    {
        go.SetActive(isVisible);
    }

    /// <summary>
    /// Counts the true entries among the first badgelen ownership flags.
    /// </summary>
    private int GetHuizhangAmount()
    {
        int temp = 0;
        for (int i = 0; i < badgelen; i++)
        {
            if (huizhangBoolList[i])
                temp++;
        }
        return temp;
    }
    /// <summary>
    /// Counts how many of the eight challenge flags in currData are set.
    /// </summary>
    private int GetMonsterAmount()
    {
        int temp = 0;
        if (dataMgr.currData.isChallangeWoodCelestialMonster)
            temp++;
        if (dataMgr.currData.isChallangeWaterCelestialMonster)
            temp++;
        if (dataMgr.currData.isChallangeWindCelestialMonster)
            temp++;
        if (dataMgr.currData.isChallangeFireCelestialMonster)
            temp++;
        if (dataMgr.currData.isChallangeMachineCelestialMonster)
            temp++;
        if (dataMgr.currData.isChallangeThunderCelestialMonster)
            temp++;
        if (dataMgr.currData.isChallangeSoilCelestialMonster)
            temp++;
        if (dataMgr.currData.isChallangeWrestleCelestialMonster)
            temp++;
        return temp;
    }


    //  左边图片
    public void SetLeftPokemonIcon(string iconName)
    {
        // The texture is assigned when the loader's callback runs; the name is saved in currData
        // in any case.
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(iconName, groupid, (tex) =>
        {
            tex_leftPokemon.mainTexture = tex;
        });
        DataManager.I.currData.pokemonRentIcon = iconName;
    }
}
