// The value a move button stands for.
public enum MBtnVal
{
}
