/*
 * Runs a gift panel with tabs for gift IDs 1000, 1001 and 1002. Start wires the tab buttons to
 * btnShowGift, fetches a timestamp through GetTime, opens the first tab, and hides the gantanhao
 * marker on tabs whose ID is already in gd.GiftID. btnShowGift fills the reward slots for the
 * chosen giftId from the ativeMgrdata component. It also leaves the shared claim button either
 * enabled (GOLingqu) or greyed (CloseGO). ClickBtn then does one of three things: sends the player
 * to the mall, starts a store purchase that Gift1001a finishes once the static gift1001 flag turns
 * true, or grants the items directly and records the ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftScript : MonoBehaviour
{

    /// <summary>
    /// Static, so every instance shares it; Gift1001a waits each frame until it is true, grants
    /// gift 1001, then sets it back to false.
    /// </summary>
    public static bool gift1001;
    [SerializeField]
    public ativeIndata data;

    /// <summary>
    /// Supplies per-gift data, item IDs and amounts by giftId; it is taken from the same GameObject
    /// in Start, and InitList must run before any lookup.
    /// </summary>
    private ativeMgrdata mgr;
    public List<UISprite> iconList;
    public List<UILabel> lb;

    GameData gd;

    public UISprite ShowIcon;
    public UILabel Shownamelab;
    public UILabel ShowNumlab;
    public UILabel ShowNote;
    public UILabel tipsLb;
    /// <summary>
    /// iconshow
    /// </summary>
    public GameObject show;
    /// <summary>
    /// iconshow背景
    /// </summary>
    public GameObject bg;
    /// <summary>
    /// 礼包ID
    /// </summary>
    private int giftId;
    /// <summary>
    /// 选中的按钮
    /// </summary>
    public GameObject btn;
    public GameObject ColiderBg;

    public static string monster_image = string.Empty;
    public static int TexGroupId = 12121;

    public List<GameObject> button;
    /// <summary>
    /// Sprite names put on the claim button: button_hui when it is greyed and disabled (CloseGO),
    /// button_red when it can be claimed (GOLingqu).
    /// </summary>
    private string button_hui ="431";
    private string button_red="43";
    /// <summary>
    /// 倒计时
    /// </summary>
    public UILabel timelabel;
    public static string nowTime;
    public int day = 0;
    /// <summary>
    /// Seconds left on gift 1000's timer, set by GetTime's callback; it stays 0 until a call finds
    /// a stored start time, so Update neither ticks nor expires before then.
    /// </summary>
    private int CountDonwEndTime;
    private int hours;
    private int min;
    private int seconds;
    private int CountDonwDays;

    /// <summary>
    /// Collects frame time while the countdown runs, so Update ticks CountDonwEndTime once per
    /// whole second.
    /// </summary>
    private float time = 0f;

    public GameObject mask;
    public UILabel mask_label;
    public GameObject MonsterInfo;
    /// <summary>
    /// PokemonID1 of gift 1000's data, read in btnShowGift and used by GetID1000Monster when that
    /// gift is claimed; 0 means the gift has no monster.
    /// </summary>
    private int pokermonId1 = 0;
    private static Action<GameObject> eim;
    // Use this for initialization
    void Start()
    {
        giftId = 1000;
        mgr = this.GetComponent<ativeMgrdata>();
        mgr.InitList();
        gd = DataManager.I.currData;
        timelabel.text = "[000000]" + Localization.Get("k900024") + "[-]";
        UIEventListener.Get(button[0]).onClick = btnShowGift;
        UIEventListener.Get(button[1]).onClick = btnShowGift;
        GetTime();
        // Opens the first tab by default, which also wires the claim button and the icon
        // listeners.
        btnShowGift(button[0]);


        button[2].gameObject.SetActive(true);
        UIEventListener.Get(button[2]).onClick = btnShowGift;

        if (gd.GiftID.Count > 0)
        {
            for (int i = 0; i < gd.GiftID.Count; i++)
            {
                // Gift IDs map to tab indices by subtracting 1000, so claimed gifts 1000, 1001 and
                // 1002 hide the markers on button[0], [1] and [2].
                button[gd.GiftID[i] - 1000].transform.Find("gantanhao").gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (CountDonwEndTime > 0)
        {
            time += Time.deltaTime;
        }
        // Ticks only when CurrdataClick is "OneClick". Example: decrementing to 90060 gives hours
        // 25, min 1501 - 1500 = 1, seconds 0 and days 1, so the label shows 1 day, 1 hour, 1
        // minute, 0 seconds.
        if (gd.CurrdataClick == "OneClick" && CountDonwEndTime > 0 && time >= 1f)
        {
            CountDonwEndTime--;
            hours = CountDonwEndTime / (60 * 60);
            min = CountDonwEndTime / 60 - hours * 60;
            seconds = CountDonwEndTime % 60;
            CountDonwDays = hours / 24; ;
            timelabel.text = string.Format(Localization.Get("k900083"), CountDonwDays, hours - 24 * CountDonwDays, min, seconds);
            time = 0f;

        }
        // The decrement above stops at 0, so this expired state is reached only when GetTime
        // computes a negative remainder while gift 1000 is selected.
        if (CountDonwEndTime < 0 && giftId == 1000)
        {
            btn.GetComponent<UISprite>().spriteName = button_hui;
            timelabel.text = "[000000]" + Localization.Get("k900042") + "[-]";
            transform.Find("root/Sprite/btns/btn1/gantanhao").gameObject.SetActive(false);
            btn.GetComponent<BoxCollider>().enabled = false;
        }
    }

    private void GetTime()
    {
        // An empty CurrdataClick, as ResetGift leaves it, becomes "OneClick", which lets Update
        // count down.
        if (gd.CurrdataClick == string.Empty)
        {
            gd.CurrdataClick = "OneClick";
        }
        DateTimeHelper.GetTimeStamp(ba =>
        {
            if (ba != null)
            {
                //如果充值时间数据是空的
                if (gd.CurrdataTime == string.Empty)
                {
                    // The first timestamp, minus its first two characters, becomes the stored
                    // start; no remaining time is computed on this call.
                    gd.CurrdataTime = ba.Substring(2);
                }
                else
                {
                    //当前的时间戳一直在获取
                    nowTime = ba.Substring(2) + "0000";
                    // Timer length in milliseconds, day times 86,400,000. Appending "0000"
                    // multiplies by 10,000, turning milliseconds into TimeSpan ticks; the stored
                    // and current timestamps get the same treatment. Example: day = 3 gives
                    // 259,200,000 ms, which is 2,592,000,000,000 ticks or 259,200 seconds.
                    long day = 86400L * this.day * 1000;
                    long addDtay = long.Parse(day.ToString() + "0000");

                    long single = long.Parse(gd.CurrdataTime + "0000");
                    long z = single + addDtay;
                    long c = long.Parse(nowTime);
                    TimeSpan tz = new TimeSpan(c);
                    TimeSpan t2 = new TimeSpan(z);
                    // Remaining seconds = (start + length) - now, cast to int; this is negative
                    // once the period has passed.
                    CountDonwEndTime = (int)t2.Subtract(tz).TotalSeconds;
                }
            }
        });
    }

    private void btnShowGift(GameObject go)
    {
        show.SetActive(false);
        bg.SetActive(false);
        // goName also switches every tab's selected and idle children before its result is
        // compared by name.
        if (goName(go).name== button[0].name)
        {
            giftId = 1000; 
            tipsLb.text = Localization.Get("k900061");
            timelabel.gameObject.SetActive(true);

            // Gift 1000 can be claimed only after a recharge; until then the button shows k900078
            // and ClickBtn sends the player to the mall.
            if (gd.recharged)
            {
                timelabel.gameObject.SetActive(false);
                if (gd.GiftID.Count == 0)
                {
                    GOLingqu("k900079");
                }
                // When 1000 is found, the button is greyed and the loop stops; GOLingqu calls for
                // earlier entries are overridden by that greying.
                for (int i = 0; i < gd.GiftID.Count; i++)
                {
                    if (gd.GiftID[i] == giftId)
                    {
                        
                        btn.GetComponent<UISprite>().spriteName = button_hui;
                        btn.GetComponent<BoxCollider>().enabled = false;
                        btn.transform.Find("Label").GetComponent<UILabel>().text = Localization.Get("k900084");
                        break;
                    }
                    else
                    {
                        GOLingqu("k900079");
                    }
                }
            }
            else
            {
                GOLingqu("k900078");
            }
            data = this.mgr.GetInData(giftId);
            this.pokermonId1 = data.PokemonID1;
            // A nonzero PokemonID1 shows the monster preview; its texture is assigned in the load
            // callback, once loading completes.
            if (pokermonId1 != 0)
            {
                MonsterInfo.SetActive(true);
                PokemonDataInDB pokemon = PokemonMgr.Instance.GetPokemonDataInDB(pokermonId1);
                UILabel name = MonsterInfo.transform.Find("Label").GetComponent<UILabel>();
                name.text = pokemon.GetName();
                UITexture tex = MonsterInfo.transform.Find("Texture").GetComponent<UITexture>();
                var mgr = ResourceMgr<Texture, TextureMgr>.Instance;
                monster_image=pokemon.image;
                mgr.LoadUncompressed(monster_image, TexGroupId, () =>
                {
                    tex.mainTexture = mgr.Get2(monster_image, TexGroupId);
                }); 
            }

        }
        else if (goName(go).name == button[1].name)
        {
            giftId = 1001;
            timelabel.gameObject.SetActive(false);
            tipsLb.text = Localization.Get("k6163");
            if (gd.GiftID.Count==0)
            {
                GOLingqu("k4036");
            }
            for (int i = 0; i < gd.GiftID.Count; i++)
            {
                if (gd.GiftID[i] == giftId)
                {

                    CloseGO(btn);
                    break;
                }
                else {
                    GOLingqu("k4036");
                }
            }
            // Only gift 1000 uses MonsterInfo, so the other tabs hide it.
            if (MonsterInfo.activeSelf) 
            {
                MonsterInfo.SetActive(false);
            }
        }
        else if (goName(go).name == button[2].name)
        {
            giftId = 1002;
            timelabel.gameObject.SetActive(false);
            tipsLb.text = Localization.Get("k6164");
            if (gd.GiftID.Count == 0)
            {
                GOLingqu("k900079");
            }
            for (int i = 0; i < gd.GiftID.Count; i++)
            {
                if (gd.GiftID[i] == giftId)
                {

                    CloseGO(btn);
                    break;
                }
                else
                {
                    GOLingqu("k900079");
                }
            }
            if (MonsterInfo.activeSelf)
            {
                MonsterInfo.SetActive(false);
            }
        }
        

        // Reward slots start at index 4 of iconList, lb and the item arrays, and lower indices are
        // not touched; a zero item ID hides that slot's parent.
        data = this.mgr.GetInData(giftId);
        for (int i = 4; i < iconList.Count; i++)
        {
            if (this.mgr.GetItemID(giftId)[i] != 0)
            {
                iconList[i].transform.parent.gameObject.SetActive(true);
                iconList[i].spriteName = MonoSingleton<ItemMgr>.Instance.GetItem(this.mgr.GetItemID(giftId)[i]).database.icon;
                lb[i].text = this.mgr.GetItemAmount(giftId)[i].ToString();
            }
            else
            {
                iconList[i].transform.parent.gameObject.SetActive(false);
            }
        }

        for (int i = 4; i < iconList.Count; i++)
        {
            // Assigning onClick replaces the earlier handler, so switching tabs repeatedly does
            // not stack listeners.
            UIEventListener.Get(iconList[i].gameObject).onClick = ClickIcon;
        }
        UIEventListener.Get(btn).onClick = ClickBtn;
        // A click on ColiderBg reaches ClickIcon with a name other than "Icon" and closes the item
        // detail popup.
        UIEventListener.Get(ColiderBg).onClick = ClickIcon;
    }

    /// <summary>
    /// Marks the tab whose name matches ca as selected and every other tab as idle, then returns
    /// ca; matching is by name, so tabs need distinct names.
    /// </summary>
    public GameObject goName(GameObject ca)
    {
        for (int i = 0; i < button.Count; i++)
        {
            if (ca.name == button[i].name)
            {
                ca.transform.Find("selected").gameObject.SetActive(true);
                ca.transform.Find("idle").gameObject.SetActive(false);
            }
            else
            {
                button[i].transform.Find("selected").gameObject.SetActive(false);
                button[i].transform.Find("idle").gameObject.SetActive(true);
            }

        }
        return ca;
    }

    void ClickIcon(GameObject go)
    {
        // Only objects named "Icon" open the detail popup; anything else, such as ColiderBg, just
        // closes it.
        if (go.name != "Icon")
        {
            show.SetActive(false);
            bg.SetActive(false);
            return;
        }

        show.SetActive(true);
        bg.SetActive(true);
        for (int i = 4; i < iconList.Count; i++)
        {
            if (go == iconList[i].gameObject)
            {
                ShowIcon.spriteName = MonoSingleton<ItemMgr>.Instance.GetItem(mgr.GetItemID(giftId)[i]).database.icon;
                Shownamelab.text = Localization.Get(MonoSingleton<ItemMgr>.Instance.GetItem(mgr.GetItemID(giftId)[i]).database.nameKey);
                // Shows how many of the item the player already holds, not the amount the gift
                // grants.
                ShowNumlab.text = gd.GetItemAmount(mgr.GetItemID(giftId)[i], false).ToString();
                ShowNote.text = Localization.Get(MonoSingleton<ItemMgr>.Instance.GetItem(mgr.GetItemID(giftId)[i]).database.descKey);
            }
        }
    }

    void ClickBtn(GameObject go)
    {
        // Before any recharge, gift 1000's button opens the mall on the diamond recharge group and
        // removes this panel instead of granting anything.
        if (giftId == 1000 && !gd.recharged)
        {
            GameUIControl.Instance.LoadUINP(GameUIType.panel_Mall, (bb) =>
                {
                UISingleton<Panel_Money>.Instance.Show(true);
                Panel_Mall.Instance.Show(Mall.GroupType.DiamondRecharge, false);
            }
            );
            btn.transform.Find("Label").GetComponent<UILabel>().text = Localization.Get("k900078");
                GameUIControl.Instance.DeletePanel(transform.gameObject);

            return;
        }

        if (go.name != "Icon")
        {
            show.SetActive(false);
            bg.SetActive(false);
        }
        // Gift 1001 is bought, not claimed: the mask covers the panel while the purchase runs, and
        // Gift1001a grants the rewards once gift1001 turns true.
        if (giftId == 1001)
        {
            mask.SetActive(true);
            mask_label.text = Localization.Get("k900043");
            OpenIABHandler.Instance.PurchaseProduct("st_diamond_item4");
            StartCoroutine("Gift1001a"); 

            return;
        }
        // Only gifts 1000 and 1002 reach here; each nonzero slot adds its amount to the player's
        // items and shows an award popup.
        for (int i = 4; i < iconList.Count; i++)
        {
            if (this.mgr.GetItemID(giftId)[i] != 0)
            {
                gd.UpdateItemAmount(mgr.GetItemID(giftId)[i], mgr.GetItemAmount(giftId)[i]);
                Panel_GetAwards.Instance.Show(mgr.GetItemAmount(giftId)[i], iconList[i].spriteName, MonoSingleton<ItemMgr>.Instance.GetItem(mgr.GetItemID(giftId)[i]).GetName());

                
            }
        }
        
        if (giftId == 1000)
        {
            GetID1000Monster();
            // Recording the ID in GiftID is what keeps the button greyed and the marker hidden
            // when the panel is reopened.
            gd.GiftID.Add(1000);
            CloseGO(go);
            transform.Find("root/Sprite/btns/btn1/gantanhao").gameObject.SetActive(false);
        }else if (giftId == 1002)
        {
            gd.GiftID.Add(1002);
            CloseGO(go);
            transform.Find("root/Sprite/btns/btn3/gantanhao").gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Draws one monster with RandomPokemon(1) from the PokemonID1 entry; if the capture succeeds,
    /// it opens the captured-monster panel after 1.5 seconds. A null entry, a null draw or a failed
    /// capture shows nothing.
    /// </summary>
    private void GetID1000Monster()
    {
        if (pokermonId1 != 0)
        {
            PokemonDataInDB pokemon = PokemonMgr.Instance.GetPokemonDataInDB(pokermonId1);
            if (pokemon != null) 
            {
                var pd = pokemon.RandomPokemon(1);
                if (pd != null && DataManager.I.currData.CapturePokemon(pd))
                {
                    LogicHelper.WaitForSeconds(() =>
                    {
                        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, (goxd) =>
                        {
                            goxd.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, pd);
                        });
                    }, 1.5f);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Waits one frame at a time for gift1001, then grants the slot items plus 50000 gold and
    /// 100000 exp2, records 1001 and saves.
    /// </summary>
    IEnumerator Gift1001a()
    {
        while (!gift1001)
        {
                yield return null;  
        }
        mask.SetActive(false);
        for (int i = 4; i < iconList.Count; i++)
        {
            if (this.mgr.GetItemID(giftId)[i] != 0)
            {
                gd.UpdateItemAmount(mgr.GetItemID(giftId)[i], mgr.GetItemAmount(giftId)[i]);
                Panel_GetAwards.Instance.Show(mgr.GetItemAmount(giftId)[i], iconList[i].spriteName, MonoSingleton<ItemMgr>.Instance.GetItem(mgr.GetItemID(giftId)[i]).GetName());

            }
        }

        gd.GiftID.Add(1001);
        gd.ChangeGold(50000);
        gd.exp2 += 100000;
        gd.Compensation = true;
        CloseGO(btn);
        transform.Find("root/Sprite/btns/btn2/gantanhao").gameObject.SetActive(false);
        DataManager.I.TrySaveGameData();
        gd.recharged = true;
        // Clearing the flag makes any later run of this coroutine wait for a new signal.
        gift1001 = false;
    }

    /// <summary>
    /// Greys the given button, sets its label to k900084 and disables its collider so it ignores
    /// clicks.
    /// </summary>
    private void CloseGO(GameObject go)
    {
        go.GetComponent<UISprite>().spriteName = button_hui;
        go.transform.Find("Label").GetComponent<UILabel>().text = Localization.Get("k900084");
        go.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// The reverse of CloseGO for the claim button: red sprite, the given localized label and an
    /// enabled collider.
    /// </summary>
    private void GOLingqu(string str) 
    {
        btn.GetComponent<UISprite>().spriteName = button_red;
        btn.transform.Find("Label").GetComponent<UILabel>().text =Localization.Get(str);
        btn.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// 显示购买失败提示。
    /// </summary>
    /// <param name="tips"></param>
    public void FailToBuy(string tips)
    {
        // Shows tips on the mask for 1.2 seconds and then hides it, which also removes the mask
        // ClickBtn raised for a gift 1001 purchase.
        StartCoroutine(BuyTips(tips));
    }

    IEnumerator BuyTips(string tips)
    {
        mask.SetActive(true);
        mask_label.text = tips;
        yield return new WaitForSeconds(1.2f);
        CloseMask();
    }

    public void CloseMask()
    {
        mask.SetActive(false);
    }

    void OnDestory()
    {
        Debug.Log("xxdd");
    }

}
