/*
 * Handles server replies for account flows: login, signup, activation, password reset code,
 * password update and device binding. dispatch_response chooses a handler by area, and each
 * handler branches on the command code. Success paths swap UI panels through GameUIControl after a
 * confirmation box. Login also fills the static UserID and UserName, sets GlobeKEY keys and saves
 * the account file.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

public class UserDispatch : MonoBehaviour
{

    /// <summary>
    /// These are set only by LoginSuccess. GameDataDispatch compares against UserName when checking
    /// query replies.
    /// </summary>
    public static string UserID { get; protected set; }
    public static string UserName { get; protected set; }
    private void Start()
    {
        
    }
    
    /// <summary>
    /// Area numbers are routed in the order given here. Unknown areas are ignored.
    /// </summary>
    public void dispatch_response(MsgFormart msgFormart){
        switch (msgFormart.GetArea()) {
            case 1:
                UserLoginResponse(msgFormart);
                break;
            case 3:
                UserAddResponse   (msgFormart);
                break;
            case 9:
                UserForgotPswUpdateResponse(msgFormart);
                break;
            case 7:
                UserActiveUpdateResponse(msgFormart);
                break;
            case 11:
                UserUpdateResetPswCodeResponse(msgFormart);
                break;
            case 13:
                UserUpdateDeviceResponse(msgFormart);
                break;
            default:
                break;
        }
    }

    //user Response Method
    
    private void UserLoginResponse(MsgFormart msg)
    {
        // The message layout used is: [0] user id, [2] password, [3] account, [4] activation
        // status, [6] and [7] key strings. int.Parse throws if [4] is not numeric. Any status
        // other than 1 sends the user to the activation panel.
        if(msg.GetCommand()==10)//10登錄成功
        {
            List<string> message = msg.GetMessage();
            int status = int.Parse(message[4]);
            if(status==1){//激活
                LoginSuccess(msg);  
            }else{//未激活
                Debug.Log("提示用戶激活后再登錄");
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2110"),() =>
                {
                  GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_ActiveUser, (gu) =>
                  {
                      Debug.Log("ActiveUser");
                      GameUIControl.Instance.DeletePanel(UISingleton<Panel_Login2>.Instance.gameObject);
                  });
                });
            }
            // The account is saved on every command-10 reply, including when the account is not
            // yet activated, because this code sits outside the status branch.
            UserAccount userAccount = new UserAccount();
            userAccount.account = message[3];
            userAccount.psw = message[2];
            var ua = Paths.savePath + "Save/User/" + "UserAccount.unity3d";
            SaveOrLoad.Save2(ua, userAccount,initClient.GetInstance().GetZipEncryptCode(), initClient.GetInstance().GetZipEncryptCode());
            
        }else if(msg.GetCommand() == 3){//重複登錄
            Debug.Log("提示用戶不能重複登錄");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2111"),null);
        }else{
            Debug.Log("提示用戶登錄失敗,用戶名或密碼不對!");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2112"),null);
        }
    }

    /// <summary>
    /// The login panel is removed first. init runs before the two keys are assigned, and
    /// isOpenCloud is set before Panel_DataOpt loads. OnOpen then runs in the load callback, once
    /// the panel exists.
    /// </summary>
    private void LoginSuccess(MsgFormart msg)
    {
        GameUIControl.Instance.DeletePanel(UISingleton<Panel_Login2>.Instance.gameObject);
        
        List<string> message = msg.GetMessage();
        UserID = message[0];
        UserName = message[3];
        GlobeKEY.GetInstance.init();
        GlobeKEY.GetInstance.encrypt_key = message[6];
        GlobeKEY.GetInstance.encrypt_value = message[7];
        Panel_SaveOrLoad.isOpenCloud = true;
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_DataOpt, (gu) =>
        {
            UISingleton<Panel_DataOpt>.Instance.OnOpen();
        });
    }
    
    /// <summary>
    /// Only command 4 counts as signup success. Every other command shows k2113.
    /// </summary>
    private void UserAddResponse(MsgFormart msg)
    {
	    if(msg.GetCommand()==4)
	    {
		    SignupSuccess();
	    }else{
		    SignFailed();
	    }
    }

    /// <summary>
    /// The activation panel is loaded only after the user confirms the box. The signup panel is
    /// deleted inside that load callback.
    /// </summary>
    private void SignupSuccess()
    {
        Debug.Log("注册成功，弹提示框，提示用户到邮箱中查看激活码确认激活后登录游戏");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2120"),() =>
        {
            GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_ActiveUser, (gu) =>
            {
                Debug.Log("ActiveUser");
                GameUIControl.Instance.DeletePanel(UISingleton<Panel_Signup>.Instance.gameObject);
            });
            
        });
    }

    private void SignFailed()
    {
        Debug.LogWarning("注冊失敗，弹提示框，提示用户是否是此賬號已經注冊");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2113"),null);
    }

    private void UserActiveUpdateResponse(MsgFormart msg)
    {
        // For this area, success is command 7.
        if(msg.GetCommand()==7){
            ActiveSuccess();
        }else{
            Debug.LogWarning("激活失敗，弹提示框，提示用户重試");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2114"),null);
        }
    }

    private void ActiveSuccess()
    {
        Debug.Log("激活成功，弹提示框，提示用户到登錄界面登录游戏");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2119"),() =>
        {
          GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Login2, (gu) =>
          {
              Debug.Log("Login2");
              GameUIControl.Instance.DeletePanel(UISingleton<Panel_ActiveUser>.Instance.gameObject);
          });
          
            
        });
    }

    // 請求重置密碼驗證碼成功失敗回應
    private void UserUpdateResetPswCodeResponse(MsgFormart msg)
    {
        // The reset-code, password-update and device-binding replies all use command 7 as success.
        if(msg.GetCommand()==7){
            UserUpdateResetPswCodeSuccess(msg);
        }else{
            UserUpdateResetPswCodeFailed();
        }
    }

    private void UserUpdateResetPswCodeSuccess(MsgFormart msg)
    {
        Debug.Log("請求驗證碼成功!請到郵箱中查詢驗證碼");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2115"),null);
    }
    private void UserUpdateResetPswCodeFailed()
    {
        Debug.LogWarning("請求驗證碼失敗,請檢查郵箱信息或稍後重試");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2116"),null);
    }
    
    // 忘記密碼更新功能成功失敗回應 
    private void UserForgotPswUpdateResponse(MsgFormart msg)
    {
        if(msg.GetCommand()==7){
            UserForgotPswUpdateSuccess(msg);
        }else{
            UserForgotPswUpdateFailed(msg);
        }
    }

    /// <summary>
    /// After confirmation, the login panel is loaded. The reset panel is deleted only once that
    /// load completes.
    /// </summary>
    private void UserForgotPswUpdateSuccess(MsgFormart msg)
    {
        Debug.Log("密碼更新成功!");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2118"),() =>
        {
            
          GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Login2, (gu) =>
          {
              Debug.Log("Login2");
              GameUIControl.Instance.DeletePanel(UISingleton<Panel_ResetPsw>.Instance.gameObject);
          });
        });
    }
    private void UserForgotPswUpdateFailed(MsgFormart msg)
    {
        Debug.LogWarning("密碼更新失敗!");
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2117"),null);
    }
    
    // 用户设备綁定成功失敗回应
    private void UserUpdateDeviceResponse(MsgFormart msg)
    {
        if(msg.GetCommand()==7){
            UserUpdateDeviceSuccess(msg);
        }else{
            UserUpdateDeviceFailed(msg);
        }
    }

    /// <summary>
    /// Binding success and failure only log. They change no state or UI.
    /// </summary>
    private void UserUpdateDeviceSuccess(MsgFormart msg)
    {
        Debug.Log("設備綁定成功!繼續游戲");
    }
    private void UserUpdateDeviceFailed(MsgFormart msg)
    {
        Debug.LogWarning("設備綁定失敗!請稍後重試");
    }
}
