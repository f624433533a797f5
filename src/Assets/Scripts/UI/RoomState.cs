// States of a LAN room player (RoomMgr.state, PlayerNode.state): ints sent over the network.
public static class RoomState
{
    public const int Idle = 0;
    public const int Ready = 1;
    public const int Lock = 2;
    public const int SendGift = 3;
    public const int Battle = 4;
}
