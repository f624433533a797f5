/*
 * Runs a pay-per-change bead game: five beads start with all five colours in a random order, and
 * each click pays 20 gold to reroll one bead's colour with weighted odds. From the click until
 * CheckResult runs in the colour effect's callback, CanChange locks bead clicks, the return button
 * and the shop. When all five beads match, RewardTicket grants tickets for that colour and
 * ResetData deals a fresh set once the reward box closes. The reward button swaps the play view
 * for a reward view, and the close button swaps back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FiveColorBead : UISingleton<FiveColorBead>
{
    AudioManager audioMgr;
    /// <summary>
    /// Sprite names a to e map one to one onto these colours; GetColorType returns None for any
    /// other name.
    /// </summary>
    enum ColorType
    {
        None,
        Blue,//a
        Pink,//b
        Yellow,//c
        Red,//d
        Green,//e
    }
    const string Blue = "a";
    const string Pink = "b";
    const string Yellow = "c";
    const string Red = "d";
    const string Green = "e";

    const int P1 = 40;
    const int P2 = 70;
    const int P3 = 85;
    const int P4 = 95;

    /// <summary>
    /// The colour of each bead, at the same indexes as beadsprite. It is static, so it outlives one
    /// panel until ResetData clears it.
    /// </summary>
    static List<ColorType> beadcolordata = new List<ColorType>();
    bool CanChange = true;
    string[] beadname = new string[] { Blue, Pink, Yellow, Red, Green };


    [SerializeField]
    GameObject playgame;
    [SerializeField]
    GameObject reward;
    [SerializeField]
    List<UISprite> beadsprite;
    [SerializeField]
    GameObject returnbtn;
    [SerializeField]
    GameObject closebtn;
    [SerializeField]
    GameObject rewardbtn;
    [SerializeField]
    GameCenterParticleEF ChangeColorEF;
    void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        for (int i = 0, length = beadsprite.Count; i < length; i++)
        {
            UIEventListener.Get(beadsprite[i].gameObject).onClick = BeadClick;
        }

        UIEventListener.Get(returnbtn).onClick = ReturnBtnClick;

        UIEventListener.Get(rewardbtn).onClick = (go) =>
        {

            if (!CanChange)
            {
                return;
            }
            CanChange = true;
            Panel_Money.Instance.SetCanGoToShop(true);
            audioMgr.PlaySound(SoundType.Click);
            playgame.SetActive(false);
            reward.SetActive(true);
        };

        UIEventListener.Get(closebtn).onClick = (go) =>
        {
            audioMgr.PlaySound(SoundType.Click);
            reward.SetActive(false);
            playgame.SetActive(true);
        };
        ResetData();
    }

    void BeadClick(GameObject go)
    {
        if (!CanChange)
        {
            return;
        }
        audioMgr.PlaySound(SoundType.Click);
        // CanChange is cleared before the gold check, so the else branch must set it back when
        // gold is short.
        CanChange = false;
        Panel_Money.Instance.SetCanGoToShop(false);
        if (DataManager.I.currData.GetGold() >= 20)
        {
            DataManager.I.currData.ChangeGold(-20);
            // The bead is found through its sprite component, which keeps the beadsprite and
            // beadcolordata indexes aligned.
            int beadid = beadsprite.IndexOf(go.GetComponent<UISprite>());
            string newbeadname = RandomColor();
            beadsprite[beadid].spriteName = newbeadname;
            beadcolordata[beadid] = GetColorType (newbeadname);
            ChangeColorEF.Play(go.transform.localPosition,CheckResult);

        }
        else
        {
            CanChange = true;
            Panel_Money.Instance.SetCanGoToShop(true);
            UIConfirmationBox.Instance.Show
            (
            Localization.Get("k8184"),
            Localization.Get("k8062"),
            Localization.Get("k8007"),
            () =>
            {
                Panel_Money.Instance.Show(true);
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (gu) =>
                {
                    GameUIControl.Instance.DeletePanel(gameObject);
                    Panel_Mall.Instance.Show(Mall.GroupType.GiftPackage);
                });
                GameUIControl.Instance.AllowControl();
            }
            );
        }
    }

    void ReturnBtnClick(GameObject go)
    {
        audioMgr.PlaySound(SoundType.Click);
        if (!CanChange)
            return;
        Panel_Money.Instance.Show(false);
        Release();
        GameUIControl.Instance.AllowControl();
    }


    void CheckResult()
    {
        int count = 0;
        // Compares beads 1 to 4 with bead 0 and stops at the first mismatch, so count reaches 4
        // only when all five beads share one colour.
        for (int i = 1, length = beadcolordata.Count; i < length; i++)
        {
            if (beadcolordata[0] == beadcolordata[i])
            {
                count++;
                continue;
            }
            else
            {
                CanChange = true;
                Panel_Money.Instance.SetCanGoToShop(true);
                break;
            }
        }
        if (count == 4)
        {
            StartCoroutine(RewardTicket(beadcolordata[0], ResetData));
        }
        CanChange = true;
        Panel_Money.Instance.SetCanGoToShop(true);
    }

    /// <summary>
    /// 取得顏色對應遊戲幣的數目
    /// </summary>
    int CalGameVolume(ColorType ct)
    {
        // Rarer colours pay more: Green 5, Blue 10, Pink 15, Yellow 20 and Red 30, while None
        // gives 0.
        int value = 0 ;
        switch (ct)
        {
            case ColorType.Green:
                value = 5;
                break;
            case ColorType.Blue:
                value = 10;
                break;
            case ColorType.Pink:
                value = 15;
                break;
            case ColorType.Yellow:
                value = 20;
                break;
            case ColorType.Red:
                value = 30;
                break;
        }
        return value;
    }

    /// <summary>
    /// 將名稱轉換為顏色類型
    /// </summary>
    ColorType GetColorType(string n)
    {
        ColorType ct = ColorType.None;
        switch (n)
        {
            case Blue:
                ct = ColorType.Blue;
                break;
            case Pink:
                ct = ColorType.Pink;
                break;
            case Yellow:
                ct = ColorType.Yellow;
                break;
            case Green:
                ct = ColorType.Green;
                break;
            case Red:
                ct = ColorType.Red;
                break;
        }
        return ct;
    }

    string RandomColor()
    {
        string colorname = string.Empty;
        // tempid runs from 1 to 100. Green covers 1-40 (40%), Blue 41-70 (30%), Pink 71-85 (15%),
        // Yellow 86-95 (10%) and Red 96-100 (5%); for example, 71 gives Pink.
        int tempid = UnityEngine.Random.Range(1, 101);
        if (tempid <= P1)
        {
            colorname = Green;
        }
        else if (tempid > P1 && tempid <= P2)
        {
            colorname = Blue;
        }
        else if (tempid > P2 && tempid <= P3)
        {
            colorname = Pink;
        }
        else if (tempid > P3 && tempid <= P4)
        {
            colorname = Yellow;
        }
        else if (tempid > P4)
        {
            colorname = Red;
        }
        return colorname;
    }

    void ResetData()
    {
        CanChange = true;
        Panel_Money.Instance.SetCanGoToShop(true);
        beadcolordata.Clear();
        // Draws the five colour indexes without repeats by moving the last live slot into the
        // picked one, so a new round never starts already matched. beadsprite must hold at least
        // five entries.
        List<int> temp = new List<int>() { 0, 1, 2, 3, 4 };
        int c = temp.Count;
        int d = 0;
        for (int i = 0, length = temp.Count; i < length; i++)
        {
            d = UnityEngine.Random.Range(0, c);
            beadsprite[i].spriteName = beadname[temp[d]];
            beadcolordata.Add(GetColorType(beadname[temp[d]]));
            temp[d] = temp[c - 1];
            c--;
        }
    }

    IEnumerator RewardTicket(ColorType ct, Action f1)
    {

        audioMgr.PlaySound(SoundType.GameRewarded);
        yield return null;
        int ticket = CalGameVolume(ct);
        DataManager.I.currData.ChangeGCTicket(ticket);
        // ResetData is passed as the box's callback, so the new round starts when the box is
        // closed.
        UIConfirmationBox.Instance.Show(
        string.Format(Localization.Get("k6032"), ticket.ToString()), f1);
    }


    public void Release()
    {
        _instance = null;
        audioMgr = null;
        GameUIControl.Instance.DeletePanel(this.gameObject);
        System.GC.Collect();
    }
}
