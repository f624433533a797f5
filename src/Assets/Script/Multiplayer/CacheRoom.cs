/*
 * Copies a discovered room's address, name, description, password flag, player counts and extra
 * message from a SearchNode into a stored record. It identifies the room only by IP plus port, so
 * a stored room can be matched against a SearchNode through Equals or ==.
 */
using UnityEngine;

/// <summary>
/// 搜寻到的房间logic
/// </summary>
public class CacheRoom {
    public string IP;
    public int port;
    public string roomName;
    public string roomDescribe;
    public bool bUsePW;
    public int maxNum;
    public int currNum;
    public string extraMsg;

    public CacheRoom(SearchNode p) {
        this.IP = p.IP;
        this.port = p.port;
        this.roomName = p.roomName;
        this.roomDescribe = p.roomDescribe;
        this.bUsePW = p.bUsePW;
        this.maxNum = p.maxNum;
        this.currNum = p.currNum;
        this.extraMsg = p.extraMsg;

        // A null or empty extraMsg only logs a warning; the room is still built with that value.
        if (string.IsNullOrEmpty(this.extraMsg)) {
            Debug.LogWarning("[Error] 記錄房間信息失敗, extraMsg == string.Empty");
        }
    }

    public override bool Equals(object obj) {
        CacheRoom c = obj as CacheRoom;
        if ((object)c != null) {
            return c.IP == this.IP && c.port == this.port;
        }
        SearchNode n = obj as SearchNode;
        if (n != null) {
            return n.IP == this.IP && n.port == this.port;
        }
        return base.Equals(obj);
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public static bool operator !=(CacheRoom x, SearchNode y) {
        return !(x == y);
    }

    public static bool operator ==(CacheRoom x, SearchNode y) {
        // If both are null the result is true; if only one is null it is false.
        if ((object)x == null || (object)y == null) return (object)x == (object)y;
        return x.IP == y.IP && x.port == y.port;
    }
}
