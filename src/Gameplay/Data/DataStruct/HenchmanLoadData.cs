/*
 * Serializable record of a henchman's key, map and game area, grid position and facing.
 */
using System;

[Serializable]
public class HenchmanLoadData
{
    public string key;
    public MapAreaType mapArea;
    public GameAreaType gameArea;
    public int x;
    public int y;
    public RoleDir dir;
}
