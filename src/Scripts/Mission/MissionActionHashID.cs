// Missions that game actions outside talks report to, by hashId: CountFloor is Mission_S_29_2 (time-space tower floors).
public enum MissionActionHashID
{
    CountFloor = 30102
}
