/// <summary> 游戏里用的 UITable </summary>
public class MyUITable : UITable
{
}
