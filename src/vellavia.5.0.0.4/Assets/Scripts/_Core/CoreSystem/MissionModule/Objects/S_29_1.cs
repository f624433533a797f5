/// <summary>
/// Adds no members; all behaviour comes from the Mission base class.
/// </summary>
public class Mission_S_29_1 : Mission {
}
