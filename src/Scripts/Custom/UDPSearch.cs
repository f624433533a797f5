/*
 * Finds games on the local network over UDP. A searcher sends "SearchGame" to three consecutive
 * ports starting at 8001. A hosting game, once the ServerInited event fires, binds the first free
 * port in that range and answers with a '#'-separated "SearchReturn" line describing its room.
 * Each side reads on its own background thread that blocks in Receive and ends when its socket is
 * closed. Only one socket is held at a time, because creating one clears the other. Rooms found
 * are stored in searchNodeList, which is written by the client thread and read by the Unity
 * thread, so every access locks it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;


public class UDPSearch : MonoBehaviour
{


    public static UDPSearch Instance { get; private set; }
    /// <summary>
    /// Copies the list inside the lock, so callers can loop over the result while the receive
    /// thread keeps adding entries.
    /// </summary>
    public SearchNode[] searchNodeArr
    {
        get
        {
            lock (searchNodeList) return searchNodeList.ToArray();
        }
    }

    /// <summary>
    /// Read on the server receive thread and sent as the ninth field of each reply.
    /// </summary>
    public string extraMsg { private get; set; }


    /// <summary>
    /// Only the newest thread is referenced, because CreateThread overwrites this field.
    /// </summary>
    private Thread recThread;
    private UdpClient cliClient;
    private UdpClient serClient;
    /// <summary>
    /// stPort and maxServerNum together give the port window 8001 to 8003: the server binds one
    /// port in it and the client sends to all of them.
    /// </summary>
    private int stPort;
    private int maxServerNum;
    private int contPort;
    private string contIP;
    private IPAddress searchIPAddress;

    private List<SearchNode> searchNodeList;


    void Awake()
    {
        Instance = this;
        stPort = 8001;
        maxServerNum = 3;
        extraMsg = string.Empty;
        searchNodeList = new List<SearchNode>();
    }

    void Start()
    {
        // 注册服务器初始化处理
        EventManager.AddEventListener((int)ET.ServerInited, HandleServerInited);

        // the stand-in's setting UNITY_LAN_BROADCAST points the search at this machine (the host sets 127.0.0.1)
        searchIPAddress = IPAddress.Parse(Settings.Get("UNITY_LAN_BROADCAST", IPAddress.Broadcast.ToString()));
    }

    void OnDestroy()
    {
        Instance = null;

        ClearUDPClient();
    }


    /// <summary>
    /// Clearing the list first lets ReceiveMsgCheck accept rooms that were already found by an
    /// earlier search.
    /// </summary>
    public void SearchOfGame()
    {
        lock (searchNodeList) searchNodeList.Clear();

        StartCoroutine(HandleSearch("SearchGame"));
    }



    IEnumerator HandleSearch(string msg)
    {
        // Waits for the whole creation coroutine, including its 0.1 s pause when a server socket
        // has to be closed first.
        if (cliClient == null) yield return StartCoroutine(CreateCliClient());

        int mPort = stPort;
        byte[] sendByte = Encoding.UTF8.GetBytes(msg);
        // Sends one datagram per frame: with the defaults the frames go to 8001, 8002 and 8003 in
        // turn.
        for (int i = 0; i < maxServerNum; i++)
        {
            IPEndPoint iep = new IPEndPoint(searchIPAddress, mPort);
            cliClient.Send(sendByte, sendByte.Length, iep);
            mPort++;
            yield return null;
        }
    }


    void HandleServerInited(object sender, InfoEventArgs info)
    {
        // Stored here so that the receive thread can put this address and port in its replies.
        contIP = Network.player.ipAddress;
        contPort = Network.player.port;

        if (serClient == null) StartCoroutine(CreateSerClient());
    }


    void CreateThread(ThreadStart tStart)
    {
        recThread = new Thread(tStart);
        // A background thread does not keep the process alive at exit.
        recThread.IsBackground = true;
        recThread.Start();
    }

    IEnumerator CreateCliClient()
    {
        // Closing the server socket makes its blocked Receive throw, which ends the server thread
        // before the client socket replaces it.
        if (serClient != null)
        {
            ClearUDPClient();
            yield return new WaitForSeconds(0.1f);
        }

        // Port 0 lets the system choose a free local port, and replies come back to that port.
        cliClient = new UdpClient(0);
        cliClient.EnableBroadcast = true;
        CreateThread(ClientReceiveData);
    }

    IEnumerator CreateSerClient()
    {
        if (cliClient != null)
        {
            ClearUDPClient();
            yield return new WaitForSeconds(0.1f);
        }

        if (HandleCreateSerClient())
        {
            CreateThread(ServerReceiveData);
        }
        else
        {
            Debug.LogWarning("UdpClient对象创建失败，游戏不可能被搜索到。");
        }
    }

    /// <summary>
    /// Tries the ports in order. For example, if 8001 is taken it logs a warning, binds 8002 and
    /// returns true. It returns false only when all three ports fail.
    /// </summary>
    bool HandleCreateSerClient()
    {
        int mPort = stPort;
        for (int i = 0; i < maxServerNum; i++)
        {
            try
            {
                serClient = new UdpClient(mPort);
            }
            catch
            {
                serClient = null;
                Debug.LogWarning("端口" + mPort + "已被使用。");
            }

            mPort++;

            if (serClient != null)
            {
                serClient.Ttl = 50;
                return true;
            }
        }

        return false;
    }

    void ClientReceiveData()
    {
        IPEndPoint point = null;
        while (true)
        {
            try
            {
                byte[] receiveByte = cliClient.Receive(ref point);
                string receiveData = Encoding.UTF8.GetString(receiveByte, 0, receiveByte.Length);

                string[] strArr = receiveData.Split(new char[] { '#' });
                // Replies need at least nine fields. Any exception, whether from a closed socket
                // or from converting a number, leaves the loop and ends the thread.
                if (strArr.Length >= 9 && strArr[0] == "SearchReturn")
                {
                    string sIP = strArr[1];
                    int sPort = Convert.ToInt32(strArr[2]);
                    bool bl = ReceiveMsgCheck(sIP, sPort);
                    if (bl)
                    {
                        SearchNode node = new SearchNode();
                        node.IP = sIP;
                        node.port = sPort;
                        node.roomName = strArr[3];
                        node.roomDescribe = strArr[4];
                        // Only the exact text "True" counts, which is what the server's bool
                        // formatting produces.
                        node.bUsePW = strArr[5] == "True" ? true : false;
                        node.maxNum = Convert.ToInt32(strArr[6]);
                        node.currNum = Convert.ToInt32(strArr[7]);
                        node.extraMsg = strArr[8];
                        if (string.IsNullOrEmpty(node.extraMsg))
                        {
                            Debug.LogWarning("[Error] 客戶端接收房間信息失敗, extraMsg == string.Empty");
                        }
                        else
                        {
                            Debug.LogWarning("[Info] 客戶端接收到房間信息, extraMsg:[" + node.extraMsg + "]");
                        }
                        lock (searchNodeList) searchNodeList.Add(node);
                    }


                }
            }
            catch
            {
                break;
            }
        }
    }


    /// <summary>
    /// Returns false when a room with the same IP and port is already listed, so answers to
    /// repeated datagrams are not added twice.
    /// </summary>
    bool ReceiveMsgCheck(string ip, int port)
    {
        lock (searchNodeList) foreach (var node in searchNodeList)
        {
            if (node.IP == ip && node.port == port)
            {
                return false;
            }
        }

        return true;
    }


    void ServerReceiveData()
    {
        IPEndPoint recIpep = null;

        while (true)
        {
            try
            {
                byte[] received = serClient.Receive(ref recIpep);
                string receivedStr = Encoding.UTF8.GetString(received, 0, received.Length);

                if (receivedStr == "SearchGame")
                {
                    ConnectManager cm = ConnectManager.Instance;

                    System.Text.StringBuilder sbText = new System.Text.StringBuilder();
                    // The field order here must match the indexes read in ClientReceiveData.
                    sbText.AppendFormat("SearchReturn#{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", contIP, contPort, cm.roomName, cm.roomDescribe, cm.bUsePW, cm.maxPlayerNum, cm.currPlayerNum, extraMsg);

                    Debug.LogWarning("[Info] 服務器發送房間信息, extraMsg:[" + extraMsg + "]");

                    byte[] sendData = Encoding.UTF8.GetBytes(sbText.ToString());
                    serClient.Send(sendData, sendData.Length, recIpep);
                }
            }
            catch
            {
                break;
            }
        }
    }


    /// <summary>
    /// Closing a socket unblocks its thread's Receive call, which lets that thread exit.
    /// </summary>
    void ClearUDPClient()
    {
        if (cliClient != null)
        {
            cliClient.Close();
            cliClient = null;
        }

        if (serClient != null)
        {
            serClient.Close();
            serClient = null;
        }
    }

    public void CloseSearch()
    {
        ClearUDPClient();
        lock (searchNodeList) searchNodeList.Clear();
        // Stops any search or socket-creation coroutine that is still running, so none of them
        // sends on or recreates a socket after this point.
        StopAllCoroutines();
    }
}


/// <summary>
/// Holds one room found by a search, filled from fields 1 to 8 of a SearchReturn reply.
/// </summary>
public class SearchNode
{
    public string IP;
    public int port;
    public string roomName;
    public string roomDescribe;
    public bool bUsePW;
    public int maxNum;
    public int currNum;
    public string extraMsg;
}
