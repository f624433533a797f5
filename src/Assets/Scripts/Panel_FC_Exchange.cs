/*
 * Shows a list of exchange offers, each made from a prefab under a UITable, and marks which ones
 * the player's coin balances can pay for. Show2 reads the exchange list from ExchangeFightDataMgr,
 * creates one element per entry, then calls ChangeShowAmount to refresh both coin labels and each
 * element's color. The panel holds itself in a static Instance from Awake until Close, which also
 * hides the money panel and deletes this panel's object.
 */
using UnityEngine;
using System.Collections.Generic;


public class Panel_FC_Exchange : MonoBehaviour
{
    #region member
    /// <summary>
    /// Set in Awake and cleared in Close, so it refers to this panel only while the panel is open.
    /// </summary>
    public static Panel_FC_Exchange Instance { get; private set; }
    [SerializeField]
    public GameObject root;
    [SerializeField]
    UILabel lab_Amount;
    [SerializeField]
    UILabel lab_Amount2;
    [SerializeField]
    GameObject prefabs;
    [SerializeField]
    GameObject btn_Return;
    [SerializeField]
    UITable table;
    /// <summary>
    /// Filled in the same order as the exchange list, so index i in both lists refers to the same
    /// offer.
    /// </summary>
    List<FC_Exchange_Element> list_Exchange = new List<FC_Exchange_Element>();
    public const int ST_Item = 3101;
    #endregion

    #region Method

    private void Awake()
    {
        Instance = this;

        UIEventListener.Get(btn_Return).onClick = (go) =>
      {
          Close();
      };
    }

    public void Show2()
    {
        List<Exchangedata> list_Exdata = MonoSingleton<ExchangeFightDataMgr>.Instance.GetExchangeList();

        for (int i = 0; i < list_Exdata.Count; i++)
        {
            FC_Exchange_Element e = NGUITools.AddChild(table.gameObject, prefabs).GetComponent<FC_Exchange_Element>();
            lab_Amount.text = "[b]" + DataManager.I.currData.GetItemAmount((int)ItemSpecial.FC_ExchangeCoin, false);
            lab_Amount2.text = "[b]" + DataManager.I.currData.GetItemAmount((int)ItemSpecial.WL_ExchangeCoin, false);
            e.SetTexture(MonoSingleton<MissionManager>.Instance.GetAward(list_Exdata[i].exchangeItemId).icon);
            list_Exchange.Add(e);
            e.SetInfomation(list_Exdata[i].exchangeItemId, list_Exdata[i].exchangeItemNum, list_Exdata[i].NeedItemNum);
        }
        table.Reposition();
        ChangeShowAmount();
    }

    public void ChangeShowAmount()
    {
        int myamount = DataManager.I.currData.GetItemAmount((int)ItemSpecial.FC_ExchangeCoin, false);
        int myamount2 = DataManager.I.currData.GetItemAmount((int)ItemSpecial.WL_ExchangeCoin, false);
        List<Exchangedata> list_Exdata = MonoSingleton<ExchangeFightDataMgr>.Instance.GetExchangeList();
        lab_Amount.text = "[b]" + myamount;
        lab_Amount2.text = "[b]" + myamount2;
        // Reads the exchange entry at each element's index, so both lists must stay in the same
        // order.
        for (int j = list_Exchange.Count, i = 0; i < j; i++)
        {
            // These two item ids are paid with the WL coin balance, and every other offer uses the
            // FC coin balance.
            if (list_Exdata[i].exchangeItemId == (int)ItemSpecial.WL_Card || list_Exdata[i].exchangeItemId == (int)ItemSpecial.WL_Kalos_CHAMPION)
            {
                // For example, an offer needing 50 with 30 held gets SetColor(false), and with 50
                // or more held it gets SetColor(true).
                if (list_Exchange[i].NeedAmount > myamount2)
                {
                    list_Exchange[i].SetColor(false);
                }
                else
                {
                    list_Exchange[i].SetColor(true);
                }
            } else
            {
                if (list_Exchange[i].NeedAmount > myamount)
                {
                    list_Exchange[i].SetColor(false);
                }
                else
                {
                    list_Exchange[i].SetColor(true);
                }
            }
        }

    }

    void Close()
    {
        // Cleared first so Instance no longer points at a panel that is being deleted.
        Instance = null;
        UISingleton<Panel_Money>.Instance.Show(false);
        GameUIControl.Instance.DeletePanel(gameObject);
    }

    //清理沒使用到資料
    private void OnDestroy()
    {
        System.GC.Collect();
    }

    #endregion
}
