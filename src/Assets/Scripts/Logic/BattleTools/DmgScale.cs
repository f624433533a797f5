/*
 * Keeps one damage multiplier per attribute for each side, eleven slots each, indexed by attribute
 * minus one. The static arrays hold 0 until Reset sets every slot to 1, so Reset must run before
 * Get is relied on.
 */
using UnityEngine;

public static class DmgScale
{
    static float[] left = new float[11];

    static float[] right = new float[11];

    // 重置
    public static void Reset()
    {
        for (int i = 0; i < 11; i++)
        {
            left[i] = right[i] = 1;
        }
    }

    static float[] Get(bool _left)
    {
        return _left ? left : right;
    }

    public static float Get(int _attribute,bool _left)
    {
        float[] array = Get(_left);

        // Attribute 3 reads slot 2; codes outside 1 to 11 log a warning and return the neutral
        // value 1.
        int i = _attribute - 1;
        if (i < 0 || i >= array.Length)
        {
            Debug.LogWarning("[Error] 数组越级");
            return 1;
        }

        return array[i];
    }

    /// <summary>
    /// 更改想要的数值
    /// </summary>
    /// <returns></returns>
    public static bool Set(int _attribute, float toVal, bool _left)
    {
        float[] array = Get(_left);

        int i = _attribute - 1;

        if (i < 0 || i >= array.Length || toVal < 0)
        {
            Debug.LogWarning("[Error] 233");
            return false;
        }


        array[i] = toVal;
        return true;
    }
}
