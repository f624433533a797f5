/*
 * Shop panel: Start wires the back button so that a click removes this panel through GameUIControl
 * and hides the money display, and a separate handler reveals the purchase dialog object.
 */
using UnityEngine;

/// <summary>
/// 商店
/// </summary>
public class Panel_LuckShop : UISingleton<Panel_LuckShop>
{
    // UI元件
    [SerializeField]
    private GameObject btnBack;
    [SerializeField]
    private GameObject ItemPreIcon;
    [SerializeField]
    private GameObject btnGoldRefresh;
    [SerializeField]
    private GameObject btnDiamondRefresh;
    [SerializeField]
    private GameObject Obj_BuyUI;
    void Start()
    {
        // Assigning with = replaces any click handler already on the button rather than adding
        // another.
        UIEventListener.Get(btnBack).onClick = OnClick_btnBack;
    }
    private void OnClick_btnBack(GameObject go)
    {
        GameUIControl.Instance.DeletePanel(gameObject);
        // Passing false hides the money panel along with the shop.
        Panel_Money.Instance.Show(false);
    }
    private void OnClick_BuyUI(GameObject go)
    {
        // Activates the purchase dialog object.
        Obj_BuyUI.SetActive(true);
    }
    private void OnClick_CancelPurcharse(GameObject go)
    {

    }
    private void OnClick_ConfirmPurcharse(GameObject go)
    {
    }
} 
