/*
 * Routes server replies about saved game data to handlers, which update the Panel_DataOpt UI, show
 * confirmation boxes and read or write the DeviceKey and CloudKey files. dispatch_response picks a
 * handler by the message area. Each handler treats a command equal to that area as success and
 * anything else as failure. The static fields are filled by the first query's success and shared
 * with the rest of the program. Several flows call back into Panel_DataOpt to continue an upload,
 * download or purchase step.
 */
using System;
using System.IO;
using UnityEngine;

public class GameDataDispatch : MonoBehaviour
{
    /// <summary>
    /// These are set only when a query with area 3 succeeds. Until then they keep their defaults:
    /// null strings and zero.
    /// </summary>
    public static string game_date_id { get; protected set; }
    public static string gd_device_id { get; protected set; }
    public static int gd_change_limit { get; protected set; }
    
    /// <summary>
    /// Areas other than 1, 3, 5, 7, 9 and 11 are dropped silently.
    /// </summary>
    public void dispatch_response(MsgFormart msgFormart){
        switch (msgFormart.GetArea()) {
		case 3:
			GameDataSelectResponse(msgFormart);
			break;
	        case 9:
		        GameDataSelect2Response(msgFormart);
		        break;
		case 1:
			GameDataAddResponse(msgFormart);
			break;
		case 5:
			GameDataUpdateResponse(msgFormart);
			break;
        case 7:
	        GameDataUpdateDeviceAndLimitResponse(msgFormart);
	        break;
        case 11:
	        GameDataUpdateByTransactionResponse(msgFormart);
	        break;
		default:
			break;
		}
    }
   
    //GameData查詢  GameDataSelect
    private void GameDataSelectResponse(MsgFormart msgFormart)
    {
	    // Success here means command 3, the same number as the area. Every other command counts as
	    // failure, including the case where nothing was found.
	    if (msgFormart.GetCommand() == 3)
		{
			GameDataSelectSuccess(msgFormart);
		}
		else
		{
			GameDataSelectFailed();
		}
    }

    private void GameDataSelect2Response(MsgFormart msgFormart)
    {
	    if (msgFormart.GetCommand() == 9)
	    {
		    GameDataSelect2Success(msgFormart);
	    }
	    else
	    {
		    GameDataSelect2Failed();
	    }
    }
    
    /// <summary>
    /// message[1] must equal UserDispatch.UserName, which login sets. If the names match and
    /// CheckDeviceKeyFile returns true, the panel resumes its pending operation: UploadGoOn when
    /// isUpload is false, DownloadGoOn otherwise. If the name differs, only the k2170 box is shown.
    /// </summary>
    private void GameDataSelect2Success(MsgFormart msgFormart)
    {
	    Debug.Log("存檔數據查詢2成功");
	    var message = msgFormart.GetMessage();
	    var responseUserName = message[1];
	    if (responseUserName.Equals(UserDispatch.UserName))
	    {
		    var IsPanelOpen =UISingleton<Panel_DataOpt>.Instance.CheckDeviceKeyFile();
		    if (IsPanelOpen)
		    {
			    if (!UISingleton<Panel_DataOpt>.Instance.isUpload)
			    {
				    UISingleton<Panel_DataOpt>.Instance.UploadGoOn();
			    }
			    else
			    {
				    UISingleton<Panel_DataOpt>.Instance.DownloadGoOn();
			    }
		    }

	    }
	    else
	    {
		    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2170"),null);
	    }
    }

    /// <summary>
    /// Unlike the success path, a failure resumes only the UploadGoOn branch. When isUpload is
    /// true, nothing continues.
    /// </summary>
    private void GameDataSelect2Failed()
    {
	    Debug.LogWarning("存檔數據查詢2失敗或沒查詢到任何數據");
	    var IsPanelOpen =UISingleton<Panel_DataOpt>.Instance.CheckDeviceKeyFile();
	    if (IsPanelOpen)
	    {
		    if (!UISingleton<Panel_DataOpt>.Instance.isUpload)
		    {
			    UISingleton<Panel_DataOpt>.Instance.UploadGoOn();
		    }
	    }
    }
    /// <summary>
    /// The message layout read here is: [0] record id, [1] the text passed to UpdateUIStatus, [3]
    /// the stored device id, [4] the change count. Int32.Parse throws if [4] is not an integer.
    /// </summary>
    private void GameDataSelectSuccess(MsgFormart msgFormart)
    {
	    Debug.Log("存檔數據查詢成功");
	    var message = msgFormart.GetMessage();
	    game_date_id = message[0];
	    UISingleton<Panel_DataOpt>.Instance.UpdateUIStatus(message[1]);
	    gd_device_id = message[3];
	    gd_change_limit = Int32.Parse(message[4]);
	    // A DeviceKey file is written only when the stored device differs from this one, the
	    // change count is below the client's device limit, and no existing file can be loaded.
	    // Example: limit 3, count 1, different device, no file gives a new file with verification
	    // false. With count 3, nothing is written.
	    if (GlobeKEY.GetInstance.device_key != gd_device_id && gd_change_limit < initClient.GetInstance().GetDeviceLimit())
	    {
		    var DeviceKeyPath = Paths.savePath + "Save/User/" + "DeviceKey.unity3d";
		    DeviceKey deviceKey;
		    if (!SaveOrLoad.Load2(DeviceKeyPath, false, out deviceKey,initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode()))
		    {
			    deviceKey = new DeviceKey();
			    deviceKey.deviceID = gd_device_id;
			    deviceKey.verification = false;
			    SaveOrLoad.Save2(DeviceKeyPath, deviceKey, initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode());
		    }
	    }
	    // This runs on every success, whether or not a DeviceKey file was written.
	    UISingleton<Panel_DataOpt>.Instance.UpdatePurchaseUIStatus(true);
    }
    /// <summary>
    /// There are three outcomes. With no CloudKey file, SelectItemPurchase runs. A file that loads
    /// and matches device_key triggers AddItemPurchase. A file that fails to load or belongs to
    /// another device leads to no action.
    /// </summary>
    private void GameDataSelectFailed()
    {
	    Debug.LogWarning("存檔數據查詢失敗或沒查詢到任何數據");
	    var CloudKeyPath = Paths.savePath + "Save/User/" + "CloudKey.unity3d";
	    if (File.Exists(CloudKeyPath))
	    {
		    CloudKey cloudkey;
		    if (SaveOrLoad.Load2(CloudKeyPath,false, out cloudkey,initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode()))
		    {
			    if (cloudkey.deviceID == GlobeKEY.GetInstance.device_key)
			    {
				    UISingleton<Panel_DataOpt>.Instance.AddItemPurchase();
			    }
		    }
	    }
	    else
	    {
		    UISingleton<Panel_DataOpt>.Instance.SelectItemPurchase();
	    }
	    
    }
    // GameData添加成功失敗  GameDataAdd
    private void GameDataAddResponse(MsgFormart msgFormart)
    {
	    if (msgFormart.GetCommand() == 1)
	    {
		    GameDataAddSuccess(msgFormart);
	    }
	    else{
		    GameDataAddFailed();
	    }
    }
    /// <summary>
    /// Add and update success share the same box text and clear the status text with an empty
    /// string.
    /// </summary>
    private void GameDataAddSuccess(MsgFormart msgFormart)
    {
	    Debug.Log("存檔數據添加成功");
	    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2134"),null);
	    //更新文本
	    UISingleton<Panel_DataOpt>.Instance.UpdateUIStatus("");
    }
    private void GameDataAddFailed()
    {
	    Debug.LogWarning("存檔數據添加失敗");
	    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2135"),null);
    }
    // GameData更新成功失敗  GameDataUpdate
    private void GameDataUpdateResponse(MsgFormart msgFormart)
    {
	    if (msgFormart.GetCommand() == 5)
	    {
		    GameDataUpdateSuccess(msgFormart);
	    }
	    else
	    {
		    GameDataUpdateFailed();
	    }
    }
    private void GameDataUpdateSuccess(MsgFormart msgFormart)
    {
	    Debug.Log("存檔數據更新成功");
	    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2134"),null);
	    //更新文本
	    UISingleton<Panel_DataOpt>.Instance.UpdateUIStatus("");
    }
    private void GameDataUpdateFailed()
    {
	    Debug.LogWarning("存檔數據更新失敗");
	    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2135"),null);
    }
    
    // GameData設備id 添加成功失敗  GameDataUpdateByTransaction
    private void GameDataUpdateByTransactionResponse(MsgFormart msgFormart)
    {
	    if (msgFormart.GetCommand() == 11)
	    {
		    GameDataUpdateByTransactionSuccess(msgFormart);
	    }
	    else
	    {
		    GameDataUpdateByTransactionFailed();
	    }
    }
    /// <summary>
    /// verification is set to true only if the DeviceKey file loads. The confirmation box then
    /// quits the application in either case.
    /// </summary>
    private void GameDataUpdateByTransactionSuccess(MsgFormart msgFormart)
    {
			var DeviceKeyPath = Paths.savePath + "Save/User/" + "DeviceKey.unity3d";
			DeviceKey deviceKey;
			if (SaveOrLoad.Load2(DeviceKeyPath,false, out deviceKey,initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode()))
			{
				deviceKey.verification = true;
				SaveOrLoad.Save2(DeviceKeyPath, deviceKey,initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode());
			}
			Debug.Log("存檔設備更新成功");
			UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2145"),() =>
			{
				Application.Quit();
			});
    }
    /// <summary>
    /// Failure also ends with Application.Quit once the box is confirmed.
    /// </summary>
    private void GameDataUpdateByTransactionFailed()
    {
	    Debug.LogWarning("存檔設備更新失敗");
	    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2146"),() =>
	    {
		    Application.Quit();
	    });
    }
    
    // GameData設備id和兌換次數 更新成功失敗  GameDataUpdateDeviceAndLimit
    private void GameDataUpdateDeviceAndLimitResponse(MsgFormart msgFormart)
    {
	    if (msgFormart.GetCommand() == 7)
	    {
		    GameDataUpdateDeviceAndLimitSuccess(msgFormart);
	    }
	    else
	    {
		    GameDataUpdateDeviceAndLimitFailed();
	    }
    }
    private void GameDataUpdateDeviceAndLimitSuccess(MsgFormart msgFormart)
    {
    }
    /// <summary>
    /// This only logs. No UI is shown for this failure.
    /// </summary>
    private void GameDataUpdateDeviceAndLimitFailed()
    {
	    Debug.LogWarning("存檔設備更新失敗");
    }
}
