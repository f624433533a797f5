// Whether a saved NPC or map object is loaded into its area, and shown.
public enum LoadState
{
    DoNotLoad,
    LoadAndActive,
    LoadAndInactive
}
