// A mission's dialogs (Mission.GetDialog).
public enum DialogType
{
    PickUp,
    Undone,
    Success
}
