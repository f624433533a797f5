/*
 * Holds one TCP connection, sends on the caller's thread and reads on a background thread. Receive
 * only queues each message under a lock; Update drains the queue on the main thread and routes
 * each message by type, so dispatchers and UI run only there. A stopped reader reports its stream
 * through lostStream, which Update compares with the current stream. SendMessage before a
 * successful init fails and shows the failure tip.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The connection to the account/cloud server: MsgFormart messages both ways, protobuf with a varint length prefix.
/// init() connects and opens a session (type 0, area 0, [game id]; the reply, area 1, carries initClient's settings)
/// and then shows the login panel. Each reply goes, on the main thread, to the dispatcher of its type.
/// </summary>
public class TCPHandler : MonoBehaviour
{
    private const int SessionType = 0;

    private static TCPHandler instance;

    /// <summary>
    /// Created on first use as a new GameObject carrying this component; Awake then adds the four
    /// dispatchers beside it.
    /// </summary>
    public static TCPHandler GetInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("TCPHandler").AddComponent<TCPHandler>();
            }
            return instance;
        }
    }

    private TcpClient client;
    private NetworkStream stream;
    private readonly Queue<MsgFormart> received = new Queue<MsgFormart>();
    private volatile NetworkStream lostStream;

    private UserDispatch userDispatch;
    private ItemPurchaseDispatcher itemPurchaseDispatcher;
    private GameDataDispatch gameDataDispatch;
    private DiscardDeviceDispatch discardDeviceDispatch;

    void Awake()
    {
        userDispatch = gameObject.AddComponent<UserDispatch>();
        itemPurchaseDispatcher = gameObject.AddComponent<ItemPurchaseDispatcher>();
        gameDataDispatch = gameObject.AddComponent<GameDataDispatch>();
        discardDeviceDispatch = gameObject.AddComponent<DiscardDeviceDispatch>();
    }

    public void init()
    {
        // Any earlier connection is closed first; its stream stops being the current one, so when
        // its reader stops, Update ignores it.
        CloseScoket();
        try
        {
            client = new TcpClient();
            client.Connect(initClient.Host, initClient.Port);
            stream = client.GetStream();
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
            CloseScoket();
            ConnectionFailed();
            return;
        }
        Thread recThread = new Thread(Receive);
        recThread.IsBackground = true;
        // The stream is passed as the thread's argument, so each reader keeps its own stream even
        // after init replaces the field.
        recThread.Start(stream);

        MsgFormart msg = new MsgFormart();
        msg.SetType(SessionType);
        msg.SetArea(0);
        msg.SetMessage(new List<string> { initClient.GetInstance().GetGameID() });
        SendMessage(msg);
    }

    public bool SendMessage(MsgFormart msg)
    {
        try
        {
            Serializer.SerializeWithLengthPrefix(stream, msg, PrefixStyle.Base128, 0);
            stream.Flush();
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
            ConnectionFailed();
            return false;
        }
    }

    /// <summary>The game's network-failure tip.</summary>
    private void ConnectionFailed()
    {
        GameUIControl.Instance.ShowTips(false, string.Empty);
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k900026"), null);
    }

    public void CloseScoket()
    {
        if (client != null)
        {
            client.Close();
        }
        client = null;
        stream = null;
    }

    private void Receive(object s)
    {
        NetworkStream ns = (NetworkStream)s;
        try
        {
            while (true)
            {
                MsgFormart msg = Serializer.DeserializeWithLengthPrefix<MsgFormart>(ns, PrefixStyle.Base128, 0);
                // A null message ends the loop just as an exception does; in both cases the
                // finally block records the stream as lost.
                if (msg == null)
                {
                    return;
                }
                lock (received)
                {
                    received.Enqueue(msg);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        finally
        {
            lostStream = ns;
        }
    }

    void Update()
    {
        // Only the loss of the current stream counts; CloseScoket then sets stream to null, so the
        // tip is shown once per loss.
        if (lostStream != null && lostStream == stream)
        {
            // the server closed the connection
            CloseScoket();
            ConnectionFailed();
        }
        // The lock is held only to take one message; Dispatch runs outside it, so the reader
        // thread is not blocked while handlers work.
        while (true)
        {
            MsgFormart msg;
            lock (received)
            {
                if (received.Count == 0)
                {
                    return;
                }
                msg = received.Dequeue();
            }
            Dispatch(msg);
        }
    }

    private void Dispatch(MsgFormart msg)
    {
        GameUIControl.Instance.ShowTips(false, string.Empty);
        // Types other than 0, 1, 5, 8 and 9 are dropped without notice.
        switch (msg.GetType())
        {
            case SessionType:
                initClient.GetInstance().SetServerConfig(msg.GetMessage());
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Login2, (gu) =>
                {
                    UISingleton<Panel_Login2>.Instance.OnOpen();
                });
                break;
            case 1:
                userDispatch.dispatch_response(msg);
                break;
            case 5:
                itemPurchaseDispatcher.dispatch_response(msg);
                break;
            case 8:
                gameDataDispatch.dispatch_response(msg);
                break;
            case 9:
                discardDeviceDispatch.dispatch_response(msg);
                break;
        }
    }

    void OnDestroy()
    {
        // Clearing instance lets the next GetInstance call make a fresh handler.
        CloseScoket();
        instance = null;
    }
}
