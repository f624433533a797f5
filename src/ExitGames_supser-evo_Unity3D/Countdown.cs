/*
 * Runs a once-per-second countdown shown on a label, from a remaining-seconds value built out of a
 * network timestamp and a fixed target date. Start hides the bg2 panel and calls CDTime. CDTime,
 * when the device is online, shows a waiting text and requests the timestamp; the callback goes
 * through GetURL1 to GetURL3, which sets totalSeconds. Update then counts down. The static isNet,
 * setBtn, openBg2 and Panel_Mall.openbg are shared with other panels, and setClickItem is sent to
 * this object to refresh item clicks.
 */
using UnityEngine;
using System;

public class Countdown : MonoBehaviour
{
    [SerializeField]
    UILabel timeLbel;
    [SerializeField]
    UILabel NetLbel;

    /// <summary>
    /// Remaining seconds. It stays 0 until the timestamp callback sets it, and Update only ticks
    /// while it is above 0.
    /// </summary>
    int totalSeconds;
    /// <summary>
    /// Seconds gathered since the last tick.
    /// </summary>
    float time = 0;
    int hours, min, seconds, days;
    public static bool isNet;
    public static bool setBtn;
    string netTimeStr = string.Empty;

    void Awake()
    {
        time = 0;
    }

    void Start()
    {
        openBg2 = false;
        transform.Find("root/bgPanel/bg2").gameObject.SetActive(false);
        CDTime();
    }

    void Update()
    {
        if (totalSeconds > 0)
        {
            time += Time.deltaTime;
        }
        // time is reset to 0 after each tick, so this loop runs at most once per frame and drops
        // any leftover fraction of a second.
        while (totalSeconds > 0 && time > 1.0f)
        {
            if (Panel_Mall.openbg)
            {
                setBtn = true;
                transform.SendMessage("setClickItem");
                NetLbel.gameObject.SetActive(false);
                timeLbel.gameObject.SetActive(true);
            }

            totalSeconds--;
            // For example, 90061 seconds gives hours 25, min 1501 - 1500 = 1, seconds 1, days 1,
            // and the label shows 25 - 1*24 = 1 hour.
            hours = totalSeconds / 3600;
            min = totalSeconds / 60 - hours * 60;
            seconds = totalSeconds % 60;
            days = hours / 24;
            timeLbel.text = string.Format("[000000]" + Localization.Get("k900040") + "[-]" + Localization.Get("k900041"), days, hours - days * 24, min, seconds);
            time = 0;
            // The end check runs while totalSeconds is still 1, so the bg2 panel opens one tick
            // before the count would reach 0.
            if (totalSeconds <= 1)
            {
                if (Panel_Mall.openbg)
                {
                    timeLbel.gameObject.SetActive(false);
                    transform.Find("root/bgPanel/bg2").gameObject.SetActive(true);
                    Panel_Mall.openbg = false;
                }
            }
        }
    }

    void CDTime()
    {
        // When offline, isNet is false and totalSeconds stays 0, so Update never ticks.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            isNet = false;
            return;
        }

        isNet = true;
        GetTime1();
    }

    public static bool openBg2 = false;

    void GetTime1()
    {
        timeLbel.text = "[000000]" + Localization.Get("k900024") + "[-]";

        // A null result is ignored, which leaves the waiting text in place and the countdown
        // stopped.
        DateTimeHelper.GetTimeStamp((string ba) =>
        {
            if (ba != null)
                GetURL1(ba);
        });
    }

    void GetURL1(string ba)
    {
        string str = ba;
        // The first two characters of the reply are dropped before the rest is parsed as a number.
        netTimeStr = str.Substring(2);
        GetURL3();
    }

    void GetURL3()
    {
        DateTime dt1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 01, 01));
        double jstime = (new DateTime(2018, 10, 11) - dt1970).TotalMilliseconds;
        // Appending "0000" multiplies the millisecond count by 10000, which makes it TimeSpan
        // ticks, since one tick is 100 ns.
        long jsLongTime = long.Parse(jstime.ToString() + "0000");

        TimeSpan ts;
        TimeSpan ts1 = new TimeSpan(jsLongTime);
        ts = new TimeSpan();
        ts = DecomposeTime(netTimeStr, "0000");

        // Target ticks minus timestamp ticks, in seconds. The result is 0 or less once the target
        // has passed.
        totalSeconds = (int)ts1.Subtract(ts).TotalSeconds;

    }

    TimeSpan DecomposeTime(string str, string addStr)
    {
        long Longtime = long.Parse(str + addStr);
        TimeSpan time = new TimeSpan(Longtime);
        return time;
    }

    public void activebg()             //网络时间一过就出现这个活动已经过期
    {
        // The two branches split on whether CDTime found a network. Both turn setBtn off and tell
        // setClickItem, but each sets its own label text.
        if (totalSeconds <= 1 && isNet == true)
        {
            timeLbel.gameObject.SetActive(true);
            timeLbel.text = "[b]" + Localization.Get("k900042") + "[/b]";
            setBtn = false;
            transform.SendMessage("setClickItem");
        }
        if (totalSeconds <= 1 && isNet == false)
        {
            setBtn = false;
            Debug.Log(setBtn);
            transform.SendMessage("setClickItem");
            timeLbel.gameObject.SetActive(true);
            timeLbel.text = "[b][953735]" + Localization.Get("k900024") + "[-][/b]";
        }
    }

    public void activebg2()    //神秘商店断网的控件
    {
        transform.Find("root/select_panel/Lb").gameObject.SetActive(false);
        transform.Find("root/bgPanel/bg2").gameObject.SetActive(false);
        NetLbel.gameObject.SetActive(false);
    }
}
