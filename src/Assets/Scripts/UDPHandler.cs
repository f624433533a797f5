/*
 * Unity component that keeps the shared UdpAsync instance alive for the whole game. Awake hooks
 * OnRecMsg, Start sends one greeting, and Update keeps one receive pending by calling AsynRecive
 * again once the last receive has delivered. The receiving flag passes that signal between Update
 * on the main thread and OnRecMsg on the socket callback thread.
 */
using UnityEngine;
using System.Net.Sockets;
using SocketUdp;

/// <summary>
/// UDP客户端接收处理
/// 连接服务端
/// </summary>
public class UDPHandler : MonoBehaviour
{
   private static UDPHandler instance;
   private UdpAsync socket;
    private const float BH_Time = 10f;//心跳时间
    /// <summary>
    /// Volatile because OnRecMsg clears it on the callback thread while Update reads it on the main
    /// thread.
    /// </summary>
    private volatile bool receiving = false;
   private UDPHandler() { }
    public static UDPHandler GetInstance
    {
        get
        {

            if (instance == null)
            {
                // Awake runs inside AddComponent, so the socket is ready before instance is
                // returned; DontDestroyOnLoad keeps the object across scene loads.
                GameObject udpgameObject = new GameObject();
                udpgameObject.name = "UDPHandler";
                instance = udpgameObject.AddComponent<UDPHandler>();
                DontDestroyOnLoad(udpgameObject);
            }

            return instance;
        }
    }

    public void init() { }
    void Awake()
    {
        socket = UdpAsync.GetInstance();

      socket.onRecMsg = OnRecMsg;//事件处理函数
    }
    void Start()
    {

        socket.SendMessage("jjj");

    }


    public bool SendMessage(MsgFormart msgFormart)
    {
       
         
        if (socket == null)
        {
           return false;
        }
        
        
   
        return false;
    }
    void Update()
    {
        // Only one receive is pending at a time, because the flag stays true until OnRecMsg clears
        // it.
        if (!receiving)
        {
            receiving = true;
            socket.AsynRecive();
        }
    }

    //程序退出前关闭连接
    void OnApplicationQuit()
    {
       Debug.LogWarning("断开socket连接");
        socket.closeConnect();
    }

    private void OnRecMsg(byte[] msg)
    {
        // Clearing the flag first lets the next Update start another receive.
        receiving = false;
        Debug.Log("msg.Length=" + msg.Length);
        string str7 = System.Text.Encoding.UTF8.GetString(msg);
        Debug.Log("data=" + str7);
    }
}
