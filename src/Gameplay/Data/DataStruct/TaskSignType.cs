// The sign over a task NPC's head (MapManager.GetTaskSign): "!" to accept, "?" to go on or hand in; M main, S side.
public enum TaskSignType
{
    nullSign,
    AcceptM,
    AcceptS,
    ContinueM,
    ContinueS,
    FinishM,
    FinishS
}
