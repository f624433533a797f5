/*
 * One exchange row: UpdatePanel shows the first output item's icon, name, description and amount,
 * and the price as gold or as the first input item. It keeps hashId so the buy button can pass it
 * to UIFruitExchange.ClickBtnBuy.
 */
using UnityEngine;

public class UIFruitExchangeItem : MonoBehaviour
{
    [SerializeField]
    UISprite spIcon;
    [SerializeField]
    UILabel labNum;
    [SerializeField]
    UILabel labTitle;
    [SerializeField]
    UILabel labDesc;
    [SerializeField]
    UISprite spPayTypeIcon;
    [SerializeField]
    UILabel labPay;
    [SerializeField]
    GameObject btnBuy;
    public int hashId { get; private set; }

    public void UpdatePanel(Exchange exchange)
    {
        hashId = exchange.hashId;
        Item output = MonoSingleton<ItemMgr>.Instance.GetItem(exchange.output.itemIds[0]);
        // A missing output item logs a warning and returns before the click handler is bound, so
        // the row keeps whatever it showed before.
        if (output == null)
        {
            Debug.LogWarning("[Error] 沒有這個物品？物品Id = " + exchange.output.itemIds[0]);
            return;
        }
        spIcon.spriteName = output.database.icon;
        // Amounts below 2 show no number: 1 is blank and 3 shows "3".
        if (exchange.output.itemAmounts[0] < 2)
        {
            labNum.text = string.Empty;
        }
        else
        {
            labNum.text = exchange.output.itemAmounts[0].ToString();
        }
        labTitle.text = output.GetName();
        labDesc.text = output.GetDesc();
        if (exchange.input.gold > 0)
        {
            spPayTypeIcon.spriteName = "money- (3)";
            labPay.text =Localization.Get("k8261") + exchange.input.gold;
        }
        else
        {
            // A missing input item leaves the pay icon unchanged, but the amount text is still
            // set.
            Item input = MonoSingleton<ItemMgr>.Instance.GetItem(exchange.input.itemIds[0]);
            if (input == null)
            {
                Debug.LogWarning("[Error] 沒有這個物品？物品Id = " + exchange.input.itemIds[0]);
            }
            else
            {
                spPayTypeIcon.spriteName = input.database.icon;
            }
            labPay.text = Localization.Get("k8261") + exchange.input.itemAmounts[0];
        }
        UIEventListener.Get(btnBuy).onClick = ClickBtnBuy;
    }

    void ClickBtnBuy(GameObject go)
    {
        UISingleton<UIFruitExchange>.Instance.ClickBtnBuy(hashId);
    }
}
