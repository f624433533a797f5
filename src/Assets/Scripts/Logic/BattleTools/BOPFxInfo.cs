/*
 * Groups a side flag, a bag slot index, a damage amount and a damage type, with a network player
 * id kept behind a getter and setter.
 */
using UnityEngine;

[System.Serializable]
public class BOPFxInfo
{
    public bool teamLeft;
    private NetworkPlayer playerId;
    public int inBagIndex;
    public int damage;
    public DmgType dmgType;

    public NetworkPlayer GetPlayerId()
    {
        return playerId;
    }

    public void SetPlayerId(NetworkPlayer id)
    {
        playerId = id;
    }
}
