// Sent when the player talks to a task NPC: the NPC talked to.
public class BattleMissionParam : MissionParam
{
    public NPCBase npc;
}
