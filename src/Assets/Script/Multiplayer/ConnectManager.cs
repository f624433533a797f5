/*
 * Wraps Unity's legacy Network calls for one LAN room. InitializeServer sets the incoming
 * password, records whether one is used and the room size, then listens on ListenPort. Connect
 * starts a join. Results come back as Unity network messages, and each is forwarded to
 * EventManager as a MyEvents value.
 */
using UnityEngine;

/// <summary>
/// The LAN room's connection over Unity's networking: hosts or joins a game, holds what UDPSearch tells searchers
/// about the room, and reports the outcome as MyEvents through EventManager.
/// </summary>
public class ConnectManager : MonoSingleton<ConnectManager>
{
    public const int ListenPort = 25000;

    public string roomName = string.Empty;
    public string roomDescribe = string.Empty;
    public bool bUsePW;
    public int maxPlayerNum;

    public int currPlayerNum
    {
        // Open connections plus one for this instance; for example, two connections gives 3.
        get { return Network.connections.Length + 1; }
    }

    public void SetGameRoomMsg(string name)
    {
        roomName = name;
    }

    public bool InitializeServer(string password, int connections, bool useNat)
    {
        Network.incomingPassword = password;
        bUsePW = !string.IsNullOrEmpty(password);
        // The host is counted too, so allowing 3 connections makes a 4-player room.
        maxPlayerNum = connections + 1;
        NetworkConnectionError error = Network.InitializeServer(connections, ListenPort, useNat);
        // On failure the warning is logged and false is returned; no event is raised.
        if (error != NetworkConnectionError.NoError)
        {
            Debug.LogWarning(error);
            return false;
        }
        return true;
    }

    public void Connect(string ip, int port)
    {
        NetworkConnectionError error = Network.Connect(ip, port);
        if (error != NetworkConnectionError.NoError)
        {
            // An immediate failure raises the same event as a later OnFailedToConnect, with the
            // error passed along.
            EventManager.TriggerEvent((int)MyEvents.FailConnectToServer, this, error);
        }
    }

    public void Disconnect()
    {
        Network.Disconnect();
    }

    void OnServerInitialized()
    {
        EventManager.TriggerEvent((int)MyEvents.ServerInitialized, this);
    }

    void OnConnectedToServer()
    {
        EventManager.TriggerEvent((int)MyEvents.ConnectToServerSucceed, this);
    }

    void OnFailedToConnect(NetworkConnectionError error)
    {
        EventManager.TriggerEvent((int)MyEvents.FailConnectToServer, this, error);
    }
}
