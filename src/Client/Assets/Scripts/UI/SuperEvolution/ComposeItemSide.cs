/*
 * Shows one recipe ingredient as its owned and needed amounts and exposes isFull for whether
 * enough is owned. Clicking it shows the item's icon, description and name in UISECompose.
 */
using DG.Tweening;
using UnityEngine;
/// <summary>
/// 合成窗口的合成道具
/// </summary>
public class ComposeItemSide : MonoBehaviour
{
    [SerializeField]
    private UISprite itemSprite;
    [SerializeField]
    private UILabel itemName;
    [SerializeField]
    private UILabel itemNum;

    [HideInInspector]
    public Item item;
    private int needNum;
    public bool isFull = false;
    

    public void SetData(int itemID , int _needNum)
    {
        item = MonoSingleton<ItemMgr>.Instance.GetItem(itemID);
        needNum = _needNum;
        // An unknown item counts as satisfied: its cell is hidden and no click handler is
        // attached.
        if (item == null)
        {
            isFull = true;
            gameObject.SetActive(false);
            return;
        }
        RefreshData();
        UIEventListener.Get(itemSprite.gameObject).onClick = ClickSelf;
    }

    public void RefreshData()
    {
        if (item == null)
        {
            isFull = true;
            gameObject.SetActive(false);
            return;
        }

        itemSprite.spriteName = item.database.icon;
        itemName.text = item.GetName();
        int _num = DataManager.I.currData.GetItemAmount(item.database.hashId,false);
        itemNum.text = string.Format("{0}/{1}", _num, needNum);
        // For example, 3 owned and 5 needed shows "3/5" with isFull false; isFull changes only
        // when RefreshData runs again.
        isFull = _num >= needNum;
    }

    void ClickSelf(GameObject go)
    {
        UISingleton<UISECompose>.Instance.SetMainItem2(true, item.database.icon, item.GetDesc());
        UISingleton<UISECompose>.Instance.SetCurItemName(item.GetName());
    }

    private void OnDestroy()
    {
        item = null;
    }
}
