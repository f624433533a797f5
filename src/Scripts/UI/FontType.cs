// Index into GameUIControl's font list.
public enum FontType
{
}
