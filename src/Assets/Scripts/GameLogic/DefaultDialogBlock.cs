using System;

// The dialog an NPC says instead of its default while the given mission is under way.
[Serializable]
public class DefaultDialogBlock
{
    public int undoneMissionId;
    public int undoneDialogId;
}
