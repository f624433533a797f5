/*
 * Handles server replies about the cloud purchase record and keeps the purchase state in one
 * static flag. dispatch_response sends area 1 to the add flow and area 3 to the query flow. Each
 * flow treats a command equal to its area as success and updates Panel_DataOpt's purchase status.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ItemPurchaseDispatcher : MonoBehaviour
{
    /// <summary>
    /// This static flag is shared across the program. It is written by the query handlers only; add
    /// success updates the UI directly.
    /// </summary>
    public static bool purchased { get; set; }
    private void Start()
    {
        
    }
    
    public void dispatch_response(MsgFormart msgFormart){
        switch (msgFormart.GetArea()) {
            case 1:
                ItemPurchaseAddResponse(msgFormart);
                break;
            case 3:
                ItemPurchaseSelectResponse(msgFormart);
                break;
            default:
                break;
        }
    }

    //ItemPurchaseSelect 充值請求查詢
    private void ItemPurchaseSelectResponse(MsgFormart msgFormart)
    {
        if(msgFormart.GetCommand() == 3)
        {
            ItemPurchaseSelectSuccess(msgFormart);
        }
        else
        {
            ItemPurchaseSelectFailed();
        }
    }

    /// <summary>
    /// message[1] must match the client's game id. If it does not, both the flag and the UI stay
    /// unchanged.
    /// </summary>
    private void ItemPurchaseSelectSuccess(MsgFormart msgFormart)
    {
        List<string> message = msgFormart.GetMessage();
        string responseUserName = message[1];
        if (responseUserName == initClient.GetInstance().GetGameID())
        {
            purchased = true;
            UISingleton<Panel_DataOpt>.Instance.UpdatePurchaseUIStatus(purchased);
        }
    }

    private void ItemPurchaseSelectFailed()
    {
        Debug.LogWarning("充值記錄查詢失敗或沒查詢到任何數據");
        purchased = false;
        UISingleton<Panel_DataOpt>.Instance.UpdatePurchaseUIStatus(purchased);
    }
    
    private void ItemPurchaseAddResponse(MsgFormart msgFormart)
    {
        int command = msgFormart.GetCommand();
        if(command == 1)
        {
            ItemPurchaseAddSuccess(msgFormart);
        }
        else
        {
            ItemPurchaseAddFailed();
        }
    }

    private void ItemPurchaseAddSuccess(MsgFormart msgFormart)
    {
	    // The CloudKey file is removed here. GameDataDispatch reads that file when a data query
	    // fails, so afterwards that path calls SelectItemPurchase.
	    var CloudKeyPath = Paths.savePath + "Save/User/" + "CloudKey.unity3d";
	    if (File.Exists(CloudKeyPath))
	    {
		    File.Delete(CloudKeyPath);
	    }
	    UISingleton<Panel_DataOpt>.Instance.UpdatePurchaseUIStatus(true);
        Debug.Log("雲服務器功能已激活");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2152"),null);
        
    		    
    }

    /// <summary>
    /// Confirming the k2153 box quits the application.
    /// </summary>
    private void ItemPurchaseAddFailed()
    {
        Debug.Log("雲服務器功能激活失敗！請重啓游戲激活,");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2153"),() =>
        {
	        Application.Quit();
        });
    }
}
