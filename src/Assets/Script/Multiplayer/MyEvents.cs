// EventManager events of the LAN connection (ConnectManager); ET.ServerInited is ServerInitialized's other name.
public enum MyEvents
{
    ConnectToServerSucceed = 1,
    FailConnectToServer = 2,
    ServerInitialized = 3
}
