/*
 * Keeps the money bar's gold and diamond labels current and sends its two buy buttons into the
 * mall. Show toggles and positions the root, fills both labels at once and starts a loop that
 * re-reads the balances every second and plays a scale tween on any label whose value changed.
 * Both buttons use ClickBtnGoToShop, which, unless SetCanGoToShop(false) was called, loads the
 * mall, closes a long list of other panels and mini-games, then opens the mall page that matches
 * the clicked button.
 */
using System.Collections;
using UnityEngine;

public class Panel_Money : UISingleton<Panel_Money>
{
    /// <summary>
    /// NGUI bold markup; labels are compared as formatted text, so the change check in RefreshMoney
    /// depends on this exact format.
    /// </summary>
    private const string LabFormat = "[b]{0}[/b]";
    [SerializeField]
    private UILabel goldLabel;
    [SerializeField]
    private UILabel crystalLabel;
    //跳转到金钱商城
    [SerializeField]
    private GameObject btnToBuyGold;
    //跳转到水晶商城
    [SerializeField]
    private GameObject btnToBuyDiamond;
    [SerializeField]
    private TweenScale gold;
    [SerializeField]
    private TweenScale diamond;


    /// <summary>
    /// Cleared by SetCanGoToShop(false), which makes both buy buttons do nothing.
    /// </summary>
    private bool canGoToShop = true;

    /// <summary>
    /// Both buttons share one handler, which tells them apart by the clicked GameObject.
    /// </summary>
    private void Awake()
    {
        UIEventListener.Get(btnToBuyGold).onClick = ClickBtnGoToShop;
        UIEventListener.Get(btnToBuyDiamond).onClick = ClickBtnGoToShop;
    }

    private void ClickBtnGoToShop(GameObject go)
    {
        if (!canGoToShop)
        {
            return;
        }
        GameUIControl uiControl = GameUIControl.Instance;
        uiControl.LoadUIToPoolNP(GameUIType.panel_Mall, ui =>
        {
            // Prefers the existing Panel_Mall singleton and falls back to the component on the
            // loaded UI object.
            Panel_Mall tmpPanel_Mall = Panel_Mall.Instance;
            if (tmpPanel_Mall == null)
            {
                tmpPanel_Mall = ui.GetComponent<Panel_Mall>();
            }

            uiControl.DeletePanel(GameUIType.pnl_ability);
            uiControl.DeletePanel(GameUIType.Panel_Details);
            uiControl.DeletePanel(GameUIType.pnl_elves);
            uiControl.DeletePanel(GameUIType.Panel_SystemSetting);
            uiControl.DeletePanel(GameUIType.pnl_skill);
            uiControl.DeletePanel(GameUIType.pnl_store);
            uiControl.DeletePanel(GameUIType.Panel_HBMsg);
            uiControl.DeletePanel(GameUIType.Panel_Handbook);
            uiControl.DeletePanel(GameUIType.pnl_mission);
            uiControl.DeletePanel(GameUIType.Panel_Backpack);
            uiControl.DeletePanel(GameUIType.Panel_Achievement);
            uiControl.DeletePanel(GameUIType.pnl_help);
            uiControl.DeletePanel(GameUIType.Panel_PersonalInformation);
            uiControl.DeletePanel(GameUIType.Panel_CelestialMonstersChallange);
            uiControl.DeletePanel(GameUIType.Panel_SlotMachine);
            uiControl.DeletePanel(GameUIType.Panel_FiveColorBead);
            uiControl.DeletePanel(GameUIType.Panel_DigTheChest);
            uiControl.DeletePanel(GameUIType.Panel_ExChangeReward);
            uiControl.DeletePanel(GameUIType.Panel_PokemonChoasBattleStart);
            uiControl.DeletePanel(GameUIType.Panel_ST_Exchange);
            uiControl.DeletePanel(GameUIType.Panel_ActMall);
            uiControl.DeletePanel(GameUIType.Panel_lottery);
            uiControl.DeletePanel(GameUIType.pnl_fruit_exchange);
            uiControl.DeletePanel(GameUIType.pnl_auto_pickup);
            uiControl.DeletePanel(GameUIType.Panel_MonsterExchange);
            uiControl.DeletePanel(GameUIType.Panel_MonsterLottery);
            uiControl.DeletePanel(GameUIType.Panel_PokemonIncubator);
            uiControl.DeletePanel(GameUIType.Panel_CopyBoss);
            uiControl.DeletePanel(GameUIType.Panel_PokemonRent);
            uiControl.DeletePanel(GameUIType.Panel_HavePokemon);
            uiControl.DeletePanel(GameUIType.pnl_autohppp);
            // An active GameObject named panel_Mall is required here, since GameObject.Find
            // returns null otherwise; the flag is cleared before the message is sent.
            Panel_Mall.openbg = false;
            GameObject.Find("panel_Mall").SendMessage("activebg2");

            // Control is restored once if any of the three mini-games is open, before each open
            // one is released.
            if (SlotMachine.Instance != null || FiveColorBead.Instance != null || DigTheChest.Instance != null) uiControl.AllowControl();
            if (SlotMachine.Instance != null)
            {
                SlotMachine.Instance.Release();
            }

            if (FiveColorBead.Instance != null)
            {
                FiveColorBead.Instance.Release();
            }

            if (DigTheChest.Instance != null)
            {
                DigTheChest.Instance.Release();
            }

            // The pocket selection is closed only when it and the exchange reward panel both still
            // have instances.
            if ((UIStoreSelectPkmInBag.Instance != null) && (Panel_ExChangeReward.Instance != null))
            {
                UIStoreSelectPkmInBag.Instance.ReleaseAndClose();
            }

            if (Panel_PokemonIncubator.Instance != null)
            {
                GameUIControl.Instance.DeletePanel(Panel_PokemonIncubator.Instance.gameObject);
            }

            // The gold button opens the gift package page; the diamond button opens diamond
            // recharge.
            if (go == btnToBuyGold)
            {
                tmpPanel_Mall.ShowMainPageWhenClose().ShowInOtherPanel(Mall.GroupType.GiftPackage);
            }
            else
            {
                tmpPanel_Mall.ShowMainPageWhenClose().ShowInOtherPanel(Mall.GroupType.DiamondRecharge);
            }
        });
    }
    /// <summary>
    /// localH sets the vertical offset of root; each call with bShow true refills the labels at
    /// once and starts another RefreshMoney loop.
    /// </summary>
    public void Show(bool bShow = true, float localH = 0)
    {
        root.SetActive(bShow);
        root.transform.localPosition = new Vector3(0, localH, 0);
        if (bShow)
        {
            goldLabel.text = string.Format(LabFormat, DataManager.I.currData.GetGold());
            crystalLabel.text = string.Format(LabFormat, DataManager.I.currData.GetDiamond());
            StartCoroutine(RefreshMoney());
        }
    }
    public void ResetLocalheight()
    {
        root.transform.localPosition = Vector3.zero;
    }
    public void SetCanGoToShop(bool bGo)
    {
        canGoToShop = bGo;
    }
    private IEnumerator RefreshMoney()
    {
        // Runs until stopped; while root is inactive, the labels are left as they are, but the
        // one-second wait continues.
        while (true)
        {
            if (root.activeSelf)
            {
                string goldText = string.Format(LabFormat, DataManager.I.currData.GetGold());
                string diamondText = string.Format(LabFormat, DataManager.I.currData.GetDiamond());
                // Comparing before assigning makes a tween play only on a change: gold going from
                // 100 to 120 turns [b]100[/b] into [b]120[/b], so the gold tween restarts from the
                // beginning.
                if (goldLabel.text != goldText)
                {
                    gold.ResetToBeginning();
                    gold.PlayForward();
                }
                if (crystalLabel.text != diamondText)
                {
                    diamond.ResetToBeginning();
                    diamond.PlayForward();
                }
                goldLabel.text = goldText;
                crystalLabel.text = diamondText;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
