/*
 * One row in the auto-pickup list: UpdatePanel copies a record's icon, text and price into the
 * widgets and keeps its hashId, and the buy button sends that id to UIFruitAutoPickUp.ClickBtnBuy.
 */
using UnityEngine;

/// <summary>
/// 自动采摘
/// </summary>
public class UIFruitAutoPickUpItem : MonoBehaviour
{
    [SerializeField]
    GameObject btnBuy;
    [SerializeField]
    UISprite spIcon;
    [SerializeField]
    UILabel labTitle;
    [SerializeField]
    UILabel labDesc;
    [SerializeField]
    UISprite spPayType;
    [SerializeField]
    UILabel labPay;

    public int hashId { get; private set; }

    public void UpdatePanel(AutoPickUpInDB ap)
    {
        hashId = ap.hashId;
        spIcon.spriteName = ap.icon;
        labTitle.text = ap.GetTitle();
        labDesc.text = ap.GetDesc();
        // A gold payment uses the money- (3) sprite and any other payment uses money- (4).
        if (ap.IsPayGold())
        {
            spPayType.spriteName = "money- (3)";
        }
        else
        {
            spPayType.spriteName = "money- (4)";
        }
        labPay.text = ap.pay.ToString();
        UIEventListener.Get(btnBuy).onClick = ClickBtnBuy;
    }

    private void ClickBtnBuy(GameObject go)
    {
        UISingleton<UIFruitAutoPickUp>.Instance.ClickBtnBuy(hashId);
    }
}
