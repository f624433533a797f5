/*
 * Builds a player profile panel that shows name, play time, start time, badge and monster counts,
 * with pop-ups for renaming and for two badge lists. Awake records which eight item badges are
 * owned and which eight celestial challenges are done. Start then chooses the challenge monster
 * ids by game version, reads icons and name keys for both badge sets, and wires every button. The
 * public GetData fills the stat labels. Each badge view spawns eight items into a shared table,
 * and closing the badge pop-up destroys them so the next view starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class Panel_PersonalInformation : MonoBehaviour
{
    /// <summary>
    /// Every badge loop runs to this count, so mb_id, cb_id and both ownership lists must each hold
    /// at least eight entries.
    /// </summary>
    const int badgelen = 8;
    [SerializeField]
    UILabel playerNameLab1;
    [SerializeField]
    UITexture charaImage1;
    [SerializeField]
    UITexture charaImage2;
    [SerializeField]
    UILabel playerNameLab2;
    [SerializeField]
    UILabel playeTime;
    [SerializeField]
    UILabel beginPlayTime;
    [SerializeField]
    UILabel haveBadgeCount;
    [SerializeField]
    UILabel challangeCeleCount;
    [SerializeField]
    UILabel havePokeAmount;
    [SerializeField]
    UILabel haveMaxPokeAmount;
    [SerializeField]
    GameObject renameBtn;
    [SerializeField]
    GameObject badgeViewBtn;
    [SerializeField]
    GameObject celeMonChallViewBtn;

    [SerializeField]
    UILabel badgeTitleLab;//徽章标题
    [SerializeField]
    GameObject badge;
    [SerializeField]
    GameObject rename;

    [SerializeField]
    UIInput inputName;
    [SerializeField]
    GameObject renameTips;
    [SerializeField]
    GameObject closeBtn;

    [SerializeField]
    GameObject badgeCloseBtn;
    [SerializeField]
    GameObject renameConfirmBtn;
    [SerializeField]
    GameObject renameCloseBtn;

    [SerializeField]
    UIScrollView badgeSV;
    [SerializeField]
    UITable table;

    [SerializeField]
    GameObject mybadgePrefab;
    [SerializeField]
    GameObject celebadgePrefab;

    [SerializeField]
    List<GameObject> badge_prefab;
    [SerializeField]
    List<GameObject> cele_prefab;

    const int groupid = 222222;

    /// <summary>
    /// A badge counts as owned when the player holds at least one of the item with that id.
    /// </summary>
    int[] mb_id = new int[] { 3029, 3030, 3031, 3032, 3100, 3102, 3103, 3162 };//我的徽章列表id
    List<string> mb_iconname = new List<string>();//我的徽章
    List<string> mb_name = new List<string>();

    /// <summary>
    /// Replaced in Start with a version-specific set of eight monster ids, paired by position with
    /// the challenge flags in celebadge.
    /// </summary>
    int[] cb_id = new int[8];
    
    List<string> cb_iconname = new List<string>();//完成的星怪挑战 徽章
    List<string> cb_name = new List<string>();

    /// <summary>
    /// Ownership flags are read once in Awake, so later changes to the player's data only appear on
    /// a new panel.
    /// </summary>
    List<bool> mybadge = new List<bool>();//一个个亮
    List<bool> celebadge = new List<bool>();

    DataManager dataMgr;//数据

    int hour, minute;//时分

    [SerializeField]
    GameObject btnSettings;

    void Awake()
    {
        dataMgr = DataManager.I;
        GetMyBadgeList();
        GetCeleBadgeList();
    }
    void Start()
    {
        // This must run before GetCeleBadgeData, which reads cb_id.
        if (!InstanceHolder.IsVersion2())
        {
            cb_id = new int[] { 10073, 10070, 10071, 10072, 10089, 10108, 10127, 10178 };
        }
        else
        {
            cb_id = new int[] { 10155, 10156, 10153, 10159, 10154, 10158, 10157, 10178 };
        }

        GetMyBadgeData();
        GetCeleBadgeData();
        // Only the portrait matching the player type is enabled; the other keeps its scene state.
        if (dataMgr.currData.mType == PlayerType.Boy)
            charaImage1.gameObject.SetActive(true);
        else
            charaImage2.gameObject.SetActive(true);

        UIEventListener.Get(renameBtn).onClick = (go) =>
        {
            AudioManager.Instance.ClickPlay(SoundType.Click);

            rename.SetActive(true);
            // Clearing the input gives each rename attempt an empty field.
            inputName.value = null;
        };
        UIEventListener.Get(badgeViewBtn).onClick = (go) =>
        {
            AudioManager.Instance.ClickPlay(SoundType.Click);

            // Both badge views share one pop-up and one table, so the title and items are replaced
            // on every open.
            badge.SetActive(true);
            LoadMyBadge();
            // Resets the scroll view and re-lays out the table so newly spawned items start at the
            // top in order.
            badgeSV.ResetPosition();
            table.Reposition();
            badgeTitleLab.text = Localization.Get("k6059");//我的徽章
        };
        UIEventListener.Get(celeMonChallViewBtn).onClick = (go) =>
        {
            AudioManager.Instance.ClickPlay(SoundType.Click);

            badge.SetActive(true);
            LoadCeleBadge();
            badgeSV.ResetPosition();
            table.Reposition();
            badgeTitleLab.text = Localization.Get("k6119");//天体对战
        };
        UIEventListener.Get(closeBtn).onClick = (go) =>
        {
            AudioManager.Instance.ClickPlay(SoundType.Click);

            UISingleton<Panel_Money>.Instance.Show(false);
            // Play time is updated before the panel is deleted.
            dataMgr.currData.GetEndPlayTime();
            GameUIControl.Instance.DeletePanel(gameObject);
        };
        UIEventListener.Get(renameConfirmBtn).onClick = (go) =>
        {
        AudioManager.Instance.ClickPlay(SoundType.Click);

            // Names must be 1 to 6 characters: "abcdefg" (7) is rejected, the input cleared and
            // the tip shown.
            if (inputName.value == string.Empty || inputName.value.Length > 6)
            {
                renameTips.SetActive(true);
                inputName.value = null;
                return;
            }
            renameTips.SetActive(false);
            // Only the in-memory player data and the two labels are updated; nothing here saves.
            dataMgr.currData.playerName = inputName.value;
            rename.SetActive(false);

            playerNameLab1.text = dataMgr.currData.playerName;
            playerNameLab2.text = dataMgr.currData.playerName;
        };
        UIEventListener.Get(renameCloseBtn).onClick = (go) =>
        {
        AudioManager.Instance.ClickPlay(SoundType.Click);

            rename.SetActive(false);
        };
        UIEventListener.Get(badgeCloseBtn).onClick = (go) =>
        {
        AudioManager.Instance.ClickPlay(SoundType.Click);

            DestoryChild();
            badge.SetActive(false);
        };

        if (btnSettings != null)
            UIEventListener.Get(btnSettings).onClick = (go) =>
            {
                AudioManager.Instance.ClickPlay(SoundType.Click);

                // This panel is deleted only once the settings panel has finished loading.
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_SystemSetting, (go2) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(false);
                    GameUIControl.Instance.DeletePanel(this.gameObject);
                });
            };
    }

    //获取数据
    public void GetData()
    {
        // Play time is updated first so the hour and minute counts read below are current.
        dataMgr.currData.GetEndPlayTime();

        playerNameLab1.text = dataMgr.currData.playerName;
        playerNameLab2.text = dataMgr.currData.playerName;
        hour = dataMgr.currData.playHourCount;
        minute = dataMgr.currData.playMinuteCount;

        string h = string.Empty;
        string m = string.Empty;  

        // Pads single digits with a zero, so 5 h 7 min shows "05:07"; hours of 100 or more print
        // in full, for example "123:45".
        if (hour < 10)
            h = "0" + hour;
        else
            h = hour.ToString();

        if (minute < 10)
            m = "0" + minute;
        else
            m = minute.ToString();

        playeTime.text = h + ":" + m;
        beginPlayTime.text = dataMgr.currData.logBeginPlayGameTime;
        haveBadgeCount.text = GetBadgeAmount().ToString();
        challangeCeleCount.text = GetCeleAmount().ToString();
        havePokeAmount.text = GetPokeAmount().ToString();
        haveMaxPokeAmount.text = GetMaxPokeAmount().ToString();
    }
    //拥有的精灵总数
    int GetPokeAmount()
    {
        // Sums the sizes of the store and pokemons lists, the same two lists scanned by
        // GetMaxPokeAmount.
        return dataMgr.currData.GetStoreSize() + dataMgr.currData.GetPokemonSize();
    }
    //拥有最高等级的数量
    int GetMaxPokeAmount()
    {
        int amount = 0;
        // Only an exact level of 100 counts, across both the store and the pokemons list.
        for (int i = 0, count = dataMgr.currData.store.Count; i < count; i++)
        {
            if (dataMgr.currData.store[i].lv == 100)
            {
                amount++;
            }
        }
        for (int i = 0, count = dataMgr.currData.pokemons.Count; i < count; i++)
        {
            if (dataMgr.currData.pokemons[i].lv == 100)
            {
                amount++;
            }
        }
        return amount;
    }

    //目前获得的徽章总数
    int GetBadgeAmount()
    {
        int amount = 0;
        // Counts true entries among the eight flags recorded in Awake, so it matches the lit items
        // in the item badge view.
        for (int i = 0; i < badgelen; i++)
        {
            if (mybadge[i])
            {
                amount++;
            }
        }
        return amount;
    }
    //挑战星怪的次数
    int GetCeleAmount()
    {
        int amount = 0;

        // Checks the same eight flags, in the same order, that GetCeleBadgeList stores for the
        // challenge badge view.
        if (dataMgr.currData.isChallangeWoodCelestialMonster)
        {
            amount++;
        }
        if (dataMgr.currData.isChallangeWaterCelestialMonster)
        {
            amount++;
        }
        if (dataMgr.currData.isChallangeWindCelestialMonster)
        {
            amount++;
        }
        if (dataMgr.currData.isChallangeFireCelestialMonster)
        {
            amount++;
        }
        if (dataMgr.currData.isChallangeMachineCelestialMonster)
        {
            amount++;
        }
        if (dataMgr.currData.isChallangeThunderCelestialMonster)
        {
            amount++;
        }
        if (dataMgr.currData.isChallangeSoilCelestialMonster)
        {
            amount++;
        }
        if (dataMgr.currData.isChallangeWrestleCelestialMonster)
        {
            amount++;
        }
        return amount;
    }
    #region 徽章

    //获取徽章列表
    void GetMyBadgeList()
    {
        for (int i = 0; i < badgelen; i++)
        {
            // The index i links mybadge, mb_iconname and mb_name to the same mb_id entry.
            mybadge.Add(HaveItem(mb_id[i]));
        }
    }
    void GetCeleBadgeList()
    {
        // The flag order here sets which cb_id monster each challenge badge pairs with.
        celebadge.Add(dataMgr.currData.isChallangeWoodCelestialMonster);
        celebadge.Add(dataMgr.currData.isChallangeWaterCelestialMonster);
        celebadge.Add(dataMgr.currData.isChallangeWindCelestialMonster);
        celebadge.Add(dataMgr.currData.isChallangeFireCelestialMonster);
        celebadge.Add(dataMgr.currData.isChallangeMachineCelestialMonster);
        celebadge.Add(dataMgr.currData.isChallangeThunderCelestialMonster);
        celebadge.Add(dataMgr.currData.isChallangeSoilCelestialMonster);
        celebadge.Add(dataMgr.currData.isChallangeWrestleCelestialMonster);
    }

    //加载徽章
    void LoadMyBadge()
    {
        // Spawns one item per badge, lit or dimmed by its ownership flag.
        for (int i = 0; i < badgelen; i++)
        {
            AddBadge(mybadgePrefab, mb_iconname[i], mb_name[i], mybadge[i]);
        }
    }
    void LoadCeleBadge()
    {
        for (int i = 0; i < badgelen; i++)
        {
            AddBadge(celebadgePrefab, cb_iconname[i], cb_name[i], celebadge[i]);
        }
    }
    //生成一个徽章
    void AddBadge(GameObject prefab, string texname, string labname, bool islight)
    {
        // Each item is parented under the table so Reposition and DestoryChild can find it.
        GameObject badge = NGUITools.AddChild(table.gameObject, prefab);
        // The name key is localized here, while the icon name and the groupid constant are passed
        // to the badge item unchanged.
        badge.GetComponent<UIBadgeItem>().SetBadge(texname, Localization.Get(labname), islight, groupid);
    }

    bool HaveItem(int id)
    {
        return dataMgr.currData.GetItemAmount(id) > 0;
    }

    //销毁子对象
    void DestoryChild()
    {
        // The child count is read once before the loop, so it covers every item spawned by the
        // last view.
        for (int i = 0, count = table.transform.childCount; i < count; i++)
        {
            GameObject go = table.transform.GetChild(i).gameObject;
            GameObject.Destroy(go);
        }
    }
    #endregion

    //获取数据
    /*图标 文本 */
    void GetMyBadgeData()
    {
        ItemMgr mgr = ItemMgr.Instance;
        for (int i = 0; i < badgelen; i++)
        {
            // The icon and name key are read from the item database entry for the same id used to
            // check ownership.
            mb_iconname.Add(mgr.GetItem(mb_id[i]).database.icon);
            mb_name.Add(mgr.GetItem(mb_id[i]).database.nameKey);
        }
    }
    void GetCeleBadgeData()
    {
        PokemonMgr mgr = PokemonMgr.Instance;
        for (int i = 0; i < badgelen; i++)
        {
            var p_data = new PokemonDataInDB();
            p_data = mgr.GetPokemonDataInDB(cb_id[i]);
            // An id with no database entry adds nothing to either list, so cb_iconname and cb_name
            // keep equal lengths.
            if (p_data == null) continue;
            cb_iconname.Add(p_data.icon);
            cb_name.Add(p_data.nameKey);
        }
    }
}
