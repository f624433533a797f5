/*
 * Confirmation popup for one exchange. OpenPanel copies a Data record into the widgets, rebinds
 * cancel and accept, shows the root object and resets the description scroll view. Accept runs the
 * stored callback without closing the popup, while cancel clears the callback and hides the popup.
 */
using UnityEngine;
using System;

public class UIFruitExchangeTips : UISingleton<UIFruitExchangeTips>
{
    /// <summary>
    /// Values a caller fills in before OpenPanel; payType is a sprite name, and onAccept runs when
    /// accept is pressed.
    /// </summary>
    public class Data
    {
        public string icon;
        public int numGet;
        public string title;
        public string desc;
        public string payType;
        public int pay;
        public int numHas;
        public Action onAccept;
    }

    [SerializeField]
    GameObject btnCancel;
    [SerializeField]
    GameObject btnAccept;
    [SerializeField]
    UILabel labNumGet;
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
    [SerializeField]
    UILabel labNumHas;

    Action onAccept;

    public void OpenPanel(Data info)
    {
        onAccept = info.onAccept;
        // Only amounts above 1 are shown.
        labNumGet.text = info.numGet > 1 ? info.numGet.ToString() : string.Empty;
        spIcon.spriteName = info.icon;
        labTitle.text = Localization.Get("k8270") + ":" + info.title;//物品名
        labDesc.text = "[b]" + Localization.Get("k8268") + "[/b]\n" + info.desc;//物品描述
        spPayType.spriteName = info.payType;
        labPay.text = "x  " + info.pay.ToString();
        labNumHas.text = info.numHas.ToString();
        // The handlers are assigned with =, so each OpenPanel call replaces the earlier ones
        // instead of adding more.
        UIEventListener.Get(btnCancel).onClick = (go) => 
        {
            onAccept = null;
            //关闭ui
            root.SetActive(false);
        };
        UIEventListener.Get(btnAccept).onClick = (go) => 
        {
            LogicHelper.ExcuteCB(onAccept);
        };
        root.SetActive(true);
        // To reset the bgArea and the scroll-view (内容中点/y)
        labDesc.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
    }
}
