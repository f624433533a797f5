// An NPC's look; its bundle and prefab are "NPC_<name>".
public enum NPCType
{
}
