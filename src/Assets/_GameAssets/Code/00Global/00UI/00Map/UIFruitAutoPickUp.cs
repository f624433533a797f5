/*
 * Shows the auto-pickup offers. UpdatePanel binds the buttons and fills a UITable with one item
 * per record from FruitLandMgr, reusing existing rows and cloning the prefab for the rest. Start
 * refreshes the remaining-time label every second, and each item calls ClickBtnBuy with its id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UIFruitAutoPickUp : UISingleton<UIFruitAutoPickUp>
{
    [SerializeField]
    GameObject btnBack;
    [SerializeField]
    GameObject btnPickUp;
    [SerializeField]
    GameObject prefab;
    [SerializeField]
    UILabel labRemainTime;
    [SerializeField]
    UITable tab;
    [SerializeField]
    UIScrollView sv;

    /// <summary>
    /// Updates the label once a second for as long as the component's coroutines keep running.
    /// </summary>
    IEnumerator Start()
    {
        while (true)
        {
            labRemainTime.text = DataManager.I.currData.GetAutoPickRemainString();
            yield return new WaitForSeconds(1);
        }
    }

    public void UpdatePanel()
    {
        UIEventListener.Get(btnBack).onClick = ClickBtnBack;
        UIEventListener.Get(btnPickUp).onClick = ClickBtnPickUp;

        List<AutoPickUpInDB> apDBs = MonoSingleton<FruitLandMgr>.Instance.GetAllAutoPickUpInDBs();
        List<UIFruitAutoPickUpItem> items = new List<UIFruitAutoPickUpItem>();
        int count = apDBs.Count;

        items.AddRange(tab.transform.GetComponentsInChildren<UIFruitAutoPickUpItem>());
        // The template is switched on while cloning so the clones are created active, then
        // switched back off.
        prefab.SetActive(true);
        while (items.Count < count)
        {
            items.Add(NGUITools.AddChild(tab.gameObject, prefab).GetComponent<UIFruitAutoPickUpItem>());
        }
        prefab.SetActive(false);

        for (int i = 0; i < count; i++)
        {
            items[i].UpdatePanel(apDBs[i]);
        }
        tab.Reposition();
        sv.ResetPosition();
    }

    public void ClickBtnBuy(int id)
    {
        AutoPickUpInDB apDB = MonoSingleton<FruitLandMgr>.Instance.GetAutoPickUpInDB(id);
        // Adds time using the record's type, pay and days, with a null callback.
        FruitLandMgr.AddAutoPickTime(apDB.type, apDB.pay, apDB.days, null);
    }

    void ClickBtnBack(GameObject go)
    {
        UISingleton<Panel_Money>.Instance.Show(false, 0);//隐藏货币
        GameUIControl.Instance.DeletePanel((gameObject));
    }

    private void ClickBtnPickUp(GameObject go)
    {
        FruitLandMgr.TryPickUpFruits();
    }
}
