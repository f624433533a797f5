// The hero's look; saved and sent as an int (Girl 0, Boy 1).
public enum PlayerType
{
    Girl = 0,
    Boy = 1,
    Undefined = 2
}
