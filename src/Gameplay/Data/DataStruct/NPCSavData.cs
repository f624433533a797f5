using System;

// Where an area NPC stood when the game was saved (GameData.npcAreaPoints, from RoleManager.GetAreaNPCPoints).
[Serializable]
public class NPCSavData
{
    public string key;
    public int x;
    public int y;
    public RoleDir dir;
}
