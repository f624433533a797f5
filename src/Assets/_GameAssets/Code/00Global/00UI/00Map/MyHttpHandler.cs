using System;

// HTTP requests of the fight club: the network time (the time server's "0=<ms>" text) handed to httpRecMsg.
public class MyHttpHandler
{
    private static MyHttpHandler instance;
    public static MyHttpHandler GetInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new MyHttpHandler();
            }
            return instance;
        }
    }

    public Action<string> httpRecMsg;

    public void init()
    {
        HttpGetRequest_fix();
    }

    /// <summary>Asks the fixed time server; an answer reaches httpRecMsg, no answer (offline) nothing.</summary>
    public void HttpGetRequest_fix()
    {
        DateTimeHelper.GetTimeStamp(text =>
        {
            if (!string.IsNullOrEmpty(text) && httpRecMsg != null)
            {
                httpRecMsg(text);
            }
        });
    }
}
