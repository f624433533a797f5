/// <summary>
/// 字节工具: writes values into a byte buffer (little-endian).
/// </summary>
public static class ByteTool
{
    /// <summary>Writes value at index and returns the index after it.</summary>
    public static int PushInt32ToByteArr(byte[] buf, int index, int value)
    {
        buf[index] = (byte)value;
        buf[index + 1] = (byte)(value >> 8);
        buf[index + 2] = (byte)(value >> 16);
        buf[index + 3] = (byte)(value >> 24);
        return index + 4;
    }
}
