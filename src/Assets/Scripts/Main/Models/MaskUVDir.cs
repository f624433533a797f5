/// <summary>
/// Two directions for a mask's UV: Top is 0, Bottom is 1.
/// </summary>
public enum MaskUVDir
{
    Top,
    Bottom,
}
