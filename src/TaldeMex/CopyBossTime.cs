/*
 * Keeps a per-second clock seeded from a network timestamp and uses it to refill the entry count.
 * Start checks reachability; when online, DateTimeHelper's callback passes GetURL1 a string that
 * GetURL3 turns into totalSeconds through DecomposeTime. Update then adds one second per elapsed
 * second of frame time, and each 600 seconds past the stored baseline raises ruchangCount, capped
 * at 10, and refreshes the Panel_CopyBoss label.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class CopyBossTime : MonoBehaviour
{
    private int totalSeconds;
    private float time;
    private string netTimeStr = string.Empty;
    public static bool isNet = false;   

    public static CopyBossTime Instance { get; private set; }

    void Awake()
    {
        time = 0.0f;
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        CDTime();
    }

    // Update is called once per frame
    void Update()
    {

        // totalSeconds stays 0 while offline or until the timestamp arrives, so the clock does not
        // run before then.
        if (totalSeconds > 0)
        {
            time += Time.deltaTime;
        }
        while (time > 1)
        {
            totalSeconds += 1;
            // Resetting to zero rather than subtracting one drops the leftover fraction of a
            // second.
            time = 0;

            //计算时间
            if (DataManager.I.currData.isTheFirstUseRuchang)
            {
                DataManager.I.currData.timeAtuoRuchang = totalSeconds;
                DataManager.I.currData.isTheFirstUseRuchang = false;
            }

            if ((totalSeconds - DataManager.I.currData.timeAtuoRuchang) > 600 && DataManager.I.currData.ruchangCount < 10)
            {
                int total = totalSeconds - DataManager.I.currData.timeAtuoRuchang;
                // For example, 1300 elapsed seconds add 2 entries, and the 100-second remainder is
                // lost when the baseline is reset below.
                int num = (int)(total / 600);

                DataManager.I.currData.ruchangCount += num;
                if (DataManager.I.currData.ruchangCount >= 10)
                {
                    DataManager.I.currData.ruchangCount = 10;
                }
                //重新刷新UI
                Panel_CopyBoss.Instance.lab_ruchang.text = DataManager.I.currData.ruchangCount + "/10";
                DataManager.I.currData.timeAtuoRuchang = totalSeconds;
            }
        }
    }


    public void CDTime()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            isNet = false;
            return;
        }
        else
        {
            isNet = true;
            GetTime1();
        }
    }

    void GetTime1()
    {
        DateTimeHelper.GetTimeStamp((ba) => GetURL1(ba));
    }

    void GetURL1(string ba)
    {
        if (ba == null)
            return;
       
        string g = ba;
        netTimeStr = g.Substring(2);
        GetURL3();

    }

    void GetURL3()
    {
        TimeSpan t3;
        t3 = new TimeSpan();

        t3 = DecomposeTime(netTimeStr, "0000");

        totalSeconds = (int)t3.TotalSeconds;
    }

    private TimeSpan DecomposeTime(string str, string addStr)
    {
        // Appending four zeros multiplies the value by 10,000, the number of ticks per
        // millisecond.
        long ticks = long.Parse(str + addStr);//1457925105078
        TimeSpan time1 = new TimeSpan(ticks);
        return time1;
    }
}
