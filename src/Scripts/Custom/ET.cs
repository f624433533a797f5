// EventManager events as UDPSearch names them: ServerInited is MyEvents.ServerInitialized (same number, same event).
public enum ET
{
    ServerInited = (int)MyEvents.ServerInitialized
}
