/// <summary>
/// None is 0, so an unset DirType field reads None; Left is 1 and Right is 2.
/// </summary>
public enum DirType
{
    None,
    Left,
    Right,
}
