/*
 * Routes server responses about giving up save-management rights by area code. Area 1 answers a
 * request to give up the rights, and area 3 answers whether this device may still choose a save.
 * Each answer then branches on the command code. The area 3 branch either shows a localized
 * confirmation box or moves the data panel on to save selection.
 */
using UnityEngine;

/// <summary>
/// 该类主要处理玩家放弃存档管理权限的功能
/// </summary>
public class DiscardDeviceDispatch : MonoBehaviour {

    //-------------------------------------------------DiscardDevice---------------------------------------

    /// <summary>
    /// DiscardDevice模块消息的分发
    /// </summary>
    /// <param name="msgFormart"></param>
    public void dispatch_response(MsgFormart msgFormart) {
        int area = msgFormart.GetArea();

        // Areas other than 1 and 3, including 2, fall through to default and are dropped.
        switch (area)
        {
            case 1: //放弃存档世界管理权限
                DiscardDeviceAddResponse(msgFormart);
                break;
            case 3: //查询是否允许玩家选择存档
                DiscardDeviceSelectResponse(msgFormart);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 请求是否可以选择存档
    /// </summary>
    /// <param name="msgFormart"></param>
    void DiscardDeviceSelectResponse(MsgFormart msgFormart) {
        // Command 3 here means the device was removed from managing the save; any other command
        // lets it continue, so an unexpected code also counts as allowed.
        if (msgFormart.GetCommand() == 3)
        {
            //该设备已经被剔除
            DiscardDeviceSelectSuccess(msgFormart);
        }
        else {
            //没有被剔除
            DiscardDeviceSelectFailed();
        }
    }

    void DiscardDeviceSelectSuccess(MsgFormart msgFormart)
    {
        Debug.LogWarning("該設備已被玩家取消存檔關聯，不能繼續管理存檔！");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2168"),null);
    }

    void DiscardDeviceSelectFailed()
    {
        Debug.Log("説明該設備可以繼續管理存檔");
        UISingleton<Panel_DataOpt>.Instance.Select2GameData();
    }

    /// <summary>
    /// 申请放弃存档管理的权限
    /// </summary>
    /// <param name="msgFormart"></param>
    void DiscardDeviceAddResponse(MsgFormart msgFormart) {
        // Only command 1 counts as success; any other value goes to the failure handler.
        if (msgFormart.GetCommand() == 1)
        {
            DiscardDeviceAddSuccess(msgFormart);
        }
        else { 
            //放弃存档世界管理权限失败
            DiscardDeviceAddFailed();
        }
    }

    /// <summary>
    /// 放弃存档管理权限成功
    /// </summary>
    /// <param name="msgFormart"></param>
    void DiscardDeviceAddSuccess(MsgFormart msgFormart) { 
    
    }

    /// <summary>
    /// 放弃存档管理权限失败
    /// </summary>
    void DiscardDeviceAddFailed() { 
    
    }
}
