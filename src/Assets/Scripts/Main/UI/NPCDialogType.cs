// An NPC's own dialogs (NPCCData.GetDialog).
public enum NPCDialogType
{
    Default,
    beforePresented
}
