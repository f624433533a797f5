using System;

[Serializable]
public class PokemonOpen
{
    /// <summary>
    /// 未解锁
    /// </summary>
    public const int Lock = 0;

    /// <summary>
    /// 已开启，但未拥有
    /// </summary>
    public const int UnLocked = 1;

    /// <summary>
    /// 已拥有
    /// </summary>
    public const int Owned = 2;

    public int hashId;
    /// <summary>
    /// Expected to hold one of the Lock, UnLocked or Owned values above.
    /// </summary>
    public int flag;
}
