/*
 * Serializable record of ids, an icon string and debris and exchange counts.
 */
using System;
using UnityEngine;

[Serializable]
public class PokemonIncubatorData
{
    public int selfId;
    public int exchangeId;
    public int hashId;
    public string icon = string.Empty;
    public int needDebris;
    public int exchangeNum;
}
