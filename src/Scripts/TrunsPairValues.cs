/*
 * A plain pair of an int index and a float values, which Unity can serialize.
 */
using System;

[Serializable]
public class TrunsPairValues
{
    public int index;
    public float values;
}
