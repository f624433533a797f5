/*
 * Throttles repeated user operations by storing the last allowed time for each operation as a
 * seconds timestamp in PlayerPrefs. init builds the table of operations with their minimum gaps
 * and tip texts, and clears every stored timestamp. IsLimit then compares the current time with
 * the stored one, either allowing the operation and recording a new time or showing the tip.
 * getDataTime and GetTimeStamp2 share one epoch conversion, so a stored stamp parses back to the
 * same moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One throttle rule: the minimum seconds between runs, the PlayerPrefs key, and the text shown
/// when blocked.
/// </summary>
public class OpLimitBean
{
    public int LimitSeconds;
    public string OpName;
    public string Tips;
}

public class OpLimit : MonoBehaviour
{
    /// <summary>
    /// Each value needs an entry added in init. IsLimit returns false for codes without one.
    /// </summary>
    public enum OpCode
    {
        // 登陸
        Login,
        // 註冊
        Sign,
        // 上傳
        Upload,
        // 下載
        Download,
        // 發送嗎
        RequestCode  ,
        // 激活
        ActiveUser   ,
        // 查詢數據
        SelectData           
    }
    
    private static OpLimit instance;

    private OpLimit(){
        //不做任何操作。
    }
    
    /// <summary>
    /// The first access creates a GameObject named "OpLimit" carrying the component. Later accesses
    /// reuse it.
    /// </summary>
    public static OpLimit GetInstance{
        get{
            if(instance==null){
                var go = new GameObject();
                go.name = "OpLimit";
                instance = go.AddComponent<OpLimit>();
            }
            return instance;
        }
    }
    
    
    /// <summary>
    /// This stays null until init runs, so IsLimit must not be called before init.
    /// </summary>
    private static Dictionary<OpCode,OpLimitBean> dc = null;
    /// <summary>
    /// Each call builds a fresh dictionary, so repeated calls raise no duplicate-key error. It also
    /// writes empty strings to every key, so the first IsLimit after init always passes.
    /// </summary>
    public void init()
    {
        dc = new Dictionary<OpCode, OpLimitBean>();
        // 登陸
        OpLimitBean login = new OpLimitBean();
        login.LimitSeconds = 10;
        login.OpName = "opLogin";
        login.Tips = Localization.Get("k2162");
        dc.Add(OpCode.Login,login);
        PlayerPrefs.SetString(login.OpName,String.Empty);
        
        // 註冊
        OpLimitBean sign = new OpLimitBean();
        sign.LimitSeconds = 60;
        sign.OpName = "opSign";
        sign.Tips = Localization.Get("k2163");
        dc.Add(OpCode.Sign,sign);
        PlayerPrefs.SetString(sign.OpName,String.Empty);
        
        // 上傳
        OpLimitBean upload = new OpLimitBean();
        upload.LimitSeconds = 60;
        upload.OpName = "opUpload";
        upload.Tips = Localization.Get("k2164");
        dc.Add(OpCode.Upload,upload);
        PlayerPrefs.SetString(upload.OpName,String.Empty);
        
        // 下載
        OpLimitBean download = new OpLimitBean();
        download.LimitSeconds = 60;
        download.OpName = "opDownload";
        download.Tips = Localization.Get("k2165");
        dc.Add(OpCode.Download,download);
        PlayerPrefs.SetString(download.OpName,String.Empty);
        
        // 發送嗎
        OpLimitBean RequestCode = new OpLimitBean();
        RequestCode.LimitSeconds = 40;
        RequestCode.OpName = "opRequestCode";
        RequestCode.Tips = Localization.Get("k2161");
        dc.Add(OpCode.RequestCode,RequestCode);
        PlayerPrefs.SetString(RequestCode.OpName,String.Empty);
        
        // 激活
        OpLimitBean ActiveUser = new OpLimitBean();
        ActiveUser.LimitSeconds = 60;
        ActiveUser.OpName = "opActiveUser";
        ActiveUser.Tips = Localization.Get("k2166");
        dc.Add(OpCode.ActiveUser,ActiveUser);
        PlayerPrefs.SetString(ActiveUser.OpName,String.Empty);
        
        // 查詢數據
        OpLimitBean SelectData = new OpLimitBean();
        SelectData.LimitSeconds = 5;
        SelectData.OpName = "opSelectData";
        SelectData.Tips = Localization.Get("k2167");
        dc.Add(OpCode.SelectData,SelectData);
        PlayerPrefs.SetString(SelectData.OpName,String.Empty);

    }


    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Example for Login with a 10-second limit: stored stamp 100 and now 105 gives a gap of 5, so
    /// the tip shows, true is returned and the stamp is kept. At 112 the gap is 12, so the stamp
    /// becomes 112 and false is returned. An allowed call always refreshes the stamp.
    /// </summary>
    public bool IsLimit(OpCode code)
    {
        if(dc.ContainsKey(code))
        {
            var opLimitBean = dc[code];
            var opName = opLimitBean.OpName;
            var lastTimeString = PlayerPrefs.GetString(opName);
            if (lastTimeString!=String.Empty)
            {
                int DiffSeconds = DateDiffSeconds(getDataTime(lastTimeString),DateTime.Now);
                Debug.Log("DiffSeconds="+DiffSeconds);
                if (DiffSeconds >= opLimitBean.LimitSeconds)
                {
                    PlayerPrefs.SetString(opName,GetTimeStamp2());
                    return false;
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(opLimitBean.Tips,null);
                    return true;
                }
            }
            else
            {
                PlayerPrefs.SetString(opName,GetTimeStamp2());
                return false;
            }
        }
        else 
        {
            Debug.Log("no this key");
            return false;
        }
    }

    /// <summary>
    /// long.Parse throws on a non-numeric value. Only strings from GetTimeStamp2 are stored under
    /// these keys.
    /// </summary>
    public DateTime getDataTime(string temp_unixTimeStamp)
    {
        #region //獲得轉換後的時間  Convert  Date
        long temp_TimeStamp = long.Parse(temp_unixTimeStamp);
        DateTime DateTime_TimeZone = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        DateTime DateTime_Now = DateTime_TimeZone.AddSeconds(temp_TimeStamp);
        return DateTime_Now;
        #endregion
    }
    public string GetTimeStamp2()
    {
        // The seconds are truncated toward zero by the cast, so 125.9 becomes 125.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));    //注意此處時區
        long timeStamp = (long)(DateTime.Now - dtStart).TotalSeconds;//直接timeStamp有問題，精確度不足(會變為10位數)
        return timeStamp.ToString();
    }
    public string GetTimeStamp1()
    {
        // This version uses UtcNow and rounds through Convert.ToInt64. Its values can differ from
        // GetTimeStamp2 by the local offset, so they should not be fed to getDataTime.
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);//注意此處是Utcnow，注意此處時區
        return Convert.ToInt64(ts.TotalSeconds).ToString(); //直接timeStamp有問題，精確度不足
    }

    /// <summary> 
    /// 計算兩個日期相差多少秒 
    /// 返回類型：相差的秒數 
    /// </summary> 
    private int DateDiffSeconds(DateTime DateTime1, DateTime DateTime2)
    {
        //建立兩個TimeSpan物件，指是日期間長度 
        TimeSpan dt1 = new TimeSpan(DateTime1.Ticks);
        // Duration makes the result non-negative whatever the argument order.
        TimeSpan dt2 = new TimeSpan(DateTime2.Ticks);

        //返回兩個日期相減后得到的新的日期間長 
        TimeSpan diff = dt1.Subtract(dt2).Duration();

        // TotalMinutes truncated, times 60, plus the Seconds part gives whole seconds. Example: 2
        // min 5.7 s gives 2*60+5=125.
        int Minutes = (int)diff.TotalMinutes;
        int Seconds = diff.Seconds;

        int ret = Minutes * 60 + Seconds;

        return ret;

    }

    /// <summary> 
    /// 計算兩個日期相差的時間 
    /// 返回類型：天、小时、分钟、秒組成的字符串 
    /// </summary> 
    private string DateDiff(DateTime DateTime1, DateTime DateTime2)
    {
        // Builds a days, hours, minutes and seconds string from the absolute difference.
        // Milliseconds are dropped.
        string dateDiff = null;
        TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
        TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
        TimeSpan ts = ts1.Subtract(ts2).Duration();
        dateDiff = ts.Days.ToString() + "天" + ts.Hours.ToString() + "小时" + ts.Minutes.ToString() + "分钟" + ts.Seconds.ToString() + "秒";
        return dateDiff;

    }
}
