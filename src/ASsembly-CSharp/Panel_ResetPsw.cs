/*
 * Runs a password reset form with email, new password, confirmation and verification code fields.
 * Each field checks its input when it loses focus and stores the result in its own flag, and it
 * hides its warning when it gains focus again. The request-code button needs only a valid email
 * and sends it with the client language through TCPHandler. The reset button needs all four flags
 * and sends the new password, email and code. The back button loads the login panel and deletes
 * this one once that panel is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Panel_ResetPsw : UISingleton<Panel_ResetPsw>
{
    [SerializeField]
    private GameObject btnRequestCode;
    [SerializeField]
    private GameObject btnResetPsw;
    [SerializeField]
    private GameObject btnBack;
    [SerializeField]
    private GameObject inputEmail;

    [SerializeField]
    private GameObject InputPsw1;
    [SerializeField]
    private GameObject InputPsw2;
    [SerializeField]
    private GameObject  InputPswCode;


    //警告信息
    [SerializeField]
    private GameObject warn_email;
    [SerializeField]
    private GameObject warm_psw1;
    [SerializeField]
    private GameObject warm_psw2;
    [SerializeField]
    private GameObject warm_psw_code;
    //check them
    bool check_email = false;
    bool check_psw1 = false;
    bool check_psw2 = false;
    bool check_psw_code = false;
    /// <summary>
    /// The first password as read when that field last lost focus; the confirmation check compares
    /// against this copy, not the live field.
    /// </summary>
    string psw1_value;


    private void Start()
    {
        UIEventListener.Get(btnBack).onClick = ClickBtnBack;
        UIEventListener.Get(btnResetPsw).onClick = ClickResetPsw;
        UIEventListener.Get(btnRequestCode).onClick = ClickRequestCode;

        UIEventListener.Get(inputEmail).onSelect = process_email_status1;

        UIEventListener.Get(InputPsw1).onSelect = process_psw_status1;
        UIEventListener.Get(InputPsw2).onSelect = process_psw_status2;
        UIEventListener.Get(InputPswCode).onSelect = process_psw_code_status;

    }
    /// <summary>
    /// 请求验证码
    /// </summary>
    /// <param name="go"></param>
    private void ClickRequestCode(GameObject go) {
        // Returns without a message when OpLimit reports RequestCode as limited; otherwise it
        // sends the email and then the client language, in that order.
        if (check_email)
        {

            if (OpLimit.GetInstance.IsLimit(OpLimit.OpCode.RequestCode))
            {
                return;
            }

            MsgFormart msg = new MsgFormart();
            msg.SetUUID(initClient.GetInstance().GetUUID());
            msg.SetType(PackageFormated.REQUEST);
            msg.SetArea(LoadFormat.RequestCode);
            List<string> list = new List<string>();
            list.Add(inputEmail.GetComponent<UIInput>().value);
            list.Add(initClient.GetInstance().GetClientLanguage());
            msg.SetMessage(list);

           GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));//验证码...
            TCPHandler.GetInstance.SendMessage(msg);
        }
        else {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2122"), null);
        }
    
    }
    /// <summary>
    /// 重设密码
    /// </summary>
    /// <param name="go"></param>
    private void ClickResetPsw(GameObject go)
    {
        //检查邮箱、验证码和新密码
        
        if (check_email && check_psw1 && check_psw2 && check_psw_code)
        {
            // The payload order is password, email, code; the confirmation field is not sent,
            // since check_psw2 already matched it.
            MsgFormart msg = new MsgFormart();
            msg.SetUUID(initClient.GetInstance().GetUUID());
            msg.SetType(PackageFormated.REQUEST);
            msg.SetArea(LoadFormat.ResetPasswd);
            List<string> list = new List<string>();
            list.Add(InputPsw1.GetComponent<UIInput>().value);
            list.Add(inputEmail.GetComponent<UIInput>().value);
            list.Add(InputPswCode.GetComponent<UIInput>().value);
            msg.SetMessage(list);
            GameUIControl.Instance.ShowTips(true, Localization.Get("k2169"));
            TCPHandler.GetInstance.SendMessage(msg);
        }
        else
        {
            Debug.Log("請正確填寫信息");
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k2121"), null);
        }

    }
    /// <summary>
    /// 检查邮箱格式
    /// </summary>
    private void process_email_status1(GameObject raw_obj, bool status)
    {
        if (status)// focus
        {
            warn_email.SetActive(false);
        }
        else//loss focus
        {
            UIInput input_email = this.inputEmail.GetComponent<UIInput>();
            string email = input_email.value;
           
            // Invalid input clears check_email and shows the warning; gaining focus hides the
            // warning but leaves the flag as it was.
            bool email_check = Utils.EmailCheck(email);

            if (!email_check)
            {
                Debug.Log("您输入的邮箱地址不合法");
                warn_email.SetActive(true);
                check_email = false;
            }
            else {
                check_email = true;
            }

        }
       
    }
   
    /// <summary>
    /// 检查密码格式
    /// </summary>
    /// <param name="raw_obj"></param>
    /// <param name="status"></param>
    private void process_psw_status1(GameObject raw_obj, bool status)
    {
        if (status)// focus
        {
            warm_psw1.SetActive(false);
           
        }
        else//loss focus
        {
            UIInput input_psw1 = this.InputPsw1.GetComponent<UIInput>();
             psw1_value = input_psw1.value;
            //处理验证
            //格式为：6位到16位数，数字和字母组合
           
            if (Utils.isNumAndEnch(psw1_value))
            {
                Debug.Log("符合");
                check_psw1 = true;
            }
            else
            {
                Debug.Log("密码长度6位到16位数并且必须是数字和字母组合");
                warm_psw1.SetActive(true);
                check_psw1 = false;
            }
        }
       
    }
    /// <summary>
    /// 检查确认密码格式
    /// </summary>
    /// <param name="raw_obj"></param>
    /// <param name="status"></param>
    private void process_psw_status2(GameObject raw_obj, bool status)
    {
        if (status)// focus
        {
            
            warm_psw2.SetActive(false);
        }
        else//loss focus
        {
            UIInput input_psw2 = this.InputPsw2.GetComponent<UIInput>();
            string psw2 = input_psw2.value;

            // If the first field has not yet lost focus, psw1_value is null and any input fails,
            // e.g. an empty confirmation. Editing the first password later does not recompute this
            // flag.
            if (this.psw1_value != psw2)
            {//两个密码相不相等
                Debug.Log("您输入的两次密码不匹配");
                warm_psw2.SetActive(true);
                check_psw2 = false;
            }
            else
            {
                check_psw2 = true;
            }
        }
       
    }

    private void process_psw_code_status(GameObject raw_obj, bool status)
    {
        if (status)// focus
        {
            warm_psw_code.SetActive(false);
        }
        else//loss focus
        {
            UIInput input_code = this.InputPswCode.GetComponent<UIInput>();
            string value = input_code.value;
            // Both rules have to hold: isNum on the raw value, and exactly 6 characters after
            // Trim; e.g. 123456 passes and 12345 fails.
            bool byNum = Utils.isNum(value);
            int length = value.Trim().Length;
            if (byNum && length == 6) {
                Debug.Log("激活碼符合");
                check_psw_code = true;
                
            }
            else
            {
                Debug.Log("您輸入的激活碼格式不正確");
                check_psw_code = false;
                warm_psw_code.SetActive(true);
            }
        }
        
    }
    private void ClickBtnBack(GameObject go)
    {
        // The login panel is loaded first; this panel is deleted only in the callback.
        GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Login2, (GameObject gu) =>
        {
            GameUIControl.Instance.DeletePanel(gameObject);
        });
    }
}
