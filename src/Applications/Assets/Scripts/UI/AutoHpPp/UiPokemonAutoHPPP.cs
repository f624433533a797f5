/*
 * Sells packs of auto-HP, auto-PP and status-cure charges for gold. Start wires the buttons,
 * preselects the HP offer and, when the allowResetAllHpAndPP flag is set, shows a one-time notice.
 * Selecting an offer stores curType and curPrice; ClickYes reads both, deducts gold and adds the
 * pack to the matching counter. RefreshHPPPCount then updates the labels and sliders, pulses the
 * chosen counter and runs AddHPPP. AddHPPP spends charges at once through AutoHPPPTool and
 * refreshes other open menus. Start also calls RefreshHPPPCount, so opening the panel spends any
 * pooled charges.
 */
using System.Collections;
using UnityEngine;

// 购买自动HP PP的面板
public class UiPokemonAutoHPPP : UISingleton<UiPokemonAutoHPPP>
{
    [SerializeField]
    GameObject addHP;
    [SerializeField]
    GameObject addPP;
    [SerializeField]
    GameObject addBUFF;
    [SerializeField]
    UILabel autoHPCount;
    [SerializeField]
    UILabel autoPPCount;
    [SerializeField]
    UILabel autoBUFFCount;
    [SerializeField]
    UILabel hpContent;
    [SerializeField]
    UILabel ppContent;
    [SerializeField]
    UILabel buffContent;
    [SerializeField]
    UISprite buySprite;
    [SerializeField]
    UILabel buyContent;
    [SerializeField]
    UIButton yesBtn;
    [SerializeField]
    GameObject noBtn;
    [SerializeField]
    UILabel price;
    [SerializeField]
    TweenPosition tweenPosMain;
    [SerializeField]
    TweenPosition tweenPosPay;
    [SerializeField]
    GameObject closeBtn;
    [SerializeField]
    UISlider hpSlider;
    [SerializeField]
    UISlider ppSlider;
    [SerializeField]
    UISlider buffSlider;
    [SerializeField]
    TweenScale hpTweenScale;
    [SerializeField]
    TweenScale ppTweenScale;
    [SerializeField]
    TweenScale buffTweenScale;
    [SerializeField]
    GameObject compenSate;
    [SerializeField]
    GameObject closeCompenSate;

    /// <summary>
    /// The offer selected last; ClickYes relies on both values staying in step with each other.
    /// </summary>
    int curPrice;

    AutoType curType;

    private GameData curData;

    enum AutoType
    {
        HP,
        PP,
        BUFF
    }

    /// <summary>
    /// Pack sizes and gold prices for each offer. They are mutable static fields shared by every
    /// instance.
    /// </summary>
    public class AutoHPPPPrice
    {
        public static int autoHPCount = 10000;
        public static int autoPPCount = 500;
        public static int autoHPPrice = 5000;
        public static int autoPPPrice = 5000;
        public static int autoBUFFCount = 5;
        public static int autoBUFFPrice = 1500;
    }

    // Use this for initialization
    void Start()
    {
        curData = DataManager.I.currData;
        UIEventListener.Get(addHP.gameObject).onClick = ClickAddBtn;
        UIEventListener.Get(addPP.gameObject).onClick = ClickAddBtn;
        UIEventListener.Get(addBUFF.gameObject).onClick = ClickAddBtn;
        UIEventListener.Get(yesBtn.gameObject).onClick = ClickYes;
        UIEventListener.Get(noBtn.gameObject).onClick = ClickNo;
        UIEventListener.Get(closeBtn.gameObject).onClick = ClickClose;
        RefreshHPPPCount();
        // A null sender counts as the HP button, so the panel opens showing the HP offer.
        ClickAddBtn(null);
        // 检测是否需要重置所有精灵的HP和PP
        if (curData.allowResetAllHpAndPP)
        {
            // The flag is cleared before the notice is shown, so the notice appears only once.
            curData.allowResetAllHpAndPP = false;
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k900016"));
        }
    }

    private void ClickCloseCompenSate(GameObject go)
    {
        compenSate.gameObject.SetActive(false);
    }

    private void ClickClose(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        GameUIControl.Instance.DeletePanel(gameObject);
    }

    public void RefreshTween()
    {

    }

    private void RefreshHPPPCount()
    {
        autoHPCount.text = curData.autoHPCount2.ToString();
        autoPPCount.text = curData.autoPPCount2.ToString();
        autoBUFFCount.text = curData.autoBUFFCount2.ToString();
        // Each slider fills to its counter divided by 10000. For example, 5000 HP charges give
        // 0.5.
        var hpRate = (int)(curData.autoHPCount2) / 10000f;
        hpSlider.value = hpRate;
        var ppRate = (int)(curData.autoPPCount2) / 10000f;
        ppSlider.value = ppRate;
        var buffRate = (int)curData.autoBUFFCount2 / 10000f;
        buffSlider.value = buffRate;

        // The tween for the selected offer restarts from the beginning; PP is the fallback when
        // the type is neither HP nor BUFF.
        if (curType == AutoType.HP)
        {
            hpTweenScale.ResetToBeginning();
            hpTweenScale.PlayForward();
        }
        else if (curType == AutoType.BUFF)
        {
            buffTweenScale.ResetToBeginning();
            buffTweenScale.PlayForward();
        }
        else
        {
            ppTweenScale.ResetToBeginning();
            ppTweenScale.PlayForward();
        }
        // 增加hppp
        StartCoroutine(AddHPPP());
    }

    /// <summary>
    /// Process lowers the counters, so the labels are written again afterwards. The other menus are
    /// refreshed only if they currently exist.
    /// </summary>
    IEnumerator AddHPPP()
    {
        MonoSingleton<AutoHPPPTool>.Instance.Process();
        autoHPCount.text = curData.autoHPCount2.ToString();
        autoPPCount.text = curData.autoPPCount2.ToString();
        autoBUFFCount.text = curData.autoBUFFCount2.ToString();

        if (UISingleton<UIPokemonMenu>.Instance != null)
        {
            UISingleton<UIPokemonMenu>.Instance.OpenMenu();
        }

        if (Panel_Details.Instance != null)
        {
            Panel_Details.Instance.ChangeShow();
        }
        yield return 1;
    }

    private void ClickAddBtn(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        string hppp = string.Empty;
        // The offer is chosen by GameObject name. An unmatched name keeps the previous curType and
        // curPrice but sets the description to empty.
        if (go == null || go.name == "addhp")
        {
            // The bracketed hex codes and [-] are NGUI label color markup around the description
            // and pack size.
            hppp = string.Format("[FF0000]{0}\nHP: {1}[-]", hpContent.text, AutoHPPPPrice.autoHPCount);
            curPrice = AutoHPPPPrice.autoPPPrice;
            buySprite.spriteName = "icon_goods_HP03";
            curType = AutoType.HP;
        }
        else if (go.name == "addpp")
        {
            hppp = string.Format("[1E90FF]{0}\nPP: {1}[-]", ppContent.text, AutoHPPPPrice.autoPPCount);
            curPrice = AutoHPPPPrice.autoHPPrice;
            buySprite.spriteName = "icon_goods_PP02";
            curType = AutoType.PP;
        }
        else if (go.name == "addbuff")
        {
            hppp = string.Format("[FF00FF]{0}\nBUFF: {1}[-]", buffContent.text, AutoHPPPPrice.autoBUFFCount);
            curPrice = AutoHPPPPrice.autoBUFFPrice;
            buySprite.spriteName = "icon_Agent_all";
            curType = AutoType.BUFF;
        }
        price.text = string.Format("X{0}", curPrice);
        buyContent.text = hppp;
        // Buying is enabled only while gold covers the current price.
        yesBtn.isEnabled = curData.GetGold() >= curPrice;
    }

    private void ClickYes(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        // Gold is checked again at click time, and the button state is updated after the
        // deduction. For example, 12000 gold at a price of 5000 leaves 7000 and the button stays
        // enabled; a second purchase leaves 2000 and disables it.
        if (curData.GetGold() >= curPrice)
        {
            curData.ChangeGold(-curPrice);
            yesBtn.isEnabled = curData.GetGold() >= curPrice;
            switch (curType)
            {
                case AutoType.HP:
                    curData.autoHPCount2 += AutoHPPPPrice.autoHPCount;
                    break;
                case AutoType.PP:
                    curData.autoPPCount2 += AutoHPPPPrice.autoPPCount;
                    break;
                case AutoType.BUFF:
                    curData.autoBUFFCount2 += AutoHPPPPrice.autoBUFFCount;
                    break;
                default:
                    break;
            }

            // Refreshing here also runs AddHPPP, so the new charges are applied to the party right
            // away.
            RefreshHPPPCount();
        }
    }

    private void ClickNo(GameObject go)
    {
        // Declining closes the panel the same way as the close button.
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        GameUIControl.Instance.DeletePanel(gameObject);
    }
}
